/*
 * Runs a dome gimmick where each claimed entry point is also given one of two seats. IsUsable
 * takes the first free entry point in reach and picks a seat at random, falling back to the other
 * seat. It records the entry bit in sits, the seat bit in seatUse and the pairing in seatByEntry.
 * Finish undoes all three from the entry mask and stops the particles, which TapAction starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//ドーム
public class StarFesDome : DecopartsManager {

    // 入場可能範囲のレンジの2重線座標
    [SerializeField]
    private UnityEngine.Vector3[] entryPoints;

    // 座る位置
    [SerializeField]
    private UnityEngine.Vector3[] sitPoints;

    // 上層への移動用のwayPoint
    [SerializeField]
    private System.Collections.Generic.List<Vector3> m_wayPoint;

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

    // ギミック使用中のみON
    [SerializeField]
    private System.Collections.Generic.List<UnityEngine.ParticleSystem> m_particles;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_StarFesDome;

    // 使用状態を管理するビットマスク
    private int sits;

    // 座る位置の使用状態を管理するビットマスク
    private int seatUse;

    // 入場口ごとに割り当てた座る位置
    private readonly Dictionary<int, int> seatByEntry = new Dictionary<int, int>();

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
        // The full mask is sized by sitPoints; with 2 sit points it is 0b11.
        int sitMask = (1 << sitPoints.Length) - 1;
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

    /// <summary>
    /// Tapping plays every particle system; Finish is where they are stopped.
    /// </summary>
    public override void TapAction()
    {
        // タップした時はすべてのParticleを再生状態にする
        foreach (var ps in m_particles)
        {
            ps.Play();
        }
    }

    protected override void Awake() {
        base.Awake();

        // 使用状態を初期化する(使用していない)
        sits = 0;
        seatUse = 0;
        // Clearing the map along with both masks keeps the seat records in step with sits.
        seatByEntry.Clear();
    }

    public void Finish(int useMask) {
        // ギミックの使用状態を解除する
        sits &= ~(useMask);
        // For each entry bit in useMask, the seat recorded for that entry is freed and its record
        // removed. For example, useMask 0b10 with seatByEntry[1] = 0 clears bit 0 of seatUse.
        for (int i = 0; i < entryPoints.Length; i++) {
            int seat;
            if ((useMask & (1 << i)) != 0 && seatByEntry.TryGetValue(i, out seat)) {
                seatUse &= ~(1 << seat);
                seatByEntry.Remove(i);
            }
        }

        // すべてのParticleを終了状態にする
        foreach (var ps in m_particles)
        {
            // The particles are stopped on each Finish call, whatever sits still holds.
            ps.Stop();
        }
    }

    // 他から呼び出される関数
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // 使用されていなければ入場口を見つける
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            var entryPoint = RevisionTurn(entryPoints[i]);
            var checkMask = (1 << i);
            if ((sits & checkMask) != 0) {
                // 入場口が別のニャンズによって使用されていたら、入場しない
                continue;
            }

            // 現在位置から入場口までの距離が距離以上だったら入場口にいけない
            Vector2 range = new Vector2(entryPoint.x - charaPosition.x, entryPoint.y - charaPosition.y);
            if (range.sqrMagnitude > (ENTRY_DISTANCE_LIMIT_SQR)) {
                continue;
            }

            // 入場口制御で使用するデータ
            int type;
            // The int overload of Random.Range(0, 100) returns 0 to 99. Values 51 to 99 pick seat
            // 0 (49 in 100), and values 0 to 50 pick seat 1 (51 in 100).
            if (UnityEngine.Random.Range(0, 100) > 50){
                type = 0;
            } else {
                type = 1;
            }
            // If the chosen seat is taken, the other one is tried. If both are taken, this entry
            // point is skipped and its entry bit stays clear.
            if ((seatUse & (1 << type)) != 0) {
                type = 1 - type;
                if ((seatUse & (1 << type)) != 0) {
                    continue;
                }
            }
            var param = new RoutineParam { entryPoint = entryPoint, sitPoint = RevisionTurn(sitPoints[type]), type = type, useMask = checkMask };
            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;
            // Only seat 1 gets the m_wayPoint path, each point passed through RevisionTurn.
            if (type == 1){
                foreach(var pos in m_wayPoint){
                    param.wayPoint.Add(RevisionTurn(pos));
                }
            }
            // 入場口で他のニャンズが使用しない様に使用中にする
            sits |= param.useMask;
            // The entry bit, the seat bit and the entry-to-seat record are set together, so Finish
            // can undo all three from the entry mask alone.
            seatUse |= (1 << type);
            seatByEntry[i] = type;

 			return CreateParam(changeState, param);
        }
        return null;
    }

	// RoutineParam.type の値: 0 は座る、1 は経路を歩いて寝る
	public enum ActionType { SIT, SLEEP }

	public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public int useMask;
        public int type;
        public float minActionTime;
        public float maxActionTime;
        public List<Vector3> wayPoint = new List<Vector3>();
	}
}
