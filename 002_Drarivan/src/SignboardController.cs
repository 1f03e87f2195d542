using UnityEngine;

public class SignboardController : MonoBehaviour
{
}
