/*
 * Lets characters claim entry points on a bamboo gimmick and swings two bamboo sprites in timed
 * coroutines. IsUsable scans the entry points in order, claims the first free one by setting its
 * bit in m_UseMask, and returns a RoutineParam wrapped by CreateParam. Finish clears those bits
 * and stands both sprites upright again. StartOption picks the left or right sprite by index,
 * stops any swing already running on that side, and starts _StartOptionAnimation with a delay
 * chosen by the animation type. All the busy queries read the same m_UseMask bit set.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class StarFes17Bamboo : DecopartsManager {

    // 竹割りのタイプ
    public enum OptionAnimeType {
        LANDING,
        WAVE,
        JUMP,

    }

    [System.Serializable]
    public class OptionParam {
        public float landingWaitTime;    // 着地から動き出すまでの時間
        public float waveWaitTime;       // ニャーちが手を振ってから動き出すまでの時間
        public float jumpWaitTime;       // ニャーちが声を出してから動き出すまでの時間
        public float fromAngle;          // 動き始めの角度
        public float toAngle;            // 最大の角度
    }

    /// <summary>
    /// Entry point offsets. Their count sets how many bits of m_UseMask are in play, and each index
    /// i maps to bit 1&lt;&lt;i.
    /// </summary>
    [SerializeField]
    public List<Vector3> m_EntryPointList;
    [SerializeField]
    public List<Vector3> m_BeforePointList;
    [SerializeField]
    public List<Vector3> m_ActionPointList;
    // 足踏み用パラメータ
    [SerializeField]
    private float m_MinSitTime = 1.0f;
    [SerializeField]
    private float m_MaxSitTime = 1.0f;

    // 竹の向き
    [SerializeField]
    private float m_ToTime;
    /// <summary>
    /// Seconds for the swing back; m_ToTime is the swing out. A value of zero skips that phase,
    /// because its loop condition is false from the start.
    /// </summary>
    [SerializeField]
    private float m_ReTime;

    // 竹
    [SerializeField]
    private exSprite m_OptionRight;
    [SerializeField]
    private exSprite m_OptionLeft;
    [SerializeField]
    private OptionParam m_Right;
    [SerializeField]
    private OptionParam m_Left;

    /// <summary>
    /// Handles to the running swings, kept so that a new StartOption call on the same side can stop
    /// the old coroutine first.
    /// </summary>
    private Coroutine m_OptionRightCoroutine;
    private Coroutine m_OptionLeftCoroutine;

    // 使用状態管理ビットマスク
    private int m_UseMask;

    /// <summary>
    /// Each read passes the serialized offsets through TransformPointList.
    /// </summary>
    public List<Vector3> EntryPointList { get { return TransformPointList(m_EntryPointList); } }
    public List<Vector3> BeforePointList { get { return TransformPointList(m_BeforePointList); } }
    public List<Vector3> ActionPointList { get { return TransformPointList(m_ActionPointList); } }

    // 入場制御に入る際の位置
    public override Vector3[] GetEntryPoints() {
        // Entry points are returned after RevisionTurn, the same form IsUsable measures distances
        // against.
        return RevisionTurn(m_EntryPointList.ToArray());
    }

    public bool IsActive(int index) {
        // Bit i of m_UseMask is set while entry point i is claimed. For example, a mask of 0b10
        // means only entry 1 is in use, so IsActive(1) is true and IsActive(0) is false.
        return (m_UseMask & (1<<index)) != 0;
    }
    // 他のキャラクターが使用中か調べる
    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }
    // すべてのギミック入場口が埋まっているか調べる
    public override bool IsAllBusy()
    {
        // Builds a mask with one bit per entry point. With 2 entry points, (1<<2)-1 = 3 (0b11),
        // and the gimmick counts as full only when both bits are set.
        int mask = (1 << m_EntryPointList.Count) - 1;
        return (m_UseMask & mask) == mask;
    }
    // 指定の入場口でギミックを使用しているか調べる
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }
    // ギミックのアニメーション中か調べる
    public override bool IsPlayingAnimation()
    {
        // Reports animation only while every entry point is claimed.
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();

        // 使用状態を初期化する(使用していない)
        m_UseMask = 0;
    }

    /// <summary>
    /// Callers pass the useMask from their RoutineParam, so only that character's bit is released.
    /// Both bamboo sprites are reset to zero rotation whatever the mask holds.
    /// </summary>
    public void Finish(int useMask) {
        // ギミックの使用状態を解除する
        m_UseMask &= ~useMask;

        // 竹を立てる
        m_OptionLeft.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_OptionRight.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    // 他から呼び出される関数
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // 使用されていなければ入場口を見つける
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        // Here distance does not exclude an entry point. The first free one is claimed, and
        // distance only sets isEntryPointSame.
        for (int i = 0; i < m_EntryPointList.Count; i++) {
            var entryPoint = RevisionTurn(m_EntryPointList[i]);
            int checkMask = (1 << i);
            if ((m_UseMask & checkMask) != 0) {
                // 入場口が別のニャンズによって使用されていたら、入場しない
                continue;
            }

            // 入場口制御で使用するデータ
            var param = new RoutineParam { index = i, useMask = checkMask, isEntryPointSame = true};
            // 現在位置から入場口までの距離を算出
            Vector2 range = new Vector2(entryPoint.x - charaPosition.x, entryPoint.y - charaPosition.y);
            // The squared distance is compared against 2, so a 2D distance above about 1.41 units
            // marks the character as not yet at the entry point. For example, an offset of (1, 1)
            // gives exactly 2, and the flag stays true.
            if (range.sqrMagnitude > 2f) {
                param.isEntryPointSame = false;
            }
            // 入場面で他のニャンズが使用しない様に使用中にする
            m_UseMask |= param.useMask;

            // The bit is already set here, so a later caller skips this entry until Finish clears
            // it. null is returned below only when every entry point is taken or the list is
            // empty.
            return CreateParam(CharacterState.Decoparts_StarFes17Bamboo, param);
        }
        return null;
    }

	public class RoutineParam {
        public int index;
        public int useMask;
        public bool isEntryPointSame;   // 入場口が同じかのフラグ
	}

    // 足踏みの待機時間をランダムで取得
    public float GetSitTimeRandom() {
        // With the float overload both bounds can be returned. With the defaults of 1.0 and 1.0,
        // the result is always 1.0.
        return UnityEngine.Random.Range(m_MinSitTime, m_MaxSitTime);
    }

    // 竹割りを回転させる
    public void StartOption(int index, OptionAnimeType type) {
        // Index 0 drives the left sprite and 1 the right; any other index does nothing.
        if (index == 0) {
            StartOptionLeft(type);
        } else if (index == 1) {
            StartOptionRight(type);
        }
    }

    // 右側
    private void StartOptionRight(OptionAnimeType type) {

        // 実行中の為、実行を中止する
        if (m_OptionRightCoroutine != null) {
            // Stopping the previous swing first keeps two coroutines from writing the same
            // sprite's rotation. The new swing restarts its wait from zero.
            StopCoroutine(m_OptionRightCoroutine);
            m_OptionRightCoroutine = null;
        }

        // タイプによって着地モーションからの時間を決定する
        float waitTime = 0.0f;
        if (type == OptionAnimeType.LANDING) {
            waitTime = m_Right.landingWaitTime;
        } else if (type == OptionAnimeType.WAVE) {
            waitTime = m_Right.waveWaitTime;
        } else if (type == OptionAnimeType.JUMP) {
            waitTime = m_Right.jumpWaitTime;
        }

        // プレイヤーがひっくり返している時は相互に入れ替わる

        if (IsTurned()) {
            // 物理的に右にいるのにプレイヤーから見れば左側にいるので左のパラメータで回転させる
            m_OptionRightCoroutine = StartCoroutine(_StartOptionAnimation(m_OptionRight.transform, waitTime, m_Left.fromAngle, m_Left.toAngle));
        } else {
            // 物理的に右にいるのにプレイヤーから見れば右側にいるので右のパラメータで回転させる
            m_OptionRightCoroutine = StartCoroutine(_StartOptionAnimation(m_OptionRight.transform, waitTime, m_Right.fromAngle, m_Right.toAngle));
        }
    }

    // 左側
    private void StartOptionLeft(OptionAnimeType type) {
        // 実行中の為、実行を中止する
        if (m_OptionLeftCoroutine != null) {
            StopCoroutine(m_OptionLeftCoroutine);
            m_OptionLeftCoroutine = null;
        }

        // タイプによって着地モーションからの時間を決定する
        float waitTime = 0.0f;
        if (type == OptionAnimeType.LANDING) {
            waitTime = m_Left.landingWaitTime;
        } else if (type == OptionAnimeType.WAVE) {
            waitTime = m_Left.waveWaitTime;
        } else if (type == OptionAnimeType.JUMP) {
            waitTime = m_Left.jumpWaitTime;
        }

        // プレイヤーがひっくり返している時は相互に入れ替わる
        if (IsTurned()) {
            // 物理的に左にいるのにプレイヤーから見れば右側にいるので右のパラメータで回転させる
            m_OptionLeftCoroutine = StartCoroutine(_StartOptionAnimation(m_OptionLeft.transform, waitTime, m_Right.fromAngle, m_Right.toAngle));
        } else {
            // 物理的に左にいるのにプレイヤーから見れば左側にいるので左のパラメータで回転させる
            m_OptionLeftCoroutine = StartCoroutine(_StartOptionAnimation(m_OptionLeft.transform, waitTime, m_Left.fromAngle, m_Left.toAngle));
        }
    }

    // タイプに応じて設定されたパラメータに応じて動かす
    private IEnumerator _StartOptionAnimation(Transform sprite, float waitTime, float fromAngle, float toAngle) {
        // 指定の時間待機する
        float now = 0.0f;
        // Adds frame time until waitTime has passed. With a waitTime of 0 or less, the loop is
        // skipped, and the swing's first step runs inside the StartCoroutine call.
        while (now < waitTime) {
            now += Time.deltaTime;
            yield return null;
        }

        // 一定のスピードで回転させる
        now = 0.0f;
        while (now < this.m_ToTime) {
            now += Time.deltaTime;
            // now/m_ToTime can pass 1 on the last frame, but Mathf.Lerp clamps t to [0,1], so the
            // angle stops at toAngle. For example, going from 0 to 30 over 0.5 s gives 15 at now =
            // 0.25.
            float angle = Mathf.Lerp(fromAngle, toAngle, now / this.m_ToTime);
            sprite.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            yield return null;
        }

        // 一定のスピードで元に戻す
        now = 0.0f;
        while (now < this.m_ReTime) {
            now += Time.deltaTime;
            // Swings back along the same line and ends at fromAngle, not zero. Finish is what sets
            // the sprite back to zero rotation.
            float angle = Mathf.Lerp(toAngle, fromAngle, now / this.m_ReTime);
            sprite.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            yield return null;
        }

        yield return null;
    }
}
