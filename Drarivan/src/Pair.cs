/*
 * Mutable key-value holder whose parts can both be replaced after construction through Key and
 * Value.
 */
using UnityEngine;

public class Pair<K, V>
{
    private K key;
    private V value;

    public Pair(K k, V v)
    {
        key = k;
        value = v;
    }

    public K Key
    {
        set { key = value; }
        get { return key; }
    }

    public V Value
    {
        set { this.value = value; }
        get { return value; }
    }
}
