/*
 * Runs a house decoration in which each entry point stands for one activity (chair, rag, bed,
 * cushion), and lamp, futon and cat animations play on parts found in its sub objects. IsUsable
 * reserves the first free entry near the character as a bit in m_UsedMask. It maps that entry's
 * index straight to an ActionEnum value for the Decoparts_CDPHouse state, and Finish clears the
 * bits again. The same mask drives IsPlayingAnimation and IsAnimationEnable. OnReadySubObjects
 * resets the mask, looks up the animated parts and starts the cat; StartCat runs again whenever
 * the object turns.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// CDP家.
/// </summary>
public class CDPHouse : CDPDecopartsManager
{
    /// <summary>
    /// 行動種類.
    /// </summary>
    public enum ActionEnum
    {
        /// <summary>
        /// Values follow declaration order 0..3, and IsUsable casts the entry index straight to
        /// this enum, so m_EntryPointList order must match: entry 0 goes to the chair, entry 2 to
        /// the bed.
        /// </summary>
        SIT_CHAIR,      /// <summary>椅子に座る.</summary>
        SIT_RAG,        /// <summary>敷物に座る.</summary>
        IN_BED,         /// <summary>ベッドに入る.</summary>
        SIT_CUSHION,    /// <summary>クッションに座る.</summary>
    }

    /// <summary>行動パラメータ.</summary>
    [System.Serializable]
    public struct ActionParam
    {
        /// <summary>最小行動時間.</summary>
        public float minActionTime;
        /// <summary>最大行動時間.</summary>
        public float maxActionTime;
        /// <summary>ルートリスト.</summary>
        public Vector3[] inRoutePointList;
        /// <summary>アクションポイントリスト.</summary>
        public Vector3[] actionPointList;
    }

    /// <summary>パーツ.</summary>
    [System.Serializable]
    public struct Parts
    {
        /// <summary>ランプ.</summary>
        public Animation lamp;
        /// <summary>布団.</summary>
        public Animation futon;
        /// <summary>猫.</summary>
        public Animation cat;
        /// <summary>猫のスプライトアニメーション.</summary>
        public exSpriteAnimation catSprite;
    }

    /// <summary>入口.</summary>
    [SerializeField]
    public List<Vector3> m_EntryPointList;
    /// <summary>椅子に座るパラメータ.</summary>
    [SerializeField]
    public ActionParam m_SitChair;
    /// <summary>敷物に座るパラメータ.</summary>
    [SerializeField]
    public ActionParam m_SitRag;
    /// <summary>ベッドに入るパラメータ.</summary>
    [SerializeField]
    public ActionParam m_InBed;
    /// <summary>クッションに座るパラメータ.</summary>
    [SerializeField]
    public ActionParam m_SitCushion;
    
    /// <summary>パーツ.</summary>
    [SerializeField]
    public Parts m_Parts;
    
    /// <summary>使用中マスク.</summary>
    private int m_UsedMask;

    /// <summary>
    /// 入口のリストをプロパティ化.
    /// </summary>
    /// <value>入口リスト.</value>
    public List<Vector3> EntryPointList
    {
        get
        {
            // Each read builds a new list from m_EntryPointList through TransformPointList.
            return TransformPointList(m_EntryPointList);
        }
    }

    /// <summary>
    /// 猫アニメーション開始.
    /// </summary>
    public void StartCat()
    {
        // The clip is stopped first so it restarts, and the turned variant is chosen from
        // objManager.HasTurned at call time.
        m_Parts.cat.Stop();
        if (objManager.HasTurned) {
            m_Parts.cat.Play("CDP_HOUSE_cat___turn");
        } else {
            m_Parts.cat.Play("CDP_HOUSE_cat");
        }

        m_Parts.catSprite.Stop();
        // The sprite clip name comes from the sub object's name: a sub object named X plays
        // X_Hand.
        m_Parts.catSprite.Play(m_CDPObject.GetSubObject(2).transform.name + "_Hand");
    }

    /// <summary>
    /// 布団表示
    /// </summary>
    public void ShowFuton()
    {
        // Animation.Play does not rewind a clip that is already playing, so Stop comes first in
        // these lamp and futon methods to make each show, hide or reset start from the beginning.
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Show");
    }

    /// <summary>
    /// 布団非表示
    /// </summary>
    public void HideFuton()
    {
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Hide");
    }

    /// <summary>
    /// 布団リセット
    /// </summary>
    public void ResetFuton()
    {
        m_Parts.futon.Stop();
        m_Parts.futon.Play("CDPHOUSE_Futon_Reset");
    }

    /// <summary>
    /// ランプ
    /// </summary>
    public void ShowLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Show");
    }

    /// <summary>
    /// ランプ
    /// </summary>
    public void HideLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Hide");
    }

    /// <summary>
    /// ランプ
    /// </summary>
    public void ResetLamp()
    {
        m_Parts.lamp.Stop();
        m_Parts.lamp.Play("CDPHOUSE_Lamp_Reset");
    }

    /// <summary>
    /// 入口取得.
    /// </summary>
    /// <returns>入口.</returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( m_EntryPointList.ToArray() );
    }

    /// <summary>
    /// ビジー状態検査.
    /// </summary>
    /// <returns>真:ビジー,偽:未使用可</returns>
    public override bool IsBusy()
    {
        return ( m_UsedMask != 0 );
    }

    /// <summary>
    /// 使用中検査.
    /// </summary>
    /// <returns>真:使用中,偽:未使用.</returns>
    public override bool IsAllBusy()
    {
        // Builds one bit per entry: 4 entries give (1 << 4) - 1 = 15, so all four bits must be
        // set.
        int bit = ( 1 << m_EntryPointList.Count ) - 1;
        return ( m_UsedMask & bit ) == bit;
    }

    /// <summary>
    /// エントリに対応するビジー状態取得.
    /// </summary>
    /// <param name="entryPointIndex">エントリインデックス.</param>
    /// <returns>ビジー状態:true.</returns>
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
       return ( ( m_UsedMask & ( 1 << entryPointIndex ) ) != 0 );
    }

    /// <summary>
    /// アニメーション再生要求.
    /// </summary>
    /// <returns>アニメーション再生:true.</returns>
    public override bool IsPlayingAnimation()
    {
        // プレイ
        return IsAllBusy();
    }
    
    /// <summary>
    /// アニメーション可能検査.
    /// </summary>
    /// <returns>アニメーション可能:true.</returns>
    public override bool IsAnimationEnable()
    {
        // Animation is allowed only while no entry is taken, whereas IsPlayingAnimation is true
        // only when every entry is. With some entries taken but not all, both return false.
        return !IsBusy();
    }

    /// <summary>
    /// サブオブジェクト生成完了時の処理.
    /// </summary>
    public override void OnReadySubObjects()
    {
        // Runs before the part lookups, so a rebuilt object starts with every entry free.
        m_UsedMask = 0;
        InitState();
        // 猫
        m_Parts = new Parts();
        // m_Parts was just replaced, so inspector values are overwritten by these lookups. Each
        // path must exist under its sub object, or the .gameObject access on a null FindChild
        // result throws.
        m_Parts.lamp = m_CDPObject.GetSubObject(1).transform.FindChild("Lamp/ON").gameObject.GetComponent<Animation>();
        m_Parts.futon = m_CDPObject.GetSubObject(1).transform.FindChild("Bed/BedFuton").gameObject.GetComponent<Animation>();
        m_Parts.cat = m_CDPObject.GetSubObject(2).transform.FindChild("CatParent").gameObject.GetComponent<Animation>();
        m_Parts.catSprite = m_CDPObject.GetSubObject(2).transform.FindChild("CatParent/Cat/Hand").gameObject.GetComponent<exSpriteAnimation>();
        StartCat();
    }

    /// <summary>
    /// やる気消費終了.
    /// </summary>
    /// <param name="useMask">使用フラグ.</param>
    public void Finish(int useMask )
    {
        // Clears whatever bits are passed; RoutineParam.useMask holds the single bit IsUsable set.
        m_UsedMask &= ~useMask;
    }
    
    /// <summary>
    /// 利用可能かどうか.
    /// </summary>
    /// <param name="chara">利用キャラクター情報.</param>
    /// <returns>利用可能:YES.</returns>
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        // Returns early, before the scan, when every entry bit is set.
        if( IsAllBusy() )
        {
            return null;
        }

        // デカパーツから見た現在位置算出
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        // やる気を使わせる入り口探し
        for(int listIndex = 0; listIndex < m_EntryPointList.Count; ++listIndex )
        {
            int bit = 1 << listIndex;

            // 使われている
            if( ( bit & m_UsedMask ) != 0 )
            {
                continue;
            }

            // ターン変換.
            Vector3 entryPoint = RevisionTurn( m_EntryPointList[listIndex] );

            // 距離が遠い
            if( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
                // Full 3D squared distance against the base-class limit. A far entry is skipped,
                // and later entries are still tried.
                continue;
            }
            
            var param = new RoutineParam();

            // パラメータ登録.
            param.index = listIndex;
            param.useMask = bit;
            // The entry index becomes the activity, e.g. index 1 becomes SIT_RAG; an index of 4 or
            // more yields an enum value with no name.
            param.actionType = (ActionEnum)listIndex;
            
            // 使用状態に設定
            m_UsedMask |= param.useMask;

            // ルートパラメータ生成
            return CreateParam( CharacterState.Decoparts_CDPHouse, param );
        }
        
        // 使えそうな入り口がなかったので終わり。
        return null;
    }

    /// <summary>
    /// ターンしたタイミングで呼ばれる処理.
    /// </summary>
    public override void OnObjectTurn()
    {
        // Restarts the cat so the clip matching the new HasTurned value plays.
        StartCat();
    }
    
    /// <summary>
    /// 初期化.
    /// </summary>
    private void InitState()
    {
    }

    /// <summary>
    /// ルートパラメータ.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>行動種類.</summary>
        public ActionEnum actionType;
        /// <summary>インデックス.</summary>
        public int index;
        /// <summary>利用中マスク.</summary>
        public int useMask;
    }
}
