using UnityEngine;

public class Stage : DecopartsManager
{
}
