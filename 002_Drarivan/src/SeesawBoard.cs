using UnityEngine;

public class SeesawBoard : MonoBehaviour
{
}
