using UnityEngine;

public class WeddingEffect : MonoBehaviour
{
}
