/*
 * Pauses every listed Animation while none of the judge renderers is visible, and resumes each one
 * where it left off once any renderer is visible again. Start records each clip's initial time.
 * Update checks visibility only every 30th frame and acts only when the state flips.
 */
using UnityEngine;

public class AnimationStopWhenNonVisiable : MonoBehaviour
{
	[SerializeField]
	private Animation[] switchAnimations;
	[SerializeField]
	private Renderer[] judgeRenderers;
	private float[] stopTime;
	private bool visiable = true;
	private bool first = true;

	// Update is called once per frame
	void Update()
	{
		if(Time.frameCount % 30 != 0) return;
		bool _visiable = _IsVisiable();
		// visiable starts true, so the first change can only be a stop; an empty judgeRenderers
		// counts as hidden.
		if(_visiable == visiable) return;
		if(_visiable)
		{
			_Start();
		}
		else
		{
			_Stop();
		}
		visiable = _visiable;
	}

	bool _IsVisiable()
	{
		bool visiable = false;
		foreach(var obj in judgeRenderers)
		{
			visiable |= obj.isVisible;
		}
		return visiable;
	}

	void Start()
	{
		stopTime = new float[switchAnimations.Length];
		for(int i = 0; i < switchAnimations.Length; i++)
		{
			var o = switchAnimations[i];
			stopTime[i] = o[o.clip.name].time;
		}
		first = false;
	}

	void _Stop()
	{
		for(int i = 0; i < switchAnimations.Length; i++)
		{
			var o = switchAnimations[i];
			string name = o.clip.name;
			float time = o[name].time;
			o.Stop();
			stopTime[i] = time;
		}
	}

	private void _Start()
	{
		for(int i = 0; i < switchAnimations.Length; i++)
		{
			var o = switchAnimations[i];
			string name = o.clip.name;
			o.Play();
			o[name].time = stopTime[i];
		}
	}
}
