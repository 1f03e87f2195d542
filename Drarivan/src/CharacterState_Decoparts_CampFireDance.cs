/*
 * Has a character join a synchronized campfire dance. It runs to its own spot, steps toward the
 * position that the dance gives for its index until close enough, then registers a callback
 * through which the decoration sets the animation, position and end of the dance each frame. When
 * the dance ends normally it plays a random closing animation; in every case it unregisters and
 * walks back to the entry point. Moving the decoration snaps the character to the entry point and
 * stops the synchronization.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_CampFireDance : CharacterState_DecopartsBase
{
	private CampFireDance.RoutineParam m_Param;

	public CharacterState_Decoparts_CampFireDance( Character chara, CharacterAnimeManager anime,System.Object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CampFireDance)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
			((CampFireDance)decoparts).Finish(m_Param.useMask);
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(m_Param != null && decoparts != null)
		{
			Vector3 basePosition = decoparts.transform.localPosition;
			// Places the character at once at the entry point relative to the decoration's current
			// position.
			SetPosition(basePosition + m_Param.entryPoint);
		}
		// 同期処理を剥がす
		if (decoparts != null && m_Param != null)
		{
			((CampFireDance)decoparts).UnregistSynchronize(m_Param.characterIndex);
			((CampFireDance)decoparts).StopSynchronize();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}



	protected override IEnumerator DecopartsRoutine(System.Object _param, bool resumed)
	{
		 m_Param = (CampFireDance.RoutineParam)_param;
		// playing stays true while MainRoutine runs and is cleared after it.
		playing = true;
		RunAsyncAndBlockedResume( MainRoutine() );

		yield return null;
		playing = false;
	}

	private IEnumerator MainRoutine()
	{
		CampFireDance campFireDance = (CampFireDance)decoparts;
		Vector3 decopartsPos = decoparts.transform.localPosition;
		Vector3 entryPos = decopartsPos + m_Param.entryPoint;

		// 自分の踊る場所へくる
		GotoRunningLiner(campFireDance.GetRoute(m_Param.characterIndex), false, true);
		yield return null;

		bool aborted = false;
		do
		{
			if(RequestingAbort())
			{
				aborted = true;
				break;
			}
			// 位置をそろえる
			GotoRunningLiner(campFireDance.GetPositionFromRatio(m_Param.characterIndex), false, true);
			yield return null;
		} while (((Vector2)character.transform.localPosition - (Vector2)campFireDance.GetPositionFromRatio(m_Param.characterIndex)).sqrMagnitude > 0.1f);

		if (!aborted)
		{
			// 同期処理開始
			bool isDancing = true;
			Vector3 reqPosition = Vector3.zero;
			CharaAnime reqAnime = CharaAnime.None;
			// The callback only stores values; the loop below applies them, with the position
			// offset by the decoration's position.
			campFireDance.RegistSynchronize(
				m_Param.characterIndex,
				(bool isPlaying, CharaAnime anime, Vector3 position) =>
				{
					reqAnime = anime;
					reqPosition = position + decopartsPos;
					isDancing = isPlaying;
				}
				);
			campFireDance.StartSynchronize();

			while (isDancing)
			{
				// Until the first callback sets an animation, the loop only waits.
				if (reqAnime == CharaAnime.None)
				{
					yield return null;
					continue;
				}

				if (RequestingAbort())
				{
					aborted = true;
					break;
				}
				animeManager.Play(reqAnime);

				SetLookDirection(reqPosition);
				SetPosition(reqPosition);

				yield return null;
			}

			// 終了アクション
			if (!aborted)
			{
				// Random.Range(0, 100) gives 0 to 99, so each closing animation has a 50 percent
				// chance.
				if (Random.Range(0, 100) < 50)
				{
					PlayAnimeAsync(CharaAnime.FarmCare, 1  );
					yield return null;
				}
				else
				{
					PlayAnimeAsync(CharaAnime.Glad, 3 );
					yield return null;
				}
			}
		}
		// Runs after an abort too, so the callback is always removed before the walk back.
		campFireDance.UnregistSynchronize(m_Param.characterIndex);
		GotoWalkLiner(entryPos);
		yield return null;
	}
}
