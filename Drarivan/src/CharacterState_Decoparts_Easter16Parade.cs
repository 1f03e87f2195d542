/*
 * Runs a character to a parade decoration, jumps it onto a seat given by the parade, then moves it
 * every frame with the parade until the parade reports FINISH. Its position and animation come
 * from the car it rides, looked up by the routine's index. OnFinished and OnDecopartsMoving
 * restore the shadow. OnDecopartsMoving also resets the decoration's scale and rotation, and
 * OnFinished calls Finish with useFlag.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Easter16Parade : CharacterState_DecopartsBase
{
    private Easter16Parade unique;
    private ParadeBase.RoutineParam routineParam;

    public CharacterState_Decoparts_Easter16Parade(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_Easter16Parade)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((Easter16Parade) decoparts).Finish(routineParam.useFlag);
        }

        base.OnFinished();
    }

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

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (ParadeBase.RoutineParam) param_;
        unique = decoparts.GetComponent<Easter16Parade>();

        // These points are used as given, without adding the decoration's local position.
        var fromPosition = routineParam.entryPoint;
        var toPosition = routineParam.actionPoint;

        GotoRunningLinerNoNormalize(fromPosition, false);
        yield return null;
       
        GotoRunningLinerNoNormalize(toPosition, false);
        yield return null;

        if (unique.IsTurned())
        {
	        character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
	        character.Direction = Character.DIRECTION.Back;
        }
        var pos = unique.UpdatePosition(character.gameObject, routineParam.index);
        PlayJumpMotionAsync(pos);
        yield return null;

        unique.SetSitDown(routineParam.index, true,character);
        PlayLoop(CharaAnime.Wait);

        yield return null;

        //終了するまで移動
        while (!unique.IsState(ParadeBase.State.FINISH))
        {
            //中断
            if (RequestingAbort())
            {
                unique.ReqFinish();
                break;
            }

            //自身の座標更新
            character.transform.localPosition = unique.UpdatePosition(character.gameObject, routineParam.index);
            //自分の乗っているパレードカーを見て、アニメ変化
            var ride = unique.GetRideCar(routineParam.index);
            ParadeCarBase car=null;
            // With no ride or no car this frame, the position still updates but the direction and
            // animation keep their last values.
            if (ride != null)
                car = ride.car;
            if (car != null)
            {
                character.Direction = car.GetNowDirection();
                PlayLoop(car.GetCharaAnime());
            }
            yield return null;
        }

        yield return null;
    }
}
