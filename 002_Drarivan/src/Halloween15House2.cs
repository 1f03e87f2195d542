using UnityEngine;

public class Halloween15House2 : DecopartsManager
{
}
