using UnityEngine;

public class OrderCountEventController : MonoBehaviour
{
}
