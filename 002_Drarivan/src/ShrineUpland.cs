using UnityEngine;

public class ShrineUpland : DecopartsManager
{
}
