using UnityEngine;

public class ManyDoorHouse : DecopartsManager
{
}
