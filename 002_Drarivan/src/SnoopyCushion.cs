using UnityEngine;

public class SnoopyCushion : DecopartsManager
{
}
