using UnityEngine;

public class MatchmakingMachine : DecopartsManager
{
}
