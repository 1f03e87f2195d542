using UnityEngine;

public class FunassyiTrampoline : DecopartsManager
{
}
