using UnityEngine;

public class RamenShop : DecopartsManager
{
}
