/*
 * Moves a character over a Turret3 decoration in three stages, each a list of route points walked
 * by _GoRoutes: the approach, the action and the exit. _GoRoutes reports back through the public
 * flags goAction, actionSuccess and exit, and DecopartsRoutine reads them to pick the next stage,
 * to switch the character to GotoDecoparts, or to walk it back to the entry point. A WAIT route
 * blocks until the decoration signals its action, and TURRET routes play the turret animation for
 * the decoration's play time. OnFinished releases the used slot, and OnDecopartsMoving stops
 * playback when the decoration is moved.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Turret3 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Per-run route data cast from the routine parameter; OnFinished releases the slot only when
	/// it is set, and it stays null if the state ends before DecopartsRoutine runs.
	/// </summary>
	Turret3.RoutineParam m_Param;
    Turret3 m_Decoparts;
    /// <summary>
    /// Added to the character's local position when a TURRET route has turretHandInitialize set,
    /// moving it 0.1 back along z.
    /// </summary>
    Vector3 m_localTurretOffset = new Vector3(0,0,-0.1f);
    /// <summary>
    /// Action type of the last route finished by _GoRoutes. It is kept across calls, so the first
    /// jump of the action list sees the last type from the approach list. A route marked end does
    /// not update it.
    /// </summary>
    Turret3.ActionType beforeActionType;

    /// <summary>
    /// Flags set by _GoRoutes and read by DecopartsRoutine: exit when an end route is reached,
    /// goAction when a WAIT route is released, and actionSuccess after a TURRET or TURRET_BACK play
    /// finishes.
    /// </summary>
    public bool exit = false;
    public bool goAction = false;
    public bool actionSuccess = false;

    public CharacterState_Decoparts_Turret3(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Turret3)
    {
    }

    public override void OnFinished()
    {
		base.OnFinished();
        if(decoparts != null && m_Param != null)
        {
		    // Clears the slot's in-use mark before Finish receives the slot index.
		    m_Param.used = false;
			((Turret3)decoparts).Finish(m_Param.index);
        }
    }

	protected override IEnumerator OnDecopartsMoving()
	{
		// Starts the base moving handling, then stops the play loop and the decoration's playback.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		if(decoparts != null && m_Param != null)
		{
			((Turret3)decoparts).KillPlay();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Both casts assume a Turret3 decoration and a Turret3.RoutineParam; any other type throws
        // InvalidCastException.
        m_Decoparts = (Turret3)decoparts;
		m_Param = (Turret3.RoutineParam)param_;
		playing = true;

		// Approach stage: follows m_Param.routes until a WAIT route is released (goAction), an end
		// route is reached (exit), or the list runs out.
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
		yield return null;

		//キャラクターを止める
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
		yield return null;

        // Each later stage is gated on the flag left by the previous _GoRoutes call. The action
        // list runs only after a released WAIT, and the exit list only after a finished turret
        // play.
        if( !RequestingAbort() )
        {
            if(goAction)
            {
                goAction = false;
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.action));
                yield return null;
            }

            if(actionSuccess)
            {
                actionSuccess = false;
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, true));
                yield return null;
            }

            if(exit == false)
            {
                character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager,null));
			    yield return null;
                Exit();
                yield return null;
            }

            //動きが終わったらランダムで適当なアニメーションを流しておしまい
            switch (Random.Range(0,2+1))
            {
			    case 0:
				    PlayAnimeAsync(CharaAnime.Glad);
				    yield return null;
				    break;
			    case 1:
				    PlayAnimeAsync(CharaAnime.FarmCare);
				    yield return null;
				    break;
			    case 2:  
				    PlayAnimeAsync(CharaAnime.Surprise);
				    yield return null;
				    break;			    
            }

            // Walks straight back to the entry point, shifted by the same m_BaseOffset that route
            // points get.
            if(exit)
            {
                SetLookDirection(m_Param.entryPoint);
                GotoWalkLiner(m_Param.entryPoint + m_Decoparts.m_BaseOffset);
                yield return null;
            }
        }
    }

	/// <summary>
	/// Visits the points in order, each at route.p plus m_BaseOffset, and moves by
	/// route.actionType. Types with no case here, and the TURRET types, do not move the character
	/// before the route.end check.
	/// </summary>
	private IEnumerator _GoRoutes(Turret3.Route[] routes, bool reverse = false)
    {
        for(int i = 0; i < routes.Length; i++)
        {
            Turret3.Route route = routes[i];
            Turret3.ActionType moveType = route.actionType;
		    Vector3 fromPosition = GetPosition();
		    Vector3 toPosition = route.p + m_Decoparts.m_BaseOffset;
		    float  moveSpeed = character.WalkSpeed;
		    CharaAnime animeType = CharaAnime.Walk;

		    // Facing is set from the line to the next point before any move happens; see
		    // _GetDirection.
		    character.Direction = _GetDirection(fromPosition,toPosition);

		    switch (moveType)
		    {
                default:
                break;
			    case Turret3.ActionType.RUN:
				    {
					    moveSpeed = character.RunningSpeed*route.runningSpeed;
					    animeType = CharaAnime.Run;
					    // Duration is XY distance over speed, with z dropped by the Vector2 cast.
					    // A 2-unit hop with RunningSpeed 4 and route.runningSpeed 0.5 takes 2 / 2
					    // = 1 second.
					    PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0f, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
					    yield return null;
					    break;
				    }

			    case Turret3.ActionType.JUMP:
				    {
					    // The fixed jump offset is skipped when the previous route was also a
					    // jump, so chained jumps arc only by their own bezierOffset.
					    Vector3 jOffset = beforeActionType == Turret3.ActionType.JUMP ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.m_JumpOffset);
                        Vector3 jCurves = m_Decoparts.RevisionTurn(route.bezierOffset);
                        // The control point is the midpoint of the two ends with both offsets
                        // added at half weight, then raised by twice Character.JumpVector.
                        Bezier2 bezier = new Bezier2( fromPosition, ( fromPosition + toPosition + jOffset + jCurves )*0.5f+ Character.JumpVector*2f ,toPosition );
					    animeManager.Play(CharaAnime.Jump1, null);
					    while (animeManager.IsPlaying())
					    {
						    yield return null;
					    }

					    animeManager.Play(CharaAnime.Jump2, null);
					    float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
					    float cTime = 0f;
					    while (animeManager.IsPlaying())
					    {
						    // Progress along the curve is elapsed time over the Jump2 clip length,
						    // clamped to 1 in case the clip runs longer.
						    float pos = Mathf.Clamp01(cTime / time);
						    SetPosition(bezier.GetPointAtTime(pos));
						    cTime += Time.deltaTime;

						    yield return null;
					    }
					    // Snaps to the curve's end so the landing point is exact whatever the
					    // frame timing.
					    SetPosition( bezier.GetPointAtTime(1f) );

					    animeManager.Play(CharaAnime.Jump3, null);
					    while (animeManager.IsPlaying())
					    {
						    yield return null;
					    }
					    yield return null;
					    break;
				    }
			    case Turret3.ActionType.WAIT:
				    {
					    animeType = CharaAnime.Glad;

					    //向きを元に戻す
					    animeManager.Play(CharaAnime.Wait, null);
					    yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
                        // After the wait, the character faces left if the decoration is turned and
                        // right otherwise.
                        character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;


                        // Registers this route as the slot's current last route, then loops Glad
                        // until the decoration reports its action. The yield break ends the whole
                        // list, so routes after a WAIT in the same array are never walked.
                        m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
                        route.action = true;
					    while (m_Decoparts.GetLastRouteAction() == false)
					    {
                            animeManager.PlayLoop(animeType);
						    yield return null;
					    }
                        goAction = true;
                        yield break;
                    }

			    case Turret3.ActionType.TURRET: animeType = CharaAnime.Drum; break;
			    case Turret3.ActionType.TURRET_BACK: animeType = CharaAnime.Dance; break;
		    }

        
		    //アクションするまで待つ
		    if (moveType == Turret3.ActionType.TURRET || moveType == Turret3.ActionType.TURRET_BACK)
		    {
			    animeManager.Play(CharaAnime.Glad, null);
			    yield return null;

			    float playTime = m_Decoparts.m_PlayTime;
                float interval = 0f;
			    float nowTime =0f;
                float actionTime = 0f;
                // CanPlaySe is cleared on first use, so the visitor summon and the sound effect
                // fire once until something sets it again.
                if(m_Decoparts.CanPlaySe)
                {
                    m_Decoparts.CanPlaySe = false;
                    m_Decoparts.SummonVisitor(character);
                    m_Decoparts.PlaySE();
                }

                if(route.turretHandInitialize )
                {
		            character.transform.localPosition = character.transform.localPosition + m_localTurretOffset;
                }
               
			    // Plays the turret animation and calls TurretAime each frame until m_PlayTime
			    // seconds of frame time have passed, then reports success through actionSuccess.
			    while (nowTime< playTime)
			    {
                    if( actionTime == 0f )
                    {
			            animeManager.PlayLoop(animeType);
                    }

                    m_Decoparts.TurretAime();
			        nowTime += Time.deltaTime;
			        actionTime += Time.deltaTime;
			        if(interval < actionTime)
			        {
				        actionTime = 0f;
			        }
				    yield return null;
			    }
                actionSuccess = true;
		    }


            //終了点に達していたら終了
		    if(route.end)
		    {
			    exit = true;
			    yield break;
		    }
		    beforeActionType = moveType;

		}
    }

    /// <summary>
    /// Combines a horizontal flag and a vertical flag. From (0,0) to (1,-0.5): 0 &lt; 1 gives
    /// Right, and 0 is not below -0.5 + 0.3 = -0.2, so the result is Right|Front. The 0.3 margin
    /// lets small drops still count as Back.
    /// </summary>
    private Character.DIRECTION _GetDirection(Vector3 from,Vector3 to)
    {
        //左右
        Character.DIRECTION ret = (from.x < to.x ? Character.DIRECTION.Right : Character.DIRECTION.Left);
        //どっち向きか
        ret |= (from.y < (to.y+0.3f) ? Character.DIRECTION.Back : Character.DIRECTION.Front);    //縦軸のずれは掴み方で引くチ

        return ret;
    }
}
