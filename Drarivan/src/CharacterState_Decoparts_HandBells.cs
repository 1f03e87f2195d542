/*
 * A character runs to the bell decoration, picks up a bell, waits its turn, plays while swapping
 * bells, puts the bell back, cheers and runs off. All route points are offsets from the
 * decoration's local position, so they follow wherever it is placed. The routine casts and stores
 * the decoration and its parameters, and OnFinished and OnDecopartsMoving reuse them.
 * m_Param.State moves to PLAYING once the character may play and to END after the exit. The shared
 * decoration decides through CanPlayBell when a waiting character may start.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_HandBells : CharacterState_DecopartsBase
{
    /// <summary>
    /// Stays null until DecopartsRoutine casts its parameter, which is why OnFinished checks it.
    /// </summary>
    private HandBell.RoutineParam m_Param;
	private HandBell m_Decoparts;

    public CharacterState_Decoparts_HandBells(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HandBells)
    {
    }

	public override void OnFinished()
    {
        // Shadow and rotation are put back before the decoration is told which bell slot to
        // finish.
        RestoreShadow();

        base.OnFinished();

        SetRotate(0.0f);

		// Skipped if the routine never cast its parameters.
		if (decoparts != null && m_Param != null)
		{
			(decoparts as HandBell).Finish (m_Param.useFlag, m_Param.index);
		}
    }

    /// <summary>
    /// Stops the bell performance at once, then hands back the base moving routine without running
    /// it here.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
		SetRotate(0.0f);
        animeManager.SetActiveShadow(true);

        //演出が止まった際中止シグナル.
        if (decoparts != null)
        {
            (decoparts as HandBell).KillPlay();
        }

		return base.OnDecopartsMoving();
    }

    /// <summary>
    /// ナデリコルーチン.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		m_Decoparts	= (HandBell)decoparts;
        m_Param		= (HandBell.RoutineParam)param_;
        Vector3 entryPoint     = m_Decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint    = m_Decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint    = m_Decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 endPoint       = m_Decoparts.transform.localPosition + m_Param.endPoint;
		GotoRunningLiner(entryPoint, false, true);
		animeManager.PlayLoop(CharaAnime.Wait);
		// Waits twice waitTimeOnTop at the entry point before walking on.
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);
		SetLookDirection(actionPoint);
        GotoRunningLiner(actionPoint, false, true);
        yield return null;

        int _index = m_Param.Bell.Index;
        // The rest position depends on whether the decoration is turned; the index must be valid
        // for InitPosition, InitFlipPosition and PickOffset.
        Vector3 _bellPos = (m_Decoparts.IsTurned()) ? m_Param.Bell.InitFlipPosition[_index] : m_Param.Bell.InitPosition[_index];
        Vector3 _offset = m_Param.Bell.PickOffset[_index];
        // The returned bell is the object whose localPosition and rotation the loops below drive.
        m_Param.Bell.CurrentBell = m_Decoparts.GetBell(character, m_Param.Bell, _index);

		// Registers this character and marks it ready, then waits until the decoration allows
		// playing, so several characters take turns.
		m_Decoparts.AddHasRoute(m_Param);
		m_Param.ready = true;

        // While waiting, the character is shown from the front and faces the side for leaving.
        while (!m_Decoparts.CanPlayBell())
        {
			animeManager.PlayLoop(CharaAnime.Wait);
            UpdateCharacterDivision(false);
            yield return null;
        }

        // Only the first player to start plays the BGM.
        if (!m_Decoparts.Playing)
        {
            m_Decoparts.PlayBGM();
        }

        m_Param.State = HandBell.ActionState.PLAYING;
        character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		// Sitting takes SitTime seconds; after one second the bell has tilted 20 degrees.
		for (float _t = 0; _t < m_Decoparts.SitTime; )
		{
			_t += Time.deltaTime;
			animeManager.PlayLoop (CharaAnime.TeaPourBegin, false);
			// Lerps from the current position each frame, so the motion eases in; the bell tilts
			// 20 degrees per second.
			SetPosition (Vector3.Lerp (GetPosition (), actionPoint + m_Decoparts.RevisionTurn (m_Decoparts.SitdownOffset), _t / m_Decoparts.SitTime));
			m_Param.Bell.CurrentBell.rotation = Quaternion.Euler (0.0f, 0.0f, 0.0f + (_t * 20.0f));
			yield return null;
		}
        // After sitting, the bell snaps to its pick offset, which RevisionTurn mirrors for a
        // turned decoration.
        m_Param.Bell.CurrentBell.localPosition = m_Decoparts.RevisionTurn(_offset);
		yield return null;

		playing = true;

        // Only outer frames add to time, so the frames spent swapping bells lengthen the whole
        // performance. With a PlayingTime of 12 seconds, a swap starts once interval passes 2
        // seconds.
        float playTime = m_Decoparts.PlayingTime;
        float time = 0.0f;
        float interval = 0.0f;
        // Bells are swapped every sixth of the play time, so there are about five swaps.
        float timer = playTime / 6f;
					
        // Abort is checked once per outer frame, so a swap that has started runs to its end first.
        while (time < playTime && !RequestingAbort())
        {
			animeManager.PlayLoop (CharaAnime.TeaPourMiddle, false);
			m_Param.Bell.BellMove();
            time += Time.deltaTime;
            interval += Time.deltaTime;

            if(interval > timer)
            {
				// The old bell moves from the hand back to its rest position over half the sit
				// time.
				for (float _t = 0; _t < m_Decoparts.SitTime / 2; )
				{
					_t += Time.deltaTime;
					animeManager.PlayLoop (CharaAnime.TeaPourEnd, false);
					m_Param.Bell.CurrentBell.localPosition = Vector3.Lerp (m_Decoparts.RevisionTurn (_offset), _bellPos, _t / (m_Decoparts.SitTime / 2));
					yield return null;
				}
                m_Param.Bell.CurrentBell.localPosition = _bellPos;
                m_Param.Bell.BellMoveEnd();
                yield return null;
                // Takes the next bell from the bell set, then repeats the pick-up motion at half
                // the sit time.
                _index = m_Param.Bell.NextIndex();
                _bellPos = (m_Decoparts.IsTurned()) ? m_Param.Bell.InitFlipPosition[_index] : m_Param.Bell.InitPosition[_index];
                _offset = m_Param.Bell.PickOffset[_index];
                m_Param.Bell.CurrentBell = m_Decoparts.GetBell(character, m_Param.Bell, _index);
			    yield return null;
				for (float _t = 0; _t < m_Decoparts.SitTime / 2; )
				{
					_t += Time.deltaTime;
					animeManager.PlayLoop (CharaAnime.TeaPourBegin, false);
					m_Param.Bell.CurrentBell.rotation = Quaternion.Euler (0.0f, 0.0f, 0.0f + (_t * 20.0f));
					yield return null;
				}
                m_Param.Bell.CurrentBell.localPosition = m_Decoparts.RevisionTurn(_offset);
                yield return null;
                interval = 0.0f;
            }

            yield return null;
        }
        yield return null;
		playing = false;

		// The last put-down also eases the character back to the action point while the bell
		// returns.
		for (float _t = 0; _t < m_Decoparts.SitTime / 2; )
		{
			_t += Time.deltaTime;
			animeManager.PlayLoop (CharaAnime.TeaPourEnd);
			SetPosition(Vector3.Lerp(GetPosition(), actionPoint, _t / (m_Decoparts.SitTime / 2)));
			m_Param.Bell.CurrentBell.localPosition = Vector3.Lerp (m_Decoparts.RevisionTurn (_offset), _bellPos, _t / (m_Decoparts.SitTime / 2));
			yield return null;
		}

        m_Param.Bell.CurrentBell.localPosition = _bellPos;
        m_Param.Bell.BellMoveEnd();
        yield return null;

        yield return null;
		playing = false;

        // ナデリコの喜びアニメ
        PlayAnimeAsync(CharaAnime.Glad);
        yield return null;

		// The exit goes through the middle point and then the end point.
		SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false, true);
        yield return null;

		SetLookDirection(endPoint);
        GotoRunningLiner(endPoint, false, true);
        yield return null;

        RunAsyncAndBlockedResume(_RandomAnimation());
        // END is set only after the exit walk and random animation, and not on abort.
        m_Param.State = HandBell.ActionState.END;
        yield return null;
    }

    private IEnumerator _RandomAnimation()
    {
		// The upper bound 3 is excluded, so one of the three cases always runs.
		switch (Random.Range(0, 3))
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

        yield return null;
    }

    /// <summary>
    /// Entering shows the back facing right, or left when the scene is turned; leaving shows the
    /// front facing left, or right when turned. Here it is only called with false.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if(IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if(objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
