/*
 * Has a character paint a picture on an easel decoration. It erases any existing picture, stands
 * at the middle action point, and paints one picture in steps that report progress to the
 * decoration. Afterwards it usually leaves happily, but one time in ten it erases the picture in
 * anger and paints again; an abort at any step ends the loop and walks the character back to the
 * entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Canvas : CharacterState_DecopartsBase
{
	// 装飾情報
	private Canvas			m_Deco;
	
	// 実行された場所
	private Canvas.RoutineParam m_Param;
	
	private	Vector3		m_BasePos;
	private Vector3		m_EntryPos;
	private Vector3[]	m_ActionPos;
	private Vector3		m_ActionCenterPos;

	public CharacterState_Decoparts_Canvas(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Canvas)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if(null != decoparts && null != m_Param)
			((Canvas)decoparts).OnDecopartsMoving(m_Param.useFlag);
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null && m_Param != null)
			((Canvas)decoparts).Finish(m_Param.useFlag);
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		m_Deco = ((Canvas)decoparts).GetComponent<Canvas>();
		m_Param = (Canvas.RoutineParam)param_;

		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = new Vector3[m_Param.actionPoints.Length];
		for (int i = 0; i < m_Param.actionPoints.Length; ++i)
		{
			m_ActionPos[i] = m_BasePos + m_Param.actionPoints[i];
		}
		// The centre is the second action point, so at least two action points are required.
		m_ActionCenterPos = m_ActionPos[1];
		// すでに描いてあれば消す
		if (m_Deco.IsPainted())m_Deco.ErasePicture();
		KeepGotoNoNormalize(m_ActionCenterPos);

		yield return null;
		playing = true;
		while (!RequestingAbort())
		{
			SetDirection(true);
			character.SetBack();
			PlayLoop(CharaAnime.Wait);

			yield return null;
			WaitForSecondWithRequestingAbort(1.0f);
			yield return null;

			float paintCount = 0.0f;
			// Picks one of pictures 0, 1 or 2 for this attempt.
			int pictureIndex = Random.Range(0, 3);
			while (!RequestingAbort())
			{
				// Paints while the counter is at most paintCount: with paintCount 3 it paints at
				// progress 0, 1/3, 2/3 and 1, then stops when the counter reaches 4.
				if (m_Param.paintCount < paintCount)
					break;
				PlayAnimeAsync(CharaAnime.Paint);
				yield return null;
				m_Deco.Paint(pictureIndex, paintCount / m_Param.paintCount);
				paintCount += 1;
			}

			SetDirection(true);
			character.SetBack();
			PlayLoop(CharaAnime.Wait);
			yield return null;
			WaitForSecondWithRequestingAbort(1.0f);
			yield return null;
			if (!RequestingAbort())
			{
				// Random values 0 to 89 (90 percent) end the session; 90 to 99 lead to an angry
				// erase and another attempt.
				if (Random.Range(0, 100) < 90)
				{
					character.SetFront();
					SetDirection(false);
					// Only 51 to 99 pass this test, so FarmCare plays 49 percent of the time and
					// Glad 51 percent.
					if(50 < Random.Range(0, 100))
					{
						PlayAnimeAsync(CharaAnime.FarmCare);
					}else
					{
						// うれしそうに帰る
						PlayAnimeAsync(CharaAnime.Glad, 2);
					}
					yield return null;
					break;
				}else{
					character.SetFront();
					SetDirection(false);
					PlayAnimeAsync(CharaAnime.Angry);
					m_Deco.ErasePicture();
					yield return null;
				}
			}
			
		}
		playing = false;
		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}
}
