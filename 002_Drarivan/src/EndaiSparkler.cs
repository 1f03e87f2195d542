using UnityEngine;

public class EndaiSparkler : DecopartsManager
{
}
