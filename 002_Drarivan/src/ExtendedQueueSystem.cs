using UnityEngine;

public class ExtendedQueueSystem : DecopartsManager
{
}
