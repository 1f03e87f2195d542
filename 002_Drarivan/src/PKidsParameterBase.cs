using UnityEngine;

public class PKidsParameterBase
{
}
