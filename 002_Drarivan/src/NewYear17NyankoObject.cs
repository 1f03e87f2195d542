using UnityEngine;

public class NewYear17NyankoObject : DecopartsManager
{
}
