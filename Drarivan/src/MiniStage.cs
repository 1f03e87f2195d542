/*
 * Gives out the entry points of a small stage in order, keeping taken points as bits in used and
 * the joined character states in charas at the same index. IsUsable claims the lowest free point
 * and returns a routine with the transformed entry and action points and the configured action
 * type. The character state then registers through Assign and looks up the other performer with
 * GetPartner. Release and Finish free its slot and bit. The SE helpers play sounds from the
 * per-type lists.
 */
using System;
using UnityEngine;

/// <summary>
/// ミニステージ
/// </summary>
public class MiniStage : DecopartsManager
{
    //============================================================
    // type
    //============================================================
    public enum ActionType
    {
        Funny,   //!< おもしろ
        Straight //!< 直球
    }

    //============================================================
    // param
    //============================================================
    public class RoutineParam
    {
        public int characterIndex;
        public Vector3 entryPoint;  //!< 参加ポイント
        public Vector3 actionPoint; //!< 着席ポイント
        public MiniStage.ActionType type;
    }

    //============================================================
    // inspector var.
    //============================================================
    [SerializeField] public Vector3[] entryPoints;  //!< 参加ポイント
    [SerializeField] public Vector3[] actionPoints; //!< 着席ポイント
    [SerializeField] private ActionType[] types;    //!< 各アクションタイプ

    [SerializeField] private SoundManager.SE[] funnySEList; //!< おもしろしりとり専用SEリスト
    [SerializeField] private SoundManager.SE[] straightSEList; //!< 直球専用SEリスト

    [SerializeField] private bool simultaneousUse = true; //!< 同時に2つ利用できるかどうか

    [SerializeField]
    public float waitActionInterval = 0.5f; //!< mini_stage_action発百年でmini_stage_actionに詰まないように遅延させる時間.

    [SerializeField]
    public float maxWaitTime = 10.0f; //!< 一緒にアクションする男女が無事にたどり着くのを待つ時間.

    [SerializeField]
    public int minActionCount = 20; //!< 最小アクション回数

    [SerializeField]
    public int maxActionCount = 30; //!< 最大アクション回数

    //============================================================
    // member var.
    //============================================================
    private CharacterState_Decoparts_MiniStage[] charas;  // 使用しているキャラの状態です.
    /// <summary>
    /// Bit i set means entry point i is taken; it shares indices with charas.
    /// </summary>
    private int used;

    //============================================================
    // Override Method.
    //============================================================
    // スポーンポイント取得
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// レイアウト使用者ありかどうか(ボードゲーム用)
    /// どちらかのエントリーポイントに居ることが判明しているかどうか
    /// 相手の場所から入ることも可能
    /// </summary>
    public override bool IsBusy()
    {
        return used != 0;
    }

    /// <summary>
    /// すべてのレイアウト使用者ありかどうか(ヤドつくり用)
    /// 2つとも埋まっているかどうか
    /// </summary>
    public override bool IsAllBusy()
    {
        // (1 << n) - 1 sets the lowest n bits. With two entry points that value is 3, so both bits
        // must be set.
        return used == (1 << entryPoints.Length) - 1;
    }

    /// <summary>
    /// おどり再生中かどうか
    /// おどり再生中=使用中 だが
    /// おどり終了 = 終了 でないので、おどり再生中に使用中判定となる
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    /// <summary>
    /// 指定エントリーポイントに誰かいるか(ヤドつくり用)
    /// </summary>
    /// <param name="entryPointIndex">指定エントリーポイント</param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // << binds tighter than &, so this tests bit entryPointIndex of used.
        return (1 << entryPointIndex & used) != 0;
    }

    //============================================================
    // class method.
    //============================================================
    /// <summary>
    /// 終了する.
    /// </summary>
    /// <param name="param">パラメータ</param>
    public void Finish(RoutineParam param)
    {
        int index = param.characterIndex;

        // Clears only this performer's bit and slot; the partner's bit and slot stay as they are.
        used &= ~(1 << index);
        charas[index] = null;
    }

    //============================================================
    // Override method.
    //============================================================
    protected override void Awake()
    {
        base.Awake();
        // One slot per entry point, sized when Awake runs.
        this.charas = new CharacterState_Decoparts_MiniStage[entryPoints.Length];
        this.used = 0;
    }

    public void Assign(CharacterState_Decoparts_MiniStage chara, RoutineParam param)
    {
        this.charas[param.characterIndex] = chara;
    }

    /// <summary>
    /// 各種パターンで最後に呼ばれる処理.
    /// </summary>
    public void Release(CharacterState_Decoparts_MiniStage chara, RoutineParam param)
    {
        int index = param.characterIndex;
        // The slot is cleared only if it still holds this state, so a different state already
        // assigned to the same index is kept.
        if (this.charas[index] == chara)
        {
            this.charas[index] = null;
        }
    }

    public CharacterState_Decoparts_MiniStage GetPartner(RoutineParam param)
    {
        int index = param.characterIndex;
        // 1 - index pairs slot 0 with slot 1 and slot 1 with slot 0. The result is null while the
        // other slot is empty.
        return this.charas[1 - index];
    }

    /// <summary>
    /// おもしろしりとりの時専用SE
    /// </summary>
    /// <param name="index"></param>
    public void PlayFunnySE(int index)
    {
        // An index past the end of the list plays nothing.
        if (this.funnySEList.Length <= index)
        {
            return;
        }

        SoundManager.GetInstance().Play(this.funnySEList[index]);
    }

    /// <summary>
    /// 直球勝負の時専用SE
    /// </summary>
    /// <param name="index"></param>
    private void _PlayStraightSE(int index)
    {
        if (this.straightSEList.Length < index)
        {
            return;
        }

        SoundManager.GetInstance().Play(this.straightSEList[index]);
    }

    /// <summary>
    /// 直球勝負の時のSEをランダムに再生する
    /// </summary>
    public void PlayRandomStraightSE()
    {
        // 直球SE未登録
        if (this.straightSEList == null || this.straightSEList.Length <= 0)
        {
            return;
        }

        // インデックスを決める
        var index = UnityEngine.Random.Range(0, this.straightSEList.Length);

        // SE再生
        this._PlayStraightSE(index);
    }

    /// <summary>
    /// 使用可能かどうか.
    /// 空いているエントリーポイントを先頭から割り当てる。
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // エントリーポイントを探す
        for (int ii = 0; ii < entryPoints.Length; ii++)
        {
            int index = ii;

            // Example: with used = 1 (point 0 taken), ii = 0 is skipped and ii = 1 gives flag 2,
            // which makes used 3.
            int useFlag = 1 << index;
            if ((useFlag & used) != 0)
            {
                continue;
            }
            // The bit is claimed before the routine is built; it stays set until Finish clears it.
            used |= useFlag;

            MiniStage.RoutineParam param = new MiniStage.RoutineParam();
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.actionPoint = TransformPoint(actionPoints[index]);
            param.characterIndex = index;
            // actionPoints and types are indexed like entryPoints, so each needs at least as many
            // entries.
            param.type = this.types[index];

            return CreateParam(CharacterState.Decoparts_MiniStage, param);
        }

        // Null when every entry point is already taken.
        return null;
    }
}
