using UnityEngine;

public class SumoPaperring : DecopartsManager
{
}
