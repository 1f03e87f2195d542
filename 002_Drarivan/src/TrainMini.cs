using UnityEngine;

public class TrainMini : DecopartsManager
{
}
