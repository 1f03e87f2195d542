using UnityEngine;

public static class UpgradeEventModelExtentions
{
}
