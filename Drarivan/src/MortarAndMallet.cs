/*
 * Tracks which entry slots of a mortar-and-mallet decoration are occupied, using the bitmask used,
 * where bit i is set while entry point i is claimed. IsUsable claims the first free slot whose
 * entry point is within ENTRY_DISTANCE_LIMIT_SQR of the character. It then builds a RoutineParam
 * holding that slot's world-space entry and action points, the slot index and the action type.
 * Characters are registered per slot through Assign, partners are found by the opposite index, and
 * Finish frees both the bit and the slot. Awake must run first because it sizes charas from
 * entryPoints.Length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decoparts managed: MortarAndMallet
/// </summary>
public class MortarAndMallet : DecopartsManager
{
    /// <summary>
    /// entryPoints, actionPoints and types are parallel arrays read at the same slot index by
    /// IsUsable, so actionPoints and types need at least as many entries as entryPoints.
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] actionPoints;

    [SerializeField]
    private ActionType[] types;

    /// <summary>
    /// One entry per slot; null means no character is registered there.
    /// </summary>
    private CharacterState_Decoparts_MortarAndMallet[] charas;

    /// <summary>
    /// ハンマー
    /// </summary>
    [SerializeField]
    private GameObject mallet;

    /// <summary>
    /// Slot bitmask: for example, 0b10 means only slot 1 is taken and slot 0 is free.
    /// </summary>
    private int used;

    /// <summary>
    /// 複数人同時操作を許すか
    /// </summary>
    [SerializeField]
    bool simultaneousUse = true;

    /// <summary>
    /// アクションしてから、アクション可能になるまでのクールタイム
    /// </summary>
	[SerializeField]
    public float waitActionInterval = 0.5f;

    /// <summary>
    /// キャラクタが連打できる時間
    /// </summary>
	[SerializeField]
    public float maxWaitTime = 10;

    /// <summary>
    /// キャラクタが指定された回数以上打つ必要がある
    /// </summary>
    [SerializeField]
    public int minActionCount = 20;

    /// <summary>
    /// キャラクタがきめられた回数以上叩くと作業を終了
    /// </summary>
    [SerializeField]
    public int maxActionCount = 30;

    /// <summary>
    /// できあがったお餅が消えるまでの時間
    /// </summary>
    [SerializeField]
    float clearDeliverablesSec = 0.2f;


    /// <summary>
    /// できたもの群
    /// </summary>
    [SerializeField]
    private List<exSprite> deliverables;

    /// <summary>
    /// 利用する動作
    /// </summary>
    public enum ActionType
    {
        Mortar = 0, // 臼
        Mallet //きね
    }

    /// <summary>
    /// ハンマーの表示非表示
    /// </summary>
    /// <param name="active"></param>
    public void SetMalletActive(bool active)
    {
        mallet.SetActive(active);
    }

    public class RoutineParam
    {

        // 入るポイントはC#側で回転させる
        public int characterIndex; // 0~1
        public Vector3 entryPoint; // 絶対座標
        public Vector3 actionPoint; // 絶対座標
        public ActionType type; // 餅つきまたは合いの手
    }

    public override Vector3 [] GetEntryPoints( )
    {
        return RevisionTurn( entryPoints ); // 回転は掛けてある点を返す
    }

    /// <summary>
    /// 一人でもそこを利用しているか？
    /// </summary>
    public override bool IsBusy()
    {
        return used != 0;
    }
    
    /// <summary>
    /// 全員そこを利用しているか？
    /// </summary>
    public override bool IsAllBusy()
    {
        // With two entry points the full mask is (1 << 2) - 1 = 3, so this is true only when both
        // bits are set.
        return used == ((1 << entryPoints.Length) - 1);
    }

    /// <summary>
    /// 餅つき演出中か？
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    /// <summary>
    /// entryPonintIndex目の入り口を利用中？
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Shift binds tighter than &, so this reads (1 << entryPointIndex) & used; with index 1
        // and used 2 the result is 2, so the slot is busy.
        return !((1 << entryPointIndex & used) == 0);
    }


    /// <summary>
    /// キャラクタを使用終了する
    /// </summary>
    public void Finish(RoutineParam param)
    {
        int index = param.characterIndex;

        // 使用状況を初期化
        used &= ~(1 << (index & 31));

        // 終了時にcharaを消す
        charas[index] = null;
    }

    protected override void Awake()
    {

        base.Awake();
        charas = new CharacterState_Decoparts_MortarAndMallet[entryPoints.Length];
        used = 0;
    }

    /// <summary>
    /// キャラを割り当てる
    /// </summary>
    public void Assign(CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param)
    {
        // Overwrites any character already stored for this slot.
        charas[param.characterIndex] = chara;
    }

    /// <summary>
    /// キャラの開放
    /// </summary>
    public void Release(CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param)
    {
        int index = param.characterIndex;
        // Clears the slot only if it still holds this same character, so a stale release cannot
        // drop a newer occupant; the used bit stays set until Finish.
        if (charas[index] == chara)
        {
            charas[index] = null;
        }
    }

    /// <summary>
    /// 相方キャラクタを取得する
    /// </summary>
    public CharacterState_Decoparts_MortarAndMallet GetPartner(RoutineParam param)
    {
        int index = param.characterIndex;
        // 1 - index maps slot 0 to 1 and slot 1 to 0, so this relies on exactly two slots; it
        // returns null when the partner has not been assigned or has already finished.
        return charas[1 - index];
    }


    protected override Param IsUsable(Character chara)
    {
		// Applies RevisionTurn to the character's offset from this object, the same call
		// GetEntryPoints applies to entryPoints, before comparing it with the stored entry points.
		Vector3 pos = RevisionTurn(
            chara.transform.localPosition - transform.localPosition
        );

        for (int i = 0; i < entryPoints.Length; i++)
        {
            int pattern = 1 << i;
            if ((pattern & used) != 0)
            {
                continue;
            }
            // Compares squared distances, which avoids a square root.
            if ((entryPoints[i] - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // 使用状況を更新
            used |= pattern;

            // パラメータの登録
            RoutineParam param = new MortarAndMallet.RoutineParam();
            // The stored points are local; only the returned copies are converted to world space.
            param.entryPoint = TransformPoint(entryPoints[i]); // ローカル座標を絶対座標に型変更してパラメータ登録
            param.actionPoint = TransformPoint(actionPoints[i]); // ローカル座標を絶対座標に型変更してパラメータ登録
            param.characterIndex = i;
            param.type = types[i];

            // Returns on the first match, so when several free slots are in range the lowest index
            // wins; the bit was set above, so a repeat call skips this slot.
            return CreateParam(CharacterState.Decoparts_MortarAndMallet, param); // 作成したら終わり
        }
        // Reached when every slot is taken or none is close enough.
        return null;
    }

    #region AnimeAndEffect
    /// <summary>
    /// できあがったお餅をフェードアウトさせる
    /// </summary>
	public void PlayAnimeMochiReset()
    {
        if(deliverables == null) { return; }

        // Starts one coroutine per sprite, and all of them fade at the same time.
        deliverables.ForEach(s => {
            StartCoroutine( _PlayAnimeMochiReset(s) );
        });

    }
    IEnumerator _PlayAnimeMochiReset(exSprite sprite)
    {
        GetComponent<Animation>().Stop();
        // Captures the starting colour once, so each frame interpolates from the same origin.
        Color nowColor = sprite.color;
        Color toColor = new Color(1f, 1f, 1f, 0f);
        float nowSec = 0;
        float endSec = clearDeliverablesSec;
        while (nowSec < endSec)
        {
            nowSec += Time.deltaTime;
            // Example: with endSec 0.2 and frames of 0.05 s, t goes 0.25, 0.5, 0.75, 1; Lerp
            // clamps t, so a final overshoot still lands on transparent.
            sprite.color = Color.Lerp(nowColor, toColor, nowSec / endSec);
            yield return null;
        }
        // Forces full transparency; if clearDeliverablesSec is 0, the loop is skipped and the
        // sprite clears at once.
        sprite.color = toColor;
    }

    /// <summary>
    /// 黄色餅アニメ
    /// </summary>
    public void PlayAnimeMochi0()
    {
        string clipName = "MortAndMallet2_Mochi_Set0";
        // When the clip is absent nothing happens; when it is present, Stop followed by Play
        // restarts it from the beginning.
        if (GetComponent<Animation>().GetClip(clipName) != null)
        {
            GetComponent<Animation>().Stop();
            GetComponent<Animation>().Play(clipName);
        }
    }

    /// <summary>
    /// 黄色黒餅アニメ
    /// </summary>
    public void PlayAnimeMochi1()
    {
        string clipName = "MortAndMallet2_Mochi_Set1";
        if (GetComponent<Animation>().GetClip(clipName) != null)
        {
            GetComponent<Animation>().Stop();
            GetComponent<Animation>().Play(clipName);
        }
    }

    /// <summary>
    /// 赤町餅アニメ
    /// </summary>
    public void PlayAnimeMochi2()
    {
        string clipName = "MortAndMallet2_Mochi_Set2";
        if (GetComponent<Animation>().GetClip(clipName) != null)
        {
            GetComponent<Animation>().Stop();
            GetComponent<Animation>().Play(clipName);
        }
    }
    #endregion
}
