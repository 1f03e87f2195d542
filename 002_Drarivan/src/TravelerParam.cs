using UnityEngine;

public class TravelerParam : OtherParamBase
{
}
