using UnityEngine;

public class ExtendAreaObject : MonoBehaviour
{
}
