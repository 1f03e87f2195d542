/*
 * Walks a character to a sit point offset from the decoration, crouches in a loop for a random
 * time between minActionTime and maxActionTime, then walks back to the entry point. When the state
 * finishes, the stored parameters' useMask is handed back to the decoration.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarFesTelescope : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine and null until then, so OnFinished skips the
	/// decoration's Finish call if the routine never began.
	/// </summary>
	private StarFesTelescope.RoutineParam param;
	public CharacterState_Decoparts_StarFesTelescope( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StarFesTelescope )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null && param != null )
		{
			((StarFesTelescope)decoparts).Finish( param.useMask );
		}
	}

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesTelescope.RoutineParam)_param;

		// Both targets are offsets from the decoration's local position, so the param points are
		// relative to it.
		var basePosition = decoparts.transform.localPosition;

		//	左右で見てなくて、双眼鏡覗いてて、
		//	一定時間たつとまた何かいじり始める
		Vector3 entryPoint = basePosition + param.entryPoint;
		Vector3 sitEndPoint = basePosition + param.sitPoint;

		character.SetFront();
		SetDirection( false );
		GotoWalkLinerNoNormalize( sitEndPoint );
		yield return null;
		animeManager.PlayLoop( CharaAnime.Crouch, false );
		//	その場にしゃがんで双眼鏡のぞくアニメに移行する（移行前の手が双眼鏡つかんでる状態はないのでダメです
		WaitForSecondWithRequestingAbort( Random.Range(param.minActionTime, param.maxActionTime ) );
		yield return null;
		GotoWalkLiner( entryPoint );
		yield return null;

	}
}
