/*
 * Runs one visit of a character to the museum sphinx diorama piece: DecopartsRoutine starts either
 * the sit routine or the gaze routine once, chosen by routineParam.actionType, and ends after it.
 * Both routines run to the entry point, jump to the first point of the action path, stay there for
 * a random 15 to 20 seconds and jump back to the entry point. OnFinished restores the shadow and
 * reports to MuseumSphinx.Finish with routineParam's useFlag and index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*--------------------------------------------------------------------------------

	ディオラマでキャラを動かす要素の１つです

--------------------------------------------------------------------------------*/
public class CharacterState_Decoparts_MuseumSphinx : CharacterState_DecopartsBase
{
	// おもちゃハウスの参照
	private MuseumSphinx nyankoDeco;

	private MuseumSphinx.RoutineParam routineParam;

	private MuseumSphinx.RouteParam routeParam;
	
	private MuseumSphinx.ActionType actionType      = MuseumSphinx.ActionType.NUM;

	/*--------------------------------------------------------------------------------
	 constructor
	--------------------------------------------------------------------------------*/
	public CharacterState_Decoparts_MuseumSphinx(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_MuseumSphinx)
	{
	}

	/*--------------------------------------------------------------------------------
	 finished
	--------------------------------------------------------------------------------*/
	public override void OnFinished()
	{
		RestoreShadow();

		// routineParam is set only once DecopartsRoutine has run, so Finish is skipped when the
		// state ends before that.
		if (decoparts != null && routineParam != null)
		{
			((MuseumSphinx)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// 野良はDecopartsでwalkTo処理の妨害をすると詰まる
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// false:割り込みでOnFinishedする
		yield return null;
	}

	/*--------------------------------------------------------------------------------
	 おもちゃハウス
	--------------------------------------------------------------------------------*/
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (MuseumSphinx.RoutineParam)param_;

		nyankoDeco = decoparts.GetComponent<MuseumSphinx>();

		// There is no loop, just one switch, so each entry runs a single action; any other action
		// type starts nothing.
		switch (routineParam.actionType)
		{
			case  MuseumSphinx.ActionType.SIT:
					RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
				yield return null;
			break;

			case  MuseumSphinx.ActionType.GLAD:
					RunAsyncAndBlockedResume(GladRoutine(routineParam, resumed));
				yield return null;
			break;
		}
	}
	
	
	/*--------------------------------------------------------------------------------
	 お座り
	--------------------------------------------------------------------------------*/
	private IEnumerator SitRoutine(MuseumSphinx.RoutineParam param, bool side)
	{
		GotoRunningNoShortCut(objManager.m_Coord, objManager.m_SideDiamond, param.entryPoint);
		yield return null;

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}

		// The jump target is the path point converted with TransformPoint; the jump back later
		// uses entryPoint as it is.
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Left;
		}

		// The shadow stays hidden while the character is seated and is restored only after Situp
		// has brought it back up.
		HideShadow();

		// Sitdown moves the character to 0.4 units below the path point, and Situp returns it to
		// the point itself.
		PlayAnimeAndMoveAsync(
			CharaAnime.Sitdown,
			TransformPoint(param.param.path[0] - (0.4f * Vector3.up)),
			-1.0f);
		yield return null;

		PlayLoop(CharaAnime.Sit);


		// Float Random.Range gives a seat time between 15 and 20 seconds, counted down by frame
		// time alone.
		float time = Random.Range(15.0f, 20.0f);

		while (time > 0.0f)
		{
			time -= Time.deltaTime;

			yield return null;
		}

		PlayAnimeAndMoveAsync(
			CharaAnime.Situp,
			 TransformPoint(param.param.path[0]),
			-1.0f);
		yield return null;



		RestoreShadow();

		PlayLoop(CharaAnime.Wait);

		PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 みとれる
	--------------------------------------------------------------------------------*/
	private IEnumerator GladRoutine(MuseumSphinx.RoutineParam param, bool side)
	{
		GotoRunningNoShortCut(objManager.m_Coord, objManager.m_SideDiamond, param.entryPoint);
		yield return null;

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}



		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		float time = Random.Range(15.0f, 20.0f);

		while (time > 0.0f)
		{
			// About 1 frame in 100, when Random.Range(0, 100) returns 0, plays a gaze, which takes
			// an extra 0.5 s off the timer.
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}

		// The character turns sideways before jumping back to the entry point; IsTurned swaps Left
		// and Right.
		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Right;
		}

		PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;



		yield break;
	}
	
}
