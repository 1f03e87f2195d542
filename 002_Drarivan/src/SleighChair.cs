using UnityEngine;

public class SleighChair : DecopartsManager
{
}
