/*
 * Starts both wave animations at a time offset taken from the last digit of the object's name, and
 * then removes this component.
 */
using UnityEngine;

public class WaveAnimationManager : MonoBehaviour {
        void Awake() {
        string name = this.transform.name;
        int sid = int.Parse(name.Substring(name.Length-1));
        // For example, a name ending in "3" starts both clips at 8 seconds.
        float wait = (sid-1)*4;
        string[] sa = new string[]{
            "WaveAnimationSouth",
            "WaveAnimationWest",
        };
        foreach (string an in sa) {
            AnimationState ainfo = GetComponent<Animation>()[an];
            if (ainfo == null) continue;
            ainfo.time = wait;
            GetComponent<Animation>().Play(an);

        }
        Destroy(this);
    }
}
