using UnityEngine;

public class Halloween15House3 : DecopartsManager
{
}
