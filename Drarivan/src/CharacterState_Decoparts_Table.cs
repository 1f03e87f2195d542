/*
 * Seats a cat at one of four table seats and plays that seat's routine. The cat walks to the
 * seat's start point, sits down and turns toward the look point with its shadow hidden. By the
 * parameter's flags it then drinks tea (seats 0 and 1), pours and fidgets (seats 2 and 3), eats,
 * or just sits. Tea animations on the table start and end around the stay. Both exit paths release
 * the seat through table.Finish and restore the shadow, and the moving path also resets the tea
 * animations.
 */
using System.Collections;

public class CharacterState_Decoparts_Table : CharacterState_DecopartsBase
{
	/// <summary>
	/// Matches the seat indices 0–3 handled in DecopartsRoutine and the seats that ResetTable
	/// resets.
	/// </summary>
	const int SEATCOUNT = 4;

	Table table;
	Table.RoutineParam param;

	public CharacterState_Decoparts_Table(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Table) { }

	public override void OnFinished()
	{
		// Both fields stay null until DecopartsRoutine runs, so a state that ends before then
		// skips Finish.
		if (table != null && param != null)
		{
			table.Finish(param);
		}

		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Only tea routines change the table's tea animations, so only they need every seat
		// returned to its default.
		if( param != null && param.teaPourFlag )
		{
			ResetTable();
		}
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        if (table != null && param != null)
        {
            table.Finish(param);
        }
        return base.OnDecopartsMoving();
	}
    /// <summary>
    /// Requires table to be assigned. Its only caller checks param first, and DecopartsRoutine sets
    /// param and table together in the same frame.
    /// </summary>
    public void ResetTable()
    {
        for (int i = 0; i < SEATCOUNT; ++i)
        {
            table.PlayTeaAnimationDefault(i);
        }
    }

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (Table.RoutineParam)param_;

		table = (Table)decoparts;

		//キャラの個別の移動処理
		//------------------
		KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;
		//--
		character.Direction = character.GetDirectionByVector(param.sitStartPoint - param.sitPoint);

		// Turned to face from the seat toward the start point, the cat slides onto the seat over
		// sittingTime while Sitdown2 plays.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, table.sittingTime);
		yield return null;
		//--
		SetLookDirection(param.lookPoint);	//カメラがある方向へ向く
		//------------------

        animeManager.SetActiveShadow(false);

		// teaPourFlag is checked first, so it takes precedence over isEatFlag.
		if( param.teaPourFlag )
		{
			// Seats 0 and 1 drink for a random time. Seat 2 pours with the left teapot and seat 3
			// with the right.
			switch(param.index)
			{
				case 0:
					PlayLoop(CharaAnime.Sit2);
					table.PlayTeaAnimationBegin(0);
					//--
					float sitTime0 = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
					WaitForSecondWithRequestingAbort( sitTime0 );
					yield return null;
					//--
					SetLookDirection(param.sitStartPoint);
					PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
					yield return null;
					// The seat's tea animation ends only after the cat has started walking away.
					GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
					//--
					table.PlayTeaAnimationEnd(0);
					yield return null;
					break;
				case 1:
					PlayLoop(CharaAnime.Sit2);
					table.PlayTeaAnimationBegin(1);
					//--
					float sitTime1 = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
					WaitForSecondWithRequestingAbort( sitTime1 );
					yield return null;
					//--
					SetLookDirection(param.sitStartPoint);
					PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
					yield return null;
					GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
					//--
					table.PlayTeaAnimationEnd(1);
					yield return null;
					break;
				case 2:
					PlayLoop(CharaAnime.Sit2);
					//--
					WaitForSecondWithRequestingAbort( 1.0f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
					table.PlayTeapotBeginAnimationL();
					yield return null;
					//--
					WaitForSecondWithRequestingAbort( 0.25f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
					table.PlayTeapotMiddleAnimationL();
					table.PlayTeaAnimationBegin(2);
					yield return null;
					//--
					WaitForSecondWithRequestingAbort( 3f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
					table.PlayTeapotEndAnimationL();
					yield return null;			
					//--
					WaitForSecondWithRequestingAbort( 0.25f );
					yield return null;
					//--
					do
					{
						// Each round, rolls 26–99 (74 in 100) shake 1–4 times; otherwise the cat
						// sits for 2–10 s. Another round follows on rolls 11–99 unless an abort is
						// requested, so about nine rounds on average.
						if( UnityEngine.Random.Range(0, 100) > 25 )
						{
							int repeat = UnityEngine.Random.Range( 1 , 5 );
							PlayAnimeAsync(CharaAnime.SitShake, repeat);
							yield return null;
						}
						else
						{
							PlayLoop(CharaAnime.Sit2);
							float sitTime = UnityEngine.Random.Range( 2f , 10f );
							WaitForSecondWithRequestingAbort( sitTime );
							yield return null;
						}
						//--
					}while( UnityEngine.Random.Range(0, 100) > 10 && !RequestingAbort() );
					//--
					PlayLoop(CharaAnime.Sit2);
					float lastSitTime1 = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
					WaitForSecondWithRequestingAbort( lastSitTime1 );
					yield return null;
					//--
					SetLookDirection(param.sitStartPoint);
					PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
					yield return null;
					GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
					//--
					table.PlayTeaAnimationEnd(2);
					yield return null;
					break;
				case 3:
					PlayLoop(CharaAnime.Sit2);
					//--
					WaitForSecondWithRequestingAbort( 1.0f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
					table.PlayTeapotBeginAnimationR();
					yield return null;
					//--
					WaitForSecondWithRequestingAbort( 0.25f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
					table.PlayTeapotMiddleAnimationR();
					table.PlayTeaAnimationBegin(3);
					yield return null;
					//--
					WaitForSecondWithRequestingAbort( 2f );
					yield return null;
					//--
					PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
					table.PlayTeapotEndAnimationR();
					yield return null;
					//--
					WaitForSecondWithRequestingAbort( 0.25f );
					yield return null;
					//--
					do
					{
						if( UnityEngine.Random.Range(0, 100) > 25 )
						{
							int repeat = UnityEngine.Random.Range( 1 , 5 );
							PlayAnimeAsync(CharaAnime.SitShake, repeat);
							yield return null;
						}
						else
						{
							PlayLoop(CharaAnime.Sit2);
							float sitTime = UnityEngine.Random.Range( 2f , 10f );
							WaitForSecondWithRequestingAbort( sitTime );
							yield return null;
						}
						//--
					}while( UnityEngine.Random.Range(0, 100) > 10 && !RequestingAbort() );
					//--
					PlayLoop(CharaAnime.Sit2);
					float lastSitTime2 = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
					WaitForSecondWithRequestingAbort( lastSitTime2 );
					yield return null;
					//--
					SetLookDirection(param.sitStartPoint);
					PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
					yield return null;
					GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
					//--
					table.PlayTeaAnimationEnd(3);
					yield return null;
					break;
			}
		}
		else if(param.isEatFlag)
		{
			// Sit time works as a budget. Each pass deducts a rough duration: 2 s to nap, 2.6 s
			// for two bites or 5.3 s for four, then 2 s more for the closing nap. Rolls 0–29 nap,
			// 30–69 eat twice and 70–99 eat four times. From 10 s, a roll of 50 leaves 5.4, then
			// 10 leaves 1.4, then 80 leaves -5.9. The check runs only at the top, so the stay can
			// overrun.
			float sitTime = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
			while(sitTime > 0)
			{
				var percent = UnityEngine.Random.Range(0,100);
				if(percent < 30)
				{
					// sleep
					animeManager.PlayLoop(CharaAnime.Sit2);
					WaitForSecondWithRequestingAbort( 2f );
					sitTime -= 2f;
					yield return null;
				}
				else if (percent < 70)
				{
					// 普通の食べるモーション2回
					PlayAnimeAsync(character.IsBack() ? CharaAnime.Eat2_back : CharaAnime.Eat2, 2);
					sitTime -= 2.6f;
					yield return null;
				}
				else
				{
					// 普通の食べるモーション4回
					PlayAnimeAsync(character.IsBack() ? CharaAnime.Eat2_back : CharaAnime.Eat2, 4);
					sitTime -= 5.3f;
					yield return null;
				}

				// おやすみ
				animeManager.PlayLoop(CharaAnime.Sit2);
				WaitForSecondWithRequestingAbort(2f);
				sitTime -= 2f;
				yield return null;
			}

			//--
			SetLookDirection(param.sitStartPoint);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
			yield return null;
            // Shadow comes back on before walking away; the tea branches leave this to the cleanup
            // paths.
            animeManager.SetActiveShadow(true);
            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
			yield return null;
		}
		else
		{
			// Plain sitting for a random time within the table's limits, then standing and
			// leaving.
			PlayLoop(CharaAnime.Sit2);
			//--
			float sitTime = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
			WaitForSecondWithRequestingAbort( sitTime );
			yield return null;
			//--

			SetLookDirection(param.sitStartPoint);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
			yield return null;
            animeManager.SetActiveShadow(true);
            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
			yield return null;
		}
	}
}
