using UnityEngine;

public class SnoopyCampfire : DecopartsManager
{
}
