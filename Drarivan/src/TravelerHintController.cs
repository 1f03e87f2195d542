/*
 * Pages reward rows for the hint dialog through a fixed ring of shelf transforms. Initialize
 * builds a pool of hint objects once; shelves take objects from it through GetReward, and
 * RemoveRewardObj puts them back. SetRewardList must supply the row data before scrolling.
 * UpdateScrollPos turns a scroll offset into a first visible row and a sub-row offset, moves every
 * shelf on each call, and refills shelf contents only when the first visible row changes.
 * CheckScroll clamps a proposed offset so the last rows still fill the shelves.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Traveler関連のControllerと表示UIが多いのでTravelerControllerをいじるのはここで。
/// 現時点ではhintObj周りのみ。
/// </summary>
public class TravelerHintController : MonoBehaviour {
    [SerializeField] Object m_lineObj;
    [SerializeField] List<Transform> m_shelfList;
    /// <summary>
    /// Vertical spacing between shelves, and also the scroll distance that moves the first visible
    /// row by one.
    /// </summary>
    readonly float SHELF_HEIGHT = 80.0f;
    /// <summary>
    /// Rewards per shelf; a row's first RewardData index is row * ACCESSORY_WIDTH.
    /// </summary>
    readonly int ACCESSORY_WIDTH = 1;
    TravelerDialogDictionaryHint m_parent;
    Transform m_cacheTrans;

    /// <summary>
    /// ここのデータはDlgで確定する。別途リストを作る
    /// </summary>
    public class RewardData {
        public enum Type {
            ITEM,
            COLOR,
        }
        public Type type;
        public int item;
        public int cnt;
        public string text;
        public bool isAccept;

        /// <summary>
        /// Private, so callers outside must use the five-argument constructor.
        /// </summary>
        RewardData() {
        }

        /// <summary>
        /// The argument order puts count before item, unlike the field order.
        /// </summary>
        public RewardData(Type _type, int _cnt, int _item, string _text, bool _isAccept) {
            type = _type;
            item = _item;
            cnt = _cnt;
            text = _text;
            isAccept = _isAccept;
        }
    }

    //--------------------------------
    //データ。
    //ここもTravelerControllerの領域。
    //--------------------------------
    List<TravelerHintObj> m_rewardList = new List<TravelerHintObj>();//全て管理リスト。
    /// <summary>
    /// Hidden objects ready to hand out; m_rewardList holds every object ever created, free or not.
    /// </summary>
    List<TravelerHintObj> m_freeRewardList = new List<TravelerHintObj>();//空きリスト。
    //各リワードの情報。ここは表示に必要な分だけでよし。
    List<RewardData> m_rewardData = new List<RewardData>();

    /// <summary>
    /// -1 matches no row, which forces SetShelf to fill the shelves on its first call after
    /// Initialize.
    /// </summary>
    int m_prevBaseNo = -1;
    private void Awake() {
        m_cacheTrans = transform;
    }

    /// <summary>
    /// シーン最初に初期化。
    /// </summary>
    /// <param name="_parent"></param>
    public void Initialize(TravelerDialogDictionaryHint _parent) {
        m_parent = _parent;
        m_prevBaseNo = -1;

        //全て生成。
        if(m_rewardList.Count <= 0) {
            // The pool is built only once; with 4 shelves and width 1 that makes 8 objects.
            // m_parent is set before this because CreateRewardObj passes it to each object.
            for(int i = 0; i < m_shelfList.Count * 2; ++i) {//棚２周分くらいの数を作る。
                for(int j = 0; j < ACCESSORY_WIDTH; ++j) {
                    var reward = CreateRewardObj();
                    m_freeRewardList.Add(reward);
                }

            }
        }
    }

    TravelerHintObj CreateRewardObj() {
        // Every object is added to m_rewardList, whether it is made here in Initialize or after a
        // pool miss in GetReward.
        GameObject lineObject = Instantiate(m_lineObj) as GameObject;
        lineObject.transform.parent = this.transform;
        TravelerHintObj rewardObj = lineObject.GetComponent<TravelerHintObj>();
        rewardObj.Initialize(m_parent);
        lineObject.SetActive(false);
        m_rewardList.Add(rewardObj);
        return rewardObj;
    }

    public void SetRewardList(List<RewardData> data) {
        m_rewardData = data;
    }

    //--------------------------------
    // スクロールシーケンス
    //--------------------------------
    /// <summary>
    /// スクロールの状態を修正
    /// </summary>
    /// <param name="y">送り出し状態</param>
    /// <returns></returns>
    public float CheckScroll(float y) {
        // Example with 10 rows and 4 shelves: the last allowed first row is 7, so y 590 (row 7)
        // returns 560, while y 550 (row 6) is returned unchanged.
        int baseNo = (int)(y / SHELF_HEIGHT);
        if(baseNo >= m_rewardData.Count - (m_shelfList.Count - 1)) {
            return (m_rewardData.Count - (m_shelfList.Count - 1)) * SHELF_HEIGHT;
        }
        return y;
    }

    public void UpdateScrollPos(float y) {
        // The row is clamped to the range 0 to count-(shelves-1); y 250 gives row 3 and a 10-unit
        // offset.
        int baseNo = Mathf.Max(0, Mathf.Min(m_rewardData.Count - (m_shelfList.Count - 1), (int)(y / SHELF_HEIGHT)));
        SetShelf(baseNo, y % SHELF_HEIGHT);
    }

    void SetShelf(int baseNo, float offset) {
        // The shelves form a ring: which shelf shows the first visible row rotates with baseNo, so
        // rows scroll without copying content between shelves.
        int shelfNo = baseNo % m_shelfList.Count;
        Transform shelfTrans = m_shelfList[shelfNo];

        //無条件でポジションは確定させる。
        for(int i = 0; i < m_shelfList.Count; ++i) {
            // The i-th shelf after it sits i rows lower, shifted up by the sub-row offset.
            m_shelfList[(shelfNo + i) % m_shelfList.Count].localPosition = Vector3.down * (i * SHELF_HEIGHT - offset);
        }

        //前回の選択から変わっていないならいったんここで終わり。
        if(baseNo != m_prevBaseNo) {
            //以下、2個以上しか置けない関係で今のGCと同じような処理になっている。けど一旦。
            int i = baseNo * ACCESSORY_WIDTH;/*見ている先頭*/
            int cnt = 0;/*消化数*/

            //新規に対応
            var targetList = m_rewardData;
            // Fills at most one shelf per visible row, starting from the first visible row's data.
            for(; i < targetList.Count && cnt < ACCESSORY_WIDTH * m_shelfList.Count; i += ACCESSORY_WIDTH) {//見ている先頭が対象数に達しない場合。棚がすべてうまる数だけ列挙する。
                List<RewardData> shelfList = new List<RewardData>();

                int j = i;
                for(; j < targetList.Count && j < i + ACCESSORY_WIDTH; ++j) {
                    shelfList.Add(targetList[j]);
                }
                TravelerHintShelf shelf = shelfTrans.GetComponent<TravelerHintShelf>();
                shelf.SetReward(shelfList);

                cnt += ACCESSORY_WIDTH;
                // Moves on to the next shelf in the ring.
                shelfTrans = m_shelfList[(shelfNo + cnt / ACCESSORY_WIDTH) % m_shelfList.Count];
            }
            m_prevBaseNo = baseNo;
        }
    }

    //--------------------------------
    // 空きオブジェクト管理
    //--------------------------------
    public TravelerHintObj GetReward() {
        // When the pool is empty, a new object is created instead of failing.
        if(m_freeRewardList.Count <= 0) {
            return CreateRewardObj();
        }
        // Taking from the end means removal does not shift the list.
        int index = m_freeRewardList.Count - 1;
        TravelerHintObj reward = m_freeRewardList[index];
        m_freeRewardList.RemoveAt(index);
        return reward;
    }

    public void RemoveRewardObj(TravelerHintObj _reward) {
        m_freeRewardList.Add(_reward);
        // A returned object is parented back under the controller and hidden until it is handed
        // out again.
        _reward.transform.parent = m_cacheTrans;
        _reward.gameObject.SetActive(false);
    }
}
