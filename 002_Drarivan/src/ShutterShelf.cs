using UnityEngine;

public class ShutterShelf : MonoBehaviour
{
}
