/*
 * An empty plain class with no members and no behavior.
 */
using UnityEngine;

public class LocalRubyCounter
{
}
