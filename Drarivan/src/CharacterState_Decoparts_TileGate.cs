/*
 * Walks a character through the tile gate decoration. It goes to the wait point in front of the
 * gate, waits for any running door animation to end, opens the door, walks 70% of the way to the
 * exit, closes the door and walks on to the exit. All three points are offsets added to the gate's
 * local position. OnDecopartsMoving resets the gate's transform and door, and OnFinished finishes
 * the gate after the base handling.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// デコパーツ「タイルで出来た大きな門」
/// </summary>
public class CharacterState_Decoparts_TileGate : CharacterState_DecopartsBase
{
    // タイルで出来た大きな門
    TileGate m_Decoparts;

    // 門追加時のパラメーター
    TileGate.RoutineParam m_Param;

	public CharacterState_Decoparts_TileGate(
		Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume)
		: base(chara, anime, CharacterState.Decoparts_TileGate)
	{
	}

	public override void OnFinished()
	{
        base.OnFinished();

        if(m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
	}

    protected override IEnumerator OnDecopartsMoving()
    {
		if (m_Decoparts != null) {
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        this.m_Decoparts = (TileGate)this.decoparts;
        this.m_Param = (TileGate.RoutineParam)param_;

        // デコパーツの座標計算
        Vector3 basePosition = this.decoparts.transform.localPosition;
        // fromPosition only decides the facing below: right when it lies left of the wait point,
        // otherwise left, which includes equal x.
        Vector3 fromPosition = basePosition + this.m_Param.entryPoint;
        Vector3 waitPosition = basePosition + this.m_Param.waitPoint;
        Vector3 toPosition = basePosition + this.m_Param.exitPoint;

        // 門の方に顔を向ける
        character.Direction =
            (fromPosition.x < waitPosition.x)
                ? Character.DIRECTION.Right
                : Character.DIRECTION.Left;

        // 門の前まで移動
		GotoWalkLinerNoNormalize(waitPosition);
		yield return null;

        // 待機モーション
        animeManager.Play(CharaAnime.Wait);

        // 門の閉じている扉の動作が終わるまで待つ
        while(m_Decoparts.IsPlayingAnimation() == true)
		{
			yield return null;
		}

        // 非同期で開く動作
        RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
        yield return null;

        // 門をくぐって奥に進む
		GotoWalkLinerNoNormalize(Vector3.Lerp(waitPosition, toPosition, 0.7f));
		yield return null;

        // 非同期で閉じる動作
        RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
        yield return null;

        GotoWalkLinerNoNormalize(toPosition);
        yield return null;
    }
}
