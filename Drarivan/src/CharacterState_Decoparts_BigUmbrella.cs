/*
 * Moves the character through a stay at an umbrella decoration: it walks to a sit point, then
 * either crouches or sleeps for a random span between minActionTime and maxActionTime, and walks
 * to the entry point. The routine parameter is kept in a field so OnFinished can release the
 * decoration with its useMask.
 */
using System.Collections;

using UnityEngine;


public class CharacterState_Decoparts_BigUmbrella : CharacterState_DecopartsBase
{
    // - メンバ変数 - /////////////////////////////////
    private BigUmbrella.RoutineParam param;

    // - メンバ関数 - /////////////////////////////////

    // コンストラクタ
    public CharacterState_Decoparts_BigUmbrella( 
        Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_BigUmbrella)
    {}

    //! 終了時
    public override void OnFinished()
    {
        // The base class finishes first, and the umbrella is released only if DecopartsRoutine got
        // far enough to set param.
        base.OnFinished();

        // 終了する
        if (null != decoparts && null != param)
        {
            ( (BigUmbrella)decoparts).Finish( param.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine( object _param, bool resumed)
    {
        // The parameter must be a BigUmbrella.RoutineParam, or the cast throws
        // InvalidCastException before anything moves.
        this.param = (BigUmbrella.RoutineParam)_param;

        Vector3 basePosition = decoparts.transform.localPosition;
        // Both points are offsets from the decoration's local position; for example, an umbrella
        // at (3,0,0) with sitPoint (0,1,0) gives (3,1,0).
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 sitEndPoint = basePosition + param.sitPoint;

        // 正面を向く
        character.SetFront();

        //  方向を設定
        SetDirection( false);

        // 座る位置に移動
        GotoWalkLinerNoNormalize( sitEndPoint);
        yield return null;

        // 一定確率で寝る
        int random = this.param.sleepPro;
        // sleepPro is a percentage: with sleepPro 30, draws 0 to 30 lead to sleep (31 of 100) and
        // the rest to crouching.
        if( UnityEngine.Random.Range( 0, 100) > random)
        {
            // 座って待つ
            animeManager.PlayLoop( CharaAnime.Crouch, false);
            // 一定時間座る
            WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( param.minActionTime, param.maxActionTime));
            yield return null;
        }
        else
        {
            // 目の方向を設定
            SetLookDirectionLR( decoparts.transform.localPosition, true);

            // 寝始める
            PlayAnimeAsync( CharaAnime.SleepBegin, false);
            yield return null;

            // 寝て待つ
            animeManager.PlayLoop( CharaAnime.Sleeping, false);
            // 一定時間寝る
            WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( param.minActionTime, param.maxActionTime));
            yield return null;
        }

        // 定位置に移動
        base.GotoWalkLiner( entryPoint);
        // The exit goes to entryPoint, so the character leaves by the point the routine computed
        // for entry.
        yield return null;
    }
}
