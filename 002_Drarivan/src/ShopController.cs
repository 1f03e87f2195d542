using UnityEngine;

public class ShopController : MonoBehaviour
{
}
