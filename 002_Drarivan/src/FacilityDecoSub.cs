using UnityEngine;

public class FacilityDecoSub : MonoBehaviour
{
}
