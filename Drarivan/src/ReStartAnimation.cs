/*
 * Seeks an Animation state to the serialized time: the default clip on each enable, or a named
 * clip through PreStart.
 */
using UnityEngine;

public class ReStartAnimation : MonoBehaviour
{
    [SerializeField]
    float time = 0f;

    void OnEnable()
    {
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = time;
    }

    public void PreStart(string clipName)
    {
        GetComponent<Animation>()[clipName].time = time;
    }
}
