/*
 * Moves a character across the tire decoration in one of two ways, chosen by the routine
 * parameters. With no running path, it jumps to the end point, half the time stopping at a jump
 * point first for a short random reaction. With a path, it runs to each point in turn and then to
 * the end point. OnFinished finishes the tire and restores the shadow.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// デコパーツ「タイヤ」
/// </summary>
public class CharacterState_Decoparts_Tire : CharacterState_DecopartsBase
{	
	public CharacterState_Decoparts_Tire(
		Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume)
		: base(chara, anime, CharacterState.Decoparts_Tire)
	{
	}

	public override void OnFinished()
	{
        base.OnFinished();

        if(this.decoparts != null) {
            ((Tire)this.decoparts).Finish();
        }

		RestoreShadow();
	}

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        Tire.RoutineParam routineParam = (Tire.RoutineParam)param_;

        if(routineParam.runningPath == null) {
            SetLookDirection(routineParam.endPoint);

            // ５０％の確率でジャンプする
            if(Random.Range(0, 2) == 0) {
                PlayJumpMotionAsync(routineParam.jumpPoint);
                yield return null;

                // Ranges of 0 to 99: below 50 plays Wait (50%), 50 to 69 plays Glad (20%), and 70
                // and up plays FarmCare (30%).
                int random = UnityEngine.Random.Range(0, 100);
                if(random < 50){
                    PlayAnimeAsync(CharaAnime.Wait);
                    yield return null;
                } else
                if (random < 70) {
                    PlayAnimeAsync(CharaAnime.Glad, 2);
                    yield return null;
                } else {
                    PlayAnimeAsync(CharaAnime.FarmCare);
                    yield return null;
                }

                PlayJumpMotionAsync(routineParam.endPoint);
                yield return null;
            } else {
                PlayJumpMotionAsync(routineParam.endPoint);
                yield return null;
            }
        } else {
            Vector3[] path = routineParam.runningPath;

            SetLookDirection(routineParam.endPoint);

            // 走行ルートの各ポイントを順に移動
            for(int runningPointIndex = 0; runningPointIndex < path.Length; ++runningPointIndex) {
                // 移動距離
                float length = (GetPosition() - path[runningPointIndex]).magnitude;
                // The duration is distance divided by RunningSpeed, so each leg runs at the same
                // speed. For example, 6 units at RunningSpeed 3 takes 2 seconds.
                PlayAnimeAndMoveAsync(CharaAnime.Run, path[runningPointIndex], length / character.RunningSpeed);
                yield return null;
            }

            // 移動先
            GotoRunningLinerNoNormalize(routineParam.endPoint);
            yield return null;
        }

        // Set after either route, once the move is complete.
        character.ForceTryUseDcopartsFrame = 3;
    }
}
