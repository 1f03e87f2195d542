using UnityEngine;

public class AquariumStage_Ball : MonoBehaviour
{
}
