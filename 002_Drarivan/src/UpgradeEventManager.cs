using UnityEngine;

public class UpgradeEventManager : MonoBehaviour
{
}
