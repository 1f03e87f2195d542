/*
 * Each frame, when Deco is set, copies Position into this transform's local position and negates x
 * while Deco reports that it is turned, so the object follows the decoration's mirroring.
 */
using UnityEngine;

public class AnimationParam : MonoBehaviour
{
    public DecopartsManager Deco;
    public Vector3 Position = Vector3.zero;

    // Update is called once per frame
    private void Update()
    {
        if(Deco != null)
        {
            Vector3 customPosition = Position;
            if (Deco.IsTurned())
            {
                customPosition.x = -customPosition.x;
                this.transform.localPosition = customPosition;
            }
            else
            {
                this.transform.localPosition = Position;
            }
        }
    }
}
