using UnityEngine;

public class BalancoCord : MonoBehaviour
{
}
