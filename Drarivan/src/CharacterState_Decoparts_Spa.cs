/*
 * Drives a character through one visit to a spa decoration. DecopartsRoutine reads the
 * Spa.RoutineParam and builds the entry, pre-action, action and optional middle points from the
 * decoration's local position. It may start the decoration's dag and rice animations, then runs
 * one of four branches chosen by actionType, and finally walks back to the entry point.
 * _AnimationWait follows those decoration animations and switches them to their shared loop when
 * they end. The parameter is kept in routineParam so OnFinished can pass useFlag back to the Spa,
 * and OnFinished also restores the shadow that the routine hides.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spa : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine and null until then, so OnFinished calls Finish only
	/// for a state whose routine has started.
	/// </summary>
	private Spa.RoutineParam routineParam;

	//-------------------------------------
	// コンストラクタ
	public CharacterState_Decoparts_Spa(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_Spa)
	{
	}
	
	//-----------------------------------
	// 終了時処理
	public override void OnFinished()
	{
		base.OnFinished();
		// The routine hides the shadow before its action branches, and its own RestoreShadow comes
		// only at the end, so a state finished early relies on this call.
		RestoreShadow();
		
		if(decoparts != null && routineParam != null)
		{
			((Spa)decoparts).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// Polls once per frame until the intro clip of each object passed in has stopped, then plays
	/// Spa_common on those same objects. A null argument marks the object that was not started;
	/// with both given, it waits until both clips have stopped.
	/// </summary>
	private IEnumerator _AnimationWait(GameObject dag, GameObject rice)
	{
		if (dag != null && rice == null)
		{
			while (dag.GetComponent<Animation>().IsPlaying("Spa_dag"))
			{
				yield return null;
			}

			dag.GetComponent<Animation>().Play("Spa_common");
		}
		else if (dag == null && rice != null)
		{
			while (rice.GetComponent<Animation>().IsPlaying("Spa_rice"))
			{
				yield return null;
			}

			rice.GetComponent<Animation>().Play("Spa_common");
		}
		else
		{
			while(dag.GetComponent<Animation>().IsPlaying("Spa_dag") || rice.GetComponent<Animation>().IsPlaying("Spa_rice"))
			{
				yield return null;
			}

			dag.GetComponent<Animation>().Play("Spa_common");
			rice.GetComponent<Animation>().Play("Spa_common");
		}
	}

	//--------------------------
	// ルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Spa.RoutineParam)param_ ;
			
		//-------------------------
		// オブジェクト.
		Vector3 basePosition = decoparts.transform.localPosition ;
		Spa spa = decoparts.GetComponent<Spa> ();
		
		//-------------------------
		// 座標計算
		Vector3 fromPosition	= basePosition + routineParam.entryPoint ;
		Vector3 prePosition		= basePosition + routineParam.preactionPoint ;
		Vector3 toPosition		= basePosition + routineParam.actionPoint ;

		if (_hasRomanBath (spa))
		{
			Vector3 middlePosition = basePosition + routineParam.middlePoint;
			GotoWalkLinerNoNormalize (middlePosition);
			yield return null;
		}

		// The dag and rice animations start only when both objects exist and neither is active
		// yet, so they are not restarted while already shown.
		if(spa.dag != null && spa.rice != null)
		{
			if(!spa.dag.activeSelf && !spa.rice.activeSelf)
			{
				// One roll picks among three outcomes by cumulative thresholds. For example, with
				// dagParsent 0.3 and riceParsent 0.2, a roll of 0.25 plays dag only, 0.4 plays
				// rice only, and 0.7 plays both.
				float random = Random.value;

				if(random < routineParam.dagParsent)
				{
					spa.DagAnimationPlay();
					RunAsyncAndBlockedResume(_AnimationWait(spa.dag, null));
				}
				else if(random < routineParam.dagParsent + routineParam.riceParsent)
				{
					spa.RiceAnimationPlay();
					RunAsyncAndBlockedResume(_AnimationWait(null, spa.rice));
				}
				else
				{
					spa.DagAnimationPlay();
					spa.RiceAnimationPlay();
					RunAsyncAndBlockedResume(_AnimationWait(spa.dag, spa.rice));
				}				
			}
		}

		HideShadow();
		
		// Sleep walks to the action point, plays the sleep start, then loops Sleeping for a random
		// time between minSleepTime and maxSleepTime.
		if(routineParam.actionType == Spa.ActionType.Sleep)
		{
			GotoWalkLinerNoNormalize(toPosition);
			yield return null ;
			
			SetLookDirection(toPosition);
			
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			
			animeManager.PlayLoop(CharaAnime.Sleeping);				
			
			float t = 0;
			float limit = Random.Range(routineParam.minSleepTime, routineParam.maxSleepTime);
			
			// Time accumulates by Time.deltaTime each frame; an abort request leaves the loop
			// early, but SleepEnd still plays.
			while(t < limit)
			{
				if(RequestingAbort())
				{
					break;
				}
				
				t += Time.deltaTime;
				
				yield return null;
			}
			
			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		}
		else if(routineParam.actionType == Spa.ActionType.Jump)
		{
			// Jump hops to the pre-action point. With probability standParsent it does rounds of
			// standing jumps; otherwise it sits down straight away.
			SetLookDirection(toPosition);
				
			PlayJumpMotionAsync(prePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

			if(Random.value < routineParam.standParsent)
			{
				int term_count = 0;
				// Unity's integer Random.Range excludes its maximum, so minTermCount 2 and
				// maxTermCount 4 give 2 or 3 rounds; the jump count per round works the same way.
				int term_playCount = Random.Range(routineParam.minTermCount, routineParam.maxTermCount);
				while(term_count < term_playCount && !RequestingAbort())
				{
					int count = 0;
					// Reset to -1 each round so the round's first jump can spawn ripples. It then
					// holds the jump number already rippled, so each jump spawns at most one pair
					// even if frame 6 lasts several updates.
					int lastRippleCount = -1;
					int playCount = Random.Range(routineParam.minJumpCount, routineParam.maxJumpCount);
					while(count < playCount && !RequestingAbort())
					{
						Debug.Log("count:" + count);
						Debug.Log("playCount:" + playCount);

						SetDirection(false);
						character.SetFront();
						animeManager.Play(CharaAnime.GladMute);				
					
						exSpriteAnimation anime = animeManager.exSpriteAnime;
					
						while(animeManager.IsPlaying())
						{
							// フレームチェック
							if(anime.GetCurFrameIndex() == 6 && lastRippleCount != count)
							{
								InstantiateRippleBesideNyanko(spa, routineParam.ripple, character.transform.position);
								lastRippleCount = count;
							}
						
							yield return null;
						}

						count++;
						yield return null;
					}

					// One Wait clip is played to its end after each round of jumps.
					animeManager.Play (CharaAnime.Wait);
					while (animeManager.IsPlaying())
					{
						yield return null;
					}
					term_count++;
					yield return null;
				}

				// In 80% of cases the character half-sits, sits and stands up before jumping back;
				// otherwise it jumps back directly.
				if(Random.value < 0.8f)
				{
					animeManager.PlayLoop(CharaAnime.HalfSitting) ;
					yield return null ;

					//腰掛ける時間
					WaitForSecond(Random.Range(routineParam.minEnduranceTime, routineParam.maxEnduranceTime));
					yield return null;
					// Places the character at the action point before the sit-down clip, whose
					// move target is that same point.
					SetPosition (toPosition);
					
					PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown)) ;
					yield return null ;	
										
					animeManager.PlayLoop(CharaAnime.Sit) ;
					
					WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
					yield return null;
					
					PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, animeManager.GetAnimeLength(CharaAnime.Situp)) ;
					yield return null ;
				}

				// Turns toward the entry point before jumping back out of the water.
				SetLookDirection(fromPosition);
						
				PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
			else
			{
				animeManager.PlayLoop(CharaAnime.HalfSitting) ;
				yield return null ;
				
				WaitForSecond(Random.Range(routineParam.minEnduranceTime, routineParam.maxEnduranceTime));
				yield return null;
				SetPosition (toPosition);

				PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown)) ;
				yield return null ;	
													
				animeManager.PlayLoop(CharaAnime.Sit) ;
				
				WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
				yield return null;
				
				PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, animeManager.GetAnimeLength(CharaAnime.Situp)) ;
				yield return null ;
				
				SetLookDirection(fromPosition);
						
				PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
		}
		else if(routineParam.actionType == Spa.ActionType.SitBack)
		{
			// SitBack and SitFront both face the decoration's center; they differ only in back or
			// front facing and in which set of sit clips they play.
			SetLookDirection(decoparts.GetCenter());
			
			character.SetBack();
			SetPosition (toPosition);
			
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown2)) ;
			yield return null ;	
								
			animeManager.PlayLoop(CharaAnime.Sit2) ;
				
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, toPosition, animeManager.GetAnimeLength(CharaAnime.Situp2)) ;
			yield return null ;
		}
		else if(routineParam.actionType == Spa.ActionType.SitFront)
		{
			SetLookDirection(decoparts.GetCenter());
			
			character.SetFront();
			SetPosition (toPosition);
			
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown)) ;
			yield return null ;	
								
			animeManager.PlayLoop(CharaAnime.Sit) ;
				
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			
			PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, animeManager.GetAnimeLength(CharaAnime.Situp)) ;
			yield return null ;
		}

		RestoreShadow();	

		// Every branch ends here, walking back to the entry point after the shadow is restored.
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null ;
	}

	private bool _hasRomanBath(Spa spa)
	{
		// True only when the spa has a Roman bath and the action is one of the two sitting types;
		// only then does the routine first walk through middlePoint.
		return spa.HasRomanBath() && (routineParam.actionType == Spa.ActionType.SitBack || routineParam.actionType == Spa.ActionType.SitFront);
	}


	/// <summary>
	/// Spawns two copies of the ripple prefab under the decoration, half a unit to the left and
	/// right of the given position, and plays the spa's ripple sound once for the pair.
	/// </summary>
	private void InstantiateRippleBesideNyanko(Spa spa, GameObject rippleeffect, Vector3 nyankoPosition)
	{
		GameObject rippleL = Object.Instantiate(rippleeffect);
		GameObject rippleR = Object.Instantiate(rippleeffect);
		
		rippleL.SetParent(decoparts.transform);
		rippleR.SetParent(decoparts.transform);
		
		rippleL.transform.position = nyankoPosition + new Vector3(-0.5f, 0f, 0f);
		rippleR.transform.position = nyankoPosition + new Vector3(0.5f, 0f, 0f);
		
		spa.PlayRippleSound();
	}
}
