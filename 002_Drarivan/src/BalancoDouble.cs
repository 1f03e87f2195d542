using UnityEngine;

public class BalancoDouble : DecopartsManager
{
}
