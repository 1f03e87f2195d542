using UnityEngine;

public class TransientObjectManager : MonoBehaviour
{
}
