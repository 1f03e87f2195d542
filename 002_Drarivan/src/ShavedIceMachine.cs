using UnityEngine;

public class ShavedIceMachine : DecopartsManager
{
}
