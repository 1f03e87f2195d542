/*
 * Plays a rain-cloud scene for one character. DecopartsRoutine runs the character from the
 * attraction to the pour point and starts the rain particles. It then plays either a surprised or
 * a glancing reaction, loops random idle animations for a randomised span, slows the rain and
 * walks back to the entry point. OnDecopartsMoving places the character at the entry point and
 * stops the particles; OnFinished calls Finish with the use mask once the parameter is known.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 雨雲での処理.
/// </summary>
public class CharacterState_Decoparts_CloudRain : CharacterState_DecopartsBase
{
	private CloudRain.RoutineParam	m_Param;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CharacterState_Decoparts_CloudRain(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CloudRain)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null && m_Param != null)
		{
			((CloudRain)decoparts).Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// 着ぐるみ上に乗った時の初期化.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Param != null && decoparts != null)
		{
			Vector3 basePosition = decoparts.transform.localPosition;
			// Entry point is relative to the attraction, so the character is set to the
			// attraction's position plus the offset.
			SetPosition(basePosition + m_Param.entryPoint);
		}

		if (decoparts != null) ((CloudRain)decoparts).StopParticle();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// メイン処理.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Param = (CloudRain.RoutineParam)_param;

		Vector3 decopartsPos = decoparts.transform.localPosition;
		Vector3 entryPos = decopartsPos + m_Param.entryPoint;
		Vector3 pourPos = decopartsPos + m_Param.pourPoint;
		CloudRain cloudRain = (CloudRain)decoparts;

		//表示用路線
		character.SetFront();

		//進行方向に合わせて着ぐるみに対する向きを調整.
		SetLookDirectionLR(decopartsPos, false);
		GotoRunningLiner(pourPos, false, true);

		yield return null;

		//着いたら後ろを向く
		character.SetBack();

		//待機アニメ
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		//囲み時間など含めた時間調整.
		WaitForSecond(0.5f);
		yield return null;

		//雨のパーティクル表示
		cloudRain.StartParticle();

		WaitForSecond(0.5f);
		yield return null;

		//びっくりの％なら雨の演出
		if (Random.Range(0, 100) < m_Param.surprisePercent)
		{
			//キャラクター意図に合わせて天候が変わるので雨宿りする
			//ランダムで後ろから前か前で振り返る	

			character.SetFront();
			if (Random.Range(0, 2) == 1)
			{
				character.SetLeft();
			}			
			else
			{
				character.SetRight();
			}
			animeManager.PlayLoop(CharaAnime.Surprise);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;

			character.SetFront();

			WaitForSecond(1f);
			yield return null;
		}
		//通常の待機
		else
		{
			//周りを見ている素振りをする.
			//ランダムで右か左向いて足踏みなせ

			character.SetFront();
			if (Random.Range(0, 2) == 1)
			{
				character.SetLeft();
			}			
			else
			{
				character.SetRight();
			}
			
			WaitForSecond(1f);
			yield return null;
			PlayAnimeAsync(CharaAnime.Glad, 2, false);
			yield return null;
		}

		//雨を待つ待機アニメ
		animeManager.PlayLoop(CharaAnime.Wait);

		float diffTime = 0;
		// Total idle span, drawn between minActionTime and maxActionTime.
		float actionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);

		character.SetFront();
		if (Random.Range(0, 2) == 1)
		{
			character.SetLeft();
		}			
		else
		{
			character.SetRight();
		}


		// Each pass adds one frame's delta plus a wait of 2.5 to 6.5 s. For example, with an
		// actionTime of 10 and waits of 4, 5 and 3, the count reaches about 12 after three passes,
		// so the total can overshoot actionTime.
		while (diffTime <= actionTime)
		{
			float startTime = Time.time;

			//雨を待ちながらランダムでしゃがむ
			int rand = Random.Range(0, 100);
			// Roughly three equal bands: 0 to 32, 33 to 65 and 66 to 99.
			if (rand < 33) {
				animeManager.PlayLoop(CharaAnime.Surprise);
			}
			else if (rand < 66) {
				animeManager.PlayLoop(CharaAnime.FarmCare);
			}
			else {
				animeManager.PlayLoop(CharaAnime.Glad);
			}

			diffTime += Time.deltaTime;
			yield return null;

			float waitTime = Random.Range(2.5f, 6.5f);
			diffTime += waitTime;

			WaitForSecond(waitTime);

			yield return null;
		}

		//しゃがんで待機モーション
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;

		//雨のパーティクルをスローダウンして終了
		cloudRain.SlowlyStopParticle();
		animeManager.PlayLoop(CharaAnime.Wait);

		WaitForSecond(1f);
		yield return null;

		//着ぐるみから降りて終了
		GotoWalkLiner(entryPos);	
		yield return null;

		cloudRain.StopParticle();
	}
}
