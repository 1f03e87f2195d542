/*
 * An empty MonoBehaviour with no fields or methods; attaching it has no effect.
 */
using UnityEngine;

public class LocalRubyCountViewer : MonoBehaviour
{
}
