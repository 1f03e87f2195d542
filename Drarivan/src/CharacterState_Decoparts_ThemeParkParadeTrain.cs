/*
 * Seats a character on the parade train decoration. It runs to the entry point and action point,
 * jumps onto the seat for its index, then follows that seat every frame until the train reports
 * FINISH. Each frame the train supplies the position, facing and loop animation. OnFinished and
 * OnDecopartsMoving both restore the shadow, and finishing passes the routine's useFlag back to
 * the train.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ThemeParkParadeTrain : CharacterState_DecopartsBase
{
	ThemeParkParadeTrain unique;
    ParadeBase.RoutineParam routineParam;

	public CharacterState_Decoparts_ThemeParkParadeTrain(
		Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ThemeParkParadeTrain)
	{
	}

    public override void OnFinished() {
		RestoreShadow();

        // Finish is reported only if DecopartsRoutine got far enough to store its parameters.
        if (decoparts != null && routineParam != null) {
            ((ThemeParkParadeTrain)decoparts).Finish(this.routineParam.useFlag);
        }

		base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
		RestoreShadow();

		// Resets the decoration's scale and rotation to identity before the base move logic runs.
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        this.routineParam = (ParadeBase.RoutineParam)param_;
        this.unique = this.decoparts.GetComponent<ThemeParkParadeTrain>();

        Vector3 fromPosition = this.routineParam.entryPoint;
        Vector3 toPosition = this.routineParam.actionPoint;

        // 通常の歩行速度で座席前まで移動
		GotoRunningLinerNoNormalize(fromPosition);
		yield return null;

		GotoRunningLinerNoNormalize(toPosition);
		yield return null;

        // On a turned train the character faces back-right, otherwise straight back, before
        // jumping onto the seat.
        if(unique.IsTurned()) {
            character.Direction = Character.DIRECTION.BackRight;
        }else{
            character.Direction = Character.DIRECTION.Back;
        }

        // The seat position for this index serves once as the jump target, then is recomputed
        // every frame in the loop below.
        var pos = unique.UpdatePosition(character.gameObject, this.routineParam.index);
        PlayJumpMotionAsync(pos);
        yield return null;

        // 着座フラグと着座状態を有効
        unique.SetSitDown(this.routineParam.index, true, character);  
             
        // 着座待機モーション
        PlayLoop(CharaAnime.Wait);
        yield return null;

        // 車両の移動終了フラグが有効になるまで移動
        while (unique.IsState(ParadeBase.State.FINISH) == false) {
            // 移動の指示があった場合は、そのままシーン終了まで起動しっぱになるので、
            // 終了指示を出しておく。
            if(RequestingAbort()) {
                unique.ReqFinish();
                break;
            }

            // キャラも機体と同じ位置に
            character.transform.localPosition = unique.UpdatePosition(character.gameObject, this.routineParam.index);;

            // 乗ってる機体
            var chara = unique.GetRideCar(this.routineParam.index);
            // Facing and animation change only when the seat has a car; otherwise the previous
            // values stay.
            ParadeCarBase car = null;
            if(chara != null) {
                car = chara.car;
            }

            // 機体の方向を向く
            // ※特定パターンの場合は向いている方向に対して正しい方向を向かなかったけど
            // ※改めてUpdateしたら、着座前提なので機体の方を向いている。
            if(car != null) {
                character.Direction = car.GetNowDirection();
                PlayLoop(car.GetCharaAnime());
            }

            yield return null;
        }
        yield return null;
    }
}
