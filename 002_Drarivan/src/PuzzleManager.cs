using UnityEngine;

public class PuzzleManager : MonoBehaviour
{
}
