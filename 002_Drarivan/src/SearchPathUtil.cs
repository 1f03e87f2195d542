using UnityEngine;

public static class SearchPathUtil
{
}
