using UnityEngine;

public class EventOrderBonus : MonoBehaviour
{
}
