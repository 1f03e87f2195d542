/*
 * Seats a character at a wedding piano piece and plays the piano animation and sound for up to 43
 * seconds, then gets it up and walks it back to the entry point. The playing flag is true while
 * the routine runs. When the piece is moved, OnDecopartsMoving clears the flag and finishes the
 * piece before running the base moving routine. OnFinished walks the character to defaultPosition,
 * calls RestoreShadow and then finishes the piece.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingPiano : CharacterState_DecopartsBase
{
	/// <summary>
	/// Starts at Vector3.zero. OnFinished sends the character walking to this position.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_WeddingPiano(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WeddingPiano)
	{
	}

	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null)
		{
			((WeddingPiano)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		playing = false;
		if (decoparts != null)
		{
			((WeddingPiano)decoparts).Finish();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		WeddingPiano.RoutineParam param = (WeddingPiano.RoutineParam)param_;
		Vector3 localPosition = decoparts.transform.localPosition;
		WeddingPiano piano = (WeddingPiano)decoparts;
		Vector3 fromPosition = localPosition + param.entryPoint;
		Vector3 toPosition = localPosition + param.playPoint;
		playing = true;
		// sitStartTimings is a Lerp fraction between entry and play points. For example, 0.5 stops
		// the walk halfway, and the rest is covered while the sit-down animation plays.
		Vector3 middle = Vector3.Lerp(fromPosition, toPosition, param.sitStartTimings);
		KeepGotoNoNormalize(middle);
		yield return null;
		// Before sitting, the character is turned to its back, and the side it faces depends on
		// objManager.HasTurned.
		UpdateCharacterDivision(true);
		int leftRightBit;
		if (fromPosition.x < toPosition.x)
		{
			leftRightBit = 0;
		}
		else
		{
			leftRightBit = 1;
		}
		Character.DIRECTION dir = (Character.DIRECTION)(leftRightBit | 0);
		character.Direction = dir;
		animeManager.Play(CharaAnime.Sitdown);
		// The shadow stays hidden while seated and is turned back on after the character stands.
		animeManager.SetActiveShadow(false);
		float t = 0f;
		float time = param.sitTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middle, toPosition, t / time));
			yield return null;
		}
		animeManager.Play(CharaAnime.Sit);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Piano);
		SetPosition(toPosition);
		piano.PianoPlaySE();
		// Waits frame by frame until the summed deltaTime reaches 43 seconds or an abort is
		// requested. PianoStopSE is called only in the abort case.
		for (float se_t = 0f; se_t < 43f && !RequestingAbort(); se_t += Time.deltaTime)
		{
			yield return null;
		}
		if (RequestingAbort())
		{
			piano.PianoStopSE();
		}
		// Asks the sound manager to fade the BGM back to its default volume before the character
		// stands up.
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1f, false);
		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp);
		float t_up = 0f;
		float time_up = param.sitTime;
		while (t_up < time_up)
		{
			t_up += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middle, t_up / time_up));
			yield return null;
		}
		SetPosition(middle);
		animeManager.SetActiveShadow(true);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
		playing = false;
	}

	/// <summary>
	/// With true, the character faces its back, right if objManager.HasTurned and left otherwise.
	/// With false, it faces front with the opposite side. In this class it is only called with
	/// true.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
