/*
 * Stops any clip that is running, then plays the tap clip, using the turned variant when
 * objManager reports HasTurned.
 */
using UnityEngine;

/// <summary>
/// こぼしさんをタップ
/// </summary>
public class Koboshi : DecopartsManager
{
	public override void TapAction()
	{
		if(GetComponent<Animation>().isPlaying == true)
		{
			GetComponent<Animation>().Stop();
		}
		
        if(objManager.HasTurned == true)
		{
			GetComponent<Animation>().Play( "KoboshiTap___turn" );
		}
		else
		{
			GetComponent<Animation>().Play( "KoboshiTap" );
		}
	}
}
