/*
 * Runs one visit by a character to the Valentine cat statue. DecopartsRoutine moves the character
 * to the entry point, sets playing and branches on the action type. SitAround sits the character
 * on an indexed seat, and Running does laps of the running points. Any other type just walks to
 * the middle point and back. The seats share usePointsFlag on the statue: seats 0 and 2 together
 * trigger the left animation, and seats 1 and 3 together trigger the right one. OnFinished clears
 * this visitor's flag so an interrupted sit does not leave its seat marked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// @file chara_decoparts_valentine_nyanko.cs

/// <summary>
/// キャラクターのデコレーションアクション[バレンタイン ニャンコ像]
/// </summary>
public class CharacterState_Decoparts_ValentineNyankoStatue : CharacterState_DecopartsBase
{
	private ValentineNyankoStatue nyankoStatue = null;

	private ValentineNyankoStatue.RoutineParam routineParam = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_ValentineNyankoStatue(Character chara, CharacterAnimeManager anime, object param, bool resume)
			:base(chara, anime, CharacterState.Decoparts_ValentineNyankoStatue)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();

		// 終了リクエスト
		if (decoparts != null && routineParam != null)
		{
			(decoparts as ValentineNyankoStatue).Finish(routineParam.useFlag);
			// Clears the seat flag even if the state ends mid-sit, so the pair checks stay
			// correct.
			nyankoStatue.usePointsFlag[routineParam.index] = false;
		}
	}

	/// <summary>
	/// デコレーションの移動処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// デコレーションルーチン
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = param_ as ValentineNyankoStatue.RoutineParam;
		nyankoStatue = decoparts.GetComponent<ValentineNyankoStatue>();

		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		// 指定場所まで移動
		KeepGotoNoNormalize(fromPosition);

		yield return null;
		playing = true;

		switch(routineParam.actionType)
		{
			case ValentineNyankoStatue.ActionType.SitAround:
				// 指定場所まで移動
				KeepGotoNoNormalize(middlePosition);
				yield return null;

				// 座るアニメ
				Character.DIRECTION x = ((fromPosition.x < toPosition.x) ? 0 : Character.DIRECTION.Left) | ((fromPosition.y < toPosition.y + 0.3f) ? 0 : Character.DIRECTION.Back);
				character.Direction = x;
				animeManager.Play(CharaAnime.Sitdown2);
				float timer = 0.0f;
				// Sitting down takes actionTime seconds, while standing up uses actionStartTiming.
				float sitTime = routineParam.actionTime;
				while (timer < sitTime)
				{
					timer += Time.deltaTime;
					SetPosition(Vector3.Lerp(middlePosition, toPosition, timer / sitTime));
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Sit2);
				SetPosition(toPosition);
				// Marks the seat as taken, so the second character of a pair to sit is the one
				// that starts the statue animation.
				nyankoStatue.usePointsFlag[routineParam.index] = true;

				if (routineParam.index == 0 || routineParam.index == 2)
				{
					if (nyankoStatue.usePointsFlag[0] && nyankoStatue.usePointsFlag[2])
					{
						nyankoStatue.PlayAnimLeft();
					}
				}
				if (routineParam.index == 1 || routineParam.index == 3)
				{
					if (nyankoStatue.usePointsFlag[1] && nyankoStatue.usePointsFlag[3])
					{
						nyankoStatue.PlayAnimRight();
					}
				}

				// Sits for a random time between the min and max sit times, cut short by an abort
				// request.
				WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
				yield return null;

				// The flag is cleared before standing up, so the pair check no longer counts this
				// seat.
				nyankoStatue.usePointsFlag[routineParam.index] = false;

				// 立つアニメ
				SetLookDirection(fromPosition);
				animeManager.Play(CharaAnime.Situp2);
				timer = 0.0f;
				sitTime = routineParam.actionStartTiming;
				while(timer < sitTime)
				{
					timer += Time.deltaTime;
					SetPosition(Vector3.Lerp(toPosition, middlePosition, timer / sitTime));
					yield return null;
				}
				SetPosition(middlePosition);
				playing = false;

				GotoWalkLinerNoNormalize(fromPosition);
				yield return null;
				break;
			case ValentineNyankoStatue.ActionType.Running:
				character.SetBack();
				PlayJumpMotionAsync(routineParam.runningPoints[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;

				if (UnityEngine.Random.Range(0, 100) <= 50)
				{
					// The integer overload excludes the maximum, so the character runs 1 to 3
					// laps.
					int count = UnityEngine.Random.Range(1, 4);
					for (int repeat = 0; repeat < count; repeat++)
					{
						for (int i = 0; i < routineParam.runningPoints.Length; i++)
						{
							// Starts from point 0 after the jump; with 4 points this visits 1, 2,
							// 3 and then 0 again.
							int index = (i + 1) % routineParam.runningPoints.Length;
							GotoRunningLiner(routineParam.runningPoints[index], false, false);
							yield return null;
						}
					}
				}
				else
				{
					int count = UnityEngine.Random.Range(1, 4);
					for (int repeat = 0; repeat < count; repeat++)
					{
						for (int i = 0; i < routineParam.runningPoints.Length; i++)
						{
							// Visits the points in reverse; with 4 points this is 3, 2, 1, 0.
							int index = (routineParam.runningPoints.Length - (i + 1)) ;
							if (index<0)
							{
								index = routineParam.runningPoints.Length + index;
							}

							GotoRunningLiner(routineParam.runningPoints[index], false, false);
							yield return null;
						}
					}
				}
				// The centre animation plays once the laps are done, followed by the glad motion
				// and a jump back to the middle point.
				nyankoStatue.PlayAnimCenter();

				PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
				PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
				yield return null;
				GotoWalkLinerNoNormalize(fromPosition);
				yield return null;
				break;
			default:
				GotoWalkLinerNoNormalize(middlePosition);
				yield return null;
				GotoWalkLinerNoNormalize(fromPosition);
				yield return null;
				break;
		}
	}

	/// <summary>
	/// ニャンコ像の横に波紋エフェクトを出す
	/// </summary>
	private void InstantiateRippleBesideNyanko(GameObject rippleeffect,Vector3 nyankoPosition)
	{
		// Creates two copies of the effect under the decoration, 0.5 units to the left and right
		// of the given position, and plays the ripple sound once.
		GameObject rippleL = GameObject.Instantiate(rippleeffect);
		GameObject rippleR = GameObject.Instantiate(rippleeffect);

		rippleL.SetParent(decoparts.transform);
		rippleR.SetParent(decoparts.transform);
		rippleL.transform.position = nyankoPosition + new Vector3(-0.5f, 0, 0);
		rippleR.transform.position = nyankoPosition + new Vector3(0.5f, 0, 0);

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}
}
