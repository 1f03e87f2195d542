using UnityEngine;

public class Seesaw : DecopartsManager
{
}
