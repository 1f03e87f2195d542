using UnityEngine;

public class Halloween16Table : DecopartsManager
{
}
