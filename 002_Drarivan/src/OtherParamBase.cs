using UnityEngine;

public class OtherParamBase
{
}
