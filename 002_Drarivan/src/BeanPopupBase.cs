using UnityEngine;

public class BeanPopupBase : MonoBehaviour
{
}
