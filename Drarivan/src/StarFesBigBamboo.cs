/*
 * Hands out seats on a bamboo gimmick. IsUsable takes the first free entry point within
 * ENTRY_DISTANCE_LIMIT_SQR of the character, sets its bit in sits, and passes a RoutineParam with
 * the matching paint point and sit-time range to CreateParam. Finish clears the bits it is given,
 * and the busy queries read the same mask.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

//大つくし
public class StarFesBigBamboo : DecopartsManager {

    // 入場可能範囲のレンジの2重線座標
    [SerializeField]
    private UnityEngine.Vector3[] entryPoints;

    // 座った時のつく重線座標
    [SerializeField]
    private System.Collections.Generic.List<Vector3> m_paintPoints;

    // 座る動きで使用する秒数
    [SerializeField]
    private float sideSitTime = 0.8f;

    // 座るSEが入るタイミング
    [SerializeField]
    private float sideSitStartTiming = 0.7f;

    // 待ち時間の最短
    [SerializeField]
    private float minSitTime = 5f;

    // 待ち時間の最長
    [SerializeField]
    private float maxSitTime = 10f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_StarFesBigBamboo;

    // 使用状態を管理するビットマスク
    private int sits;

    // 入場制御に入る際の位置
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    // まだ誰が使用しているか？
    public override bool IsBusy()
    {
        return sits != 0;
        
    }

    // すべて使用中かどうか
    public override bool IsAllBusy() {
        // The full mask is sized by the paint point count; with 2 paint points it is 0b11.
        int sitMask = (1 << m_paintPoints.Count) - 1;
        return (sits & sitMask) == sitMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();

        // 使用状態を初期化する(使用していない)
        sits = 0;
    }

    public void Finish(int useMask) {
        // ギミックの使用状態を解除する
        sits &= ~(useMask);
    }

    // 他から呼び出される関数
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // 使用されていなければ入場口を見つける
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            var entryPoint = RevisionTurn(entryPoints[i]);
            int checkMask = (1 << i);
            if ((sits & checkMask) != 0) {
                // 入場口が別のニャンズによって使用されていたら、入場しない
                continue;
            }

            // 現在位置から入場口までの距離が距離以上だったら入場口にいけない
            Vector2 range = new Vector2(entryPoint.x - charaPosition.x, entryPoint.y - charaPosition.y);
            // Squared 2D distance is compared with the squared limit, so no square root is needed
            // and z is ignored. An entry point out of reach is skipped, and the next one is tried.
            if (range.sqrMagnitude > (ENTRY_DISTANCE_LIMIT_SQR)) {
                continue;
            }

            // 入場口制御で使用するデータ
            var param = new RoutineParam { entryPoint = entryPoint, paintPoint = RevisionTurn(m_paintPoints[i]), useMask = checkMask, isReverse = (i == 0) };
            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;
            // 入場口で他のニャンズが使用しない様に使用中にする
            sits |= param.useMask;

 			return CreateParam(changeState, param);
        }
        // null means no entry point was both free and close enough.
        return null;
    }

	public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 paintPoint;
        public int useMask;
        public bool isReverse;
        public float minActionTime;
        public float maxActionTime;
	}
}
