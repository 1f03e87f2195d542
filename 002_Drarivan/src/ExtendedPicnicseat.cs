using UnityEngine;

public class ExtendedPicnicseat : DecopartsManager
{
}
