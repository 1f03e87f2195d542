using UnityEngine;

public class WhiteGhost : DecopartsManager
{
}
