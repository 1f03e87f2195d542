using UnityEngine;

public class Fujisan2 : DecopartsManager
{
}
