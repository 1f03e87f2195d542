/*
 * Forwards trigger hits from FishHead objects to that head's fish.
 */
using UnityEngine;

public class FishBlock : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        var head = collider.gameObject.GetComponent<FishHead>();
        if (head == null) return;
        head.fish.CollideBlock();
    }
}
