using UnityEngine;

public class SnowDomeEffect : MonoBehaviour
{
}
