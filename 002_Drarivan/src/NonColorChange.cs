using UnityEngine;

public class NonColorChange : MonoBehaviour
{
}
