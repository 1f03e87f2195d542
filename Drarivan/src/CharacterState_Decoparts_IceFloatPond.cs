/*
 * Sends a cat hopping across the ice floats of an IceFloatPond. It runs to startPos, jumps to each
 * jump point in order while asking the pond to float the matching ice piece, plays a glad
 * animation and walks to endPoint. Both cleanup paths restore the shadow, reset the rotation and
 * call Finish with the routine's index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CharacterState_Decoparts_IceFloatPond : CharacterState_DecopartsBase
{


	//--------------------------------------------
	IceFloatPond.RoutineParam m_param;
	IceFloatPond m_deco;

	//--------------------------------------------
	public CharacterState_Decoparts_IceFloatPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_IceFloatPond)
	{
	}

	//--------------------------------------------
    public override void OnFinished()
    {
        RestoreShadow();
        base.OnFinished();
        SetRotate(0.0f);

        if (m_deco != null && m_param != null)
        {
            m_deco.Finish(m_param.index);
        }
    }

	//--------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
        RestoreShadow();
        SetRotate(0.0f);
        animeManager.SetActiveShadow(true);

        if(m_deco != null && m_param != null)
        {
            m_deco.Finish(m_param.index);
        }

		// This method has no yield, so the cleanup above runs as soon as it is called, not when
		// the returned iterator is first advanced.
		return base.OnDecopartsMoving();
	}

	//--------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = (IceFloatPond)decoparts;
		m_param = (IceFloatPond.RoutineParam)param_;

        GotoRunningLinerNoNormalize(m_param.startPos, false, 1.0f);
		yield return null;
		// An empty jumpPoints array skips straight to the glad animation.
		for(int i=0; i<m_param.jumpPoints.Length; ++i)
		{
            // A copy is made for each iteration so each callback passes its own index. Capturing i
            // directly would give every callback the loop's shared variable.
            int no = i;
            if (i == 0) {
                character.SetDirectionByVector(m_param.jumpPoints[i] - m_param.startPos);
            } else {
                character.SetDirectionByVector(m_param.jumpPoints[i] - m_param.jumpPoints[i-1]);
            }

            System.Action action = () => {
                m_deco.ReqFloatIce(no);
            };
            PlayJumpMotionAsync(m_param.jumpPoints[i], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, action);

			yield return null;

			PlayLoop(CharaAnime.Wait);
            WaitForSecondWithRequestingAbort(0.5f);
			yield return null;

		}
		//喜ぶ
		character.SetFront();
		PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
		yield return null;

		//もとの道に戻る
		GotoWalkLinerNoNormalize(m_param.endPoint);
		yield return null;
	}
}
