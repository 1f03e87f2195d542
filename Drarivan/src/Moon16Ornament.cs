/*
 * Lets several characters use one placed ornament at once, one per entry point, and fades the
 * dango sprite in or out. IsUsable claims the first free entry point within reach of the character
 * by setting its bit in m_Used, records the character and returns that point's parameters; Finish
 * clears the bit again and resets everything once no bit is left. Clear also runs on Awake and on
 * any position or turn change. After the ornament is fixed in place, Update moves m_WaitTime
 * toward 0 or m_WaitTimeMax depending on m_Flag and sets the sprite's alpha from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Moon16Ornament : DecopartsManager
{
    //============================================================
    // 定義.
    //============================================================
    public enum ActionType
    {
        BRIDGE1, // 橋１
        NUM
    }

    //============================================================
    // パラメーター
    //============================================================
    public class RoutineParam
    {
        public ActionType actionType;
        public Vector3 entryPoint;   //!< 参加ポイント
        public Vector3 sitPoint;   //!< 座りポイント
        public int index;               //!< 何人目の参加者
        public int useFlag;

    }

    //============================================================
    // インスペクタ設定.
    //============================================================
    public Vector3[] entryPoints; //!< 参加していいポジション
    public exSprite dangoSprite;  //!< 団子に対応する透明度イメージ
    public Vector3 sitPoint;      //!< キャラが座る位置

    //============================================================
    // メンバー
    //============================================================
    private int m_Used;
    private int m_PrevUsed;
    private bool m_Flag;
    /// <summary>
    /// Starts at the maximum, so the dango sprite begins fully opaque.
    /// </summary>
    private float m_WaitTime = 1.0f;
    private float m_WaitTimeMax = 1.0f;
    private List<Character> m_CharaList = new List<Character>();

    //============================================================
    // メンバー関数.
    //============================================================

    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 1.0f;
        m_WaitTimeMax = 1.0f;
        m_Flag = false;
        m_CharaList.Clear();

        // Restores full opacity whenever occupancy is reset.
        if (dangoSprite != null) {
            dangoSprite.color = Color.white;
        }
    }

    //============================================================
    // OverrideMethod.
    //============================================================
    // スポーンポイント取得
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// Passing true makes Update fade the dango sprite out; false fades it back in.
    /// </summary>
    public void SetFlag(bool act)
    {
        m_Flag = act;
    }

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// The useFlag argument should be the value handed out in RoutineParam.useFlag, so that only
    /// that entry point's bit is released.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        // Clears only this participant's bit; for example, m_Used 6 and useFlag 4 leave 2, so the
        // participant at index 1 stays.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        // すべてのキャラクタが終了したらリセットする
        if (m_Used == 0)
        {
            // Once the last participant leaves, all state is reset, including m_Flag and the fade
            // timer.
            this.Clear();
        }
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // The character's offset from the ornament, which is then measured against each
        // turn-adjusted entry point.
        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;

        for (int ii = 0; ii < entryPoints.Length; ii++)
        {
            int index = ii;

            Vector3 entryPoint = RevisionTurn(entryPoints[index]);

            // Each entry point index owns one bit, so index 2 is tested and claimed as 4.
            int useFlag = 1 << index;
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // Squared 2D distance with z ignored; 1.3 squared is about 1.14 units.
            float distance = new Vector2((entryPoint - localPosition).x, (entryPoint - localPosition).y).sqrMagnitude;
            if (distance > 1.3f)
            {
                continue;
            }
            // The point is claimed here, before the parameters are built, so later calls skip it
            // until Finish releases it.
            m_Used |= useFlag;

            Moon16Ornament.RoutineParam param = new Moon16Ornament.RoutineParam();
            param.index = index;
            param.useFlag = useFlag;
            param.entryPoint = TransformPoint(entryPoints[index]);
            // Every participant gets the same sit point.
            param.sitPoint = TransformPoint(sitPoint);

            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_Moon16Ornament, param);
        }

        // Reached when every entry point is taken or none lies within reach.
        return null;
    }

    protected override void Update()
    {
        // The fade runs only after objManager reports the ornament as fixed.
        base.Update();

        // 配置済みか
        if (objManager.IsFixed())
        {
            // 団子フラグ＆ゲージをMAXまで上げる
            if (this.dangoSprite != null)
            {
                // While m_Flag is false the sprite fades in, and while it is true it fades out, at
                // full range per m_WaitTimeMax seconds.
                if( false == m_Flag )
                {
                    m_WaitTime += Time.deltaTime; // 加算
                }else{
                    m_WaitTime -= Time.deltaTime; // 減算
                }

                // リミッター
                if (m_WaitTime < 0) {
                    m_WaitTime = 0;
                }
                if (m_WaitTime > this.m_WaitTimeMax)
                {
                    m_WaitTime = this.m_WaitTimeMax;
                }

                // 加算値をもとに、透過度を新たに更新
                dangoSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, m_WaitTime / this.m_WaitTimeMax);
            }
        }
    }
}
