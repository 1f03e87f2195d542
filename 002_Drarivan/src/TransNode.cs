using UnityEngine;

public class TransNode
{
}
