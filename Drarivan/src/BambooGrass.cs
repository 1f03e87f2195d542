/*
 * Each frame, every non-null lamp that is not already playing the named clip starts it when a roll
 * of 0 to 99 comes in under RandomPercent.
 */
using UnityEngine;

public class BambooGrass : MonoBehaviour {

	[SerializeField]
	private Animation[] lamp;

	[SerializeField]
	private string AnimationName;

	[SerializeField]
	private int RandomPercent;

	void Update () {
		RandomLamp();
	}

	public void RandomLamp()
	{
		for(int i = 0 ; i< lamp.Length ; i++)
		{
			int randum = Random.Range(0,100);
			if( lamp[i] != null && !lamp[i].IsPlaying(AnimationName) && randum < RandomPercent)
			{
				lamp[i].Play(AnimationName);
			}
		}
	}
}
