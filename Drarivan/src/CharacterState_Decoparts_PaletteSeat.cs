/*
 * Plays one character's visit to a PaletteSeat: walk in, sit for a random time and stand up.
 * Depending on chance and the seat's mixed colour count, the character then either leaves happily
 * or slips, and the slip calls SetPaint on the seat. The slip changes the character's rotation and
 * hides the shadow, so OnFinished and OnDecopartsMoving both restore rotation and shadow. Moving
 * also resets the seat's scale and rotation.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PaletteSeat : CharacterState_DecopartsBase
{
	PaletteSeat	paletteSeat;
	PaletteSeat.RoutineParam routineParam;

	public CharacterState_Decoparts_PaletteSeat(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PaletteSeat)
	{
	}

	public override void OnFinished()
	{
		// 除去.
		RestoreShadow();
		if (character != null)
		{
			character.transform.rotation = Quaternion.Euler(Vector3.zero);
		}

		base.OnFinished();

		// The seat's Finish gets the use flag only if the routine stored its parameter.
		if (decoparts != null)
		{
			if (routineParam != null)
			{
				((PaletteSeat)decoparts).Finish(routineParam.useFlag);
			}
			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// 除去.
		RestoreShadow();
		if (character != null)
		{
			character.transform.rotation = Quaternion.Euler(Vector3.zero);
		}
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		routineParam = (PaletteSeat.RoutineParam)_param;
		paletteSeat = (PaletteSeat)decoparts;

		//確定作業用の座標情報入手
		Vector3 entryPosition = routineParam.entryPoint;//entry point
		Vector3 sitPosition = routineParam.actionPoint;//sit position
		Vector3 middlePosition = routineParam.middlePoint;//sit middle position
		Vector3 centerPosition = routineParam.centerPoint;//center position
		Vector3 tumblePosition = routineParam.tumblePoint;//tumble point
		Vector3 slipPosition = routineParam.slipPoint;//slip position
		Vector3 exitPosition = routineParam.exitPoint;//exit point

		playing = true;

		KeepGotoNoNormalize(entryPosition);
		yield return null;
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		//キャラの向き設定
		Character.DIRECTION sitDirection = (entryPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		character.Direction = sitDirection;

		//座るアニメ
		animeManager.Play(CharaAnime.Sitdown);

		//自前補間
		for( float Maxtime = 0.4f, t = 0f; t < Maxtime; t += Time.deltaTime ){
			SetPosition(Vector3.Lerp(middlePosition, sitPosition, t / Maxtime));
			yield return null;
		}

		//自動再生アニメを座るモーションに
		animeManager.PlayLoop(CharaAnime.Sit);
		//座ってる
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		animeManager.Play(CharaAnime.Situp);
		// Waits out the Situp clip's length, frame by frame.
		for( float time = 0f; time < animeManager.GetAnimeLength(CharaAnime.Situp); time += Time.deltaTime){
			yield return null;
		}

		//GirlsPaintsは以下の挙動を行いません
		if(routineParam.useFlag != 1)
		{
			// Range(0,99) gives 0 to 98, so values below 50 pick the tumble.
			int dice = UnityEngine.Random.Range(0,99);

			//関数フラグで弾かれた奴は50%でTumble、50%でlineを歩いていく
			// 転んだ後に自動で各キャラのアニメ分岐してるのでTumbleの場合の分岐は不要

			//転ぶならば
			if(dice < 50)
			{
				KeepGotoNoNormalize(tumblePosition);
				yield return null;

				animeManager.Play(CharaAnime.Tumble);
				for( float time = 0f; time < animeManager.GetAnimeLength(CharaAnime.Tumble); time += Time.deltaTime){
					yield return null;
				}
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				//真ん中を通る
				KeepGotoNoNormalize(centerPosition);
				yield return null;
			}
		}

		// A 10% roll, or more than two mixed colours on the seat, gives the happy exit. Otherwise
		// the character slips.
		if(UnityEngine.Random.Range(0,100) < 10 || paletteSeat.GetMixedColorCount() > 2)
		{
			////喜んで帰る going back to the place happily
			SetLookDirection(exitPosition);
			PlayJumpMotionAsync(exitPosition);
			yield return null;

			GladOrFarmCare();
			yield return null;

			playing = false;
		}
		else
		{
			//滑って転ぶ

			KeepGotoNoNormalize(slipPosition);
			yield return null;

			// The shadow is hidden while the slip moves the transform off the ground and is shown
			// again afterwards.
			animeManager.SetActiveShadow(false);

			// The index is the highest set bit of useFlag: 1 gives 0, 2 gives 1, and 4 or 6 give
			// 2.
			int index = (int)Mathf.Floor(Mathf.Log(routineParam.useFlag, 2f));

			RunAsyncAndBlockedResume(SlipMotion(index));
			yield return null;

			animeManager.SetActiveShadow(true);

			//びっくりして帰ろう
			animeManager.Play(CharaAnime.Glad);
			// An abort request cuts the Glad clip short before the walk to the exit.
			for( float t = 0f; t < animeManager.GetAnimeLength(CharaAnime.Glad); t+= Time.deltaTime ){
				if (RequestingAbort())
				{
					break;
				}
				yield return null;
			}

			playing = false;

			KeepGotoNoNormalize(exitPosition);
			yield return null;
		}

	}

	/// <summary>
	/// Slips in three phases of 0.3 seconds each. First it slides 0.5 left while dropping 0.5 and
	/// then calls SetPaint with the index. Next it hops back over the start x using calcHeight, and
	/// finally it pauses. Position and rotation are reset at the end.
	/// </summary>
	private IEnumerator SlipMotion(int index)
	{
		Vector3 BaseRotation = character.transform.rotation.eulerAngles;
		Vector3 BasePosition = character.transform.position;

		character.Direction = Character.DIRECTION.Left;

		float SlipAngle = 15f;

		//自動再生アニメを座るモーションに
		animeManager.PlayLoop(CharaAnime.Sit);

		float timeMax = 0.3f;

		for(float t = 0f; t< timeMax; t += Time.deltaTime)
		{
			character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0f, 0f, -SlipAngle + t/timeMax));
			character.transform.position = BasePosition + new Vector3(-0.5f, -0.5f*(t/timeMax), 0f);
			yield return null;
		}

		paletteSeat.SetPaint(index);

		Vector3 height = Vector3.zero;

		for(float t = 0f; t< timeMax; t += Time.deltaTime)
		{
			character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0f, 0f, -SlipAngle + SlipAngle + t/timeMax));
			// Starts and ends at -0.5, matching the drop of the first phase, and rises to -0.2
			// halfway.
			height.y = (-0.5f + calcHeight(1f, 0.3f, Mathf.Clamp01(t/timeMax)));
			character.transform.position = BasePosition + height;

			yield return null;
		}

		//短い待機
		for(float t = 0f; t < timeMax; t+=Time.deltaTime){yield return null;}

		character.transform.position = BasePosition;
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// Gives a parabola over t from 0 to 1 that is 0 at both ends and peaks at q in the middle.
	/// With a=1 and q=0.3, r is about 0.548: t=0.5 gives 0.3, and t=0 or 1 gives -0.3+0.3=0. A
	/// non-positive a or q gives 0.
	/// </summary>
	private float calcHeight(float a, float q, float t)
	{
		if(a<= 0 || q<=0 ){return 0f;}

		float r = Mathf.Sqrt(q/a);

		float b = 2f*r*t;

		return -a * Mathf.Pow(b-r, 2) + q;
	}
}
