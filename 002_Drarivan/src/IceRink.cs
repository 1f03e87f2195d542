using UnityEngine;

public class IceRink : DecopartsManager
{
}
