/*
 * Destroys its host game object on Awake; the nested Recent only wraps an ItemList list.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandViewer : MonoBehaviour
{
    public class Recent
    {
        public List<ItemList> items = new List<ItemList>();
    }

    void Awake()
    {
        GameObject.Destroy(gameObject);
    }
}
