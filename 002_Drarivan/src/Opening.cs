using UnityEngine;

public class Opening : MonoBehaviour
{
}
