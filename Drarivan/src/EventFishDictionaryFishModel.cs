/*
 * One fish's entry in EventFishDictionaryServerModel's record list, serializable for transfer.
 */
using System.Collections.Generic;

[System.Serializable]
public class EventFishDictionaryFishModel
{
    public int id;
    public int c;
    public float s;
    public int a1s;
    public int a2s;
    public int a3s;
    public bool n;
}
