/*
 * Shows reward entries on a ring of shelf transforms that follow a scroll value, with pooled
 * TravelerRewardKindObj items. SetRewardList supplies the data and CheckScroll clamps a scroll
 * value. UpdateScrollPos turns that value into a row number and a remainder for SetShelf, which
 * moves the shelves, refills them when the first row changes and hides those outside the visible
 * band. Shelves take and return items through GetReward and RemoveRewardObj.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerRewardKindController : MonoBehaviour
{
    [SerializeField] private Object m_lineObj;          // 棚に並べるプレハブ
    [SerializeField] private List<Transform> m_shelfList;   // 本棚の列Listの参照

    [SerializeField]
    private float m_ShelfHeight = 150f;
    [SerializeField]
    private float m_ShelfOffset = 3f;
    [SerializeField]
    private float m_ShelfMaskUnder = 140f;
    [SerializeField]
    private float m_ShelfMaskTop = -400f;

    //ブックを置ける幅
    private readonly int ACCESSORY_WIDTH = 1;

    // 作成済みの報酬オブジェクトのリスト
    private List<TravelerRewardKindObj> m_rewardList = new List<TravelerRewardKindObj>();
    // 未使用のレワードリスト
    private List<TravelerRewardKindObj> m_freeRewardList = new List<TravelerRewardKindObj>();
    // 報酬のリスト
    private List<RewardData> m_rewardData = new List<RewardData>();

    //親
    private TravelerDialogDictionaryHint m_parent = null;
    /// <summary>
    /// Parent for objects that are returned to the pool.
    /// </summary>
    private Transform m_cacheTrans;
    //棚の番号
    private int m_prevBaseNo = -1;

    public class RewardData
    {
        //報酬の種類
        public enum Type
        {
            ITEM,
            COLOR,
        }

        public Type type;
        public int id;
        public int cnt;
        public string text;
        public bool isAccept;

        private RewardData() { }
        public RewardData( Type _type, int _cnt, int _id, string _text, bool _isAccespt )
        {
            type = _type;
            cnt = _cnt;
            id = _id;
            text = _text;
            isAccept = _isAccespt;
        }
    }

    /**
     * @brief Awake
     */
    void Awake()
    {
        this.m_cacheTrans = this.transform;
    }

    /**
     * @brief 初期化
     */
    public void Initialize( TravelerDialogDictionaryHint _parent )
    {

        this.m_parent = _parent;

        //本棚の個数分作成しておく
        if( m_rewardList.Count <= 0 )
        {
            // Prefills the pool with twice the shelf count times ACCESSORY_WIDTH objects, and only
            // on the first call.
            for( int i = 0; i < m_shelfList.Count * 2; ++i )
            {
                for( int j = 0; j < this.ACCESSORY_WIDTH; ++j )
                {
                    TravelerRewardKindObj book = this.CreateRewardObj();
                    this.m_freeRewardList.Add( book );
                }
            }
        }
    }

    /**
    * @breif ブックの作成
    */
    private TravelerRewardKindObj CreateRewardObj()
    {
        GameObject go = GameObject.Instantiate( this.m_lineObj ) as GameObject;
        go.transform.parent = this.transform;

        TravelerRewardKindObj book = go.GetComponent<TravelerRewardKindObj>();
        // Passes the stored parent, so objects created before Initialize receive a null parent.
        book.Initialize( this.m_parent );

        go.SetActive( false );

        this.m_rewardList.Add( book );

        return book;
    }
    /**
    * @brief 報酬リストのセット
    */
    public void SetRewardList( List<RewardData> data )
    {
        // Keeps the caller's list itself, so later changes to that list show on the next refill.
        this.m_rewardData = data;
    }
    /**
     * @brief スクロール位置を範囲内に収める
     * @param [in] y 位置
     * @return 範囲内に収めたスクロール位置
     */
    public float CheckScroll( float y )
    {
        //本棚の個数が最大表示個数より少ないかどうか
        if( this.m_rewardData.Count < this.m_shelfList.Count )
        {
            //報酬数からスクロール単位を作る
            float scrollUnit = this.m_ShelfHeight / this.m_ShelfOffset * this.m_rewardData.Count;
            // In the case with fewer rewards than shelves, scrollUnit is 150 / 3 * count. For
            // example, 3 rewards and 5 shelves give a unit of 150 and maxNo = max(1, 3 - 4) = 1,
            // so y = 200 returns 150.
            int scrollNo = ( int )( y / scrollUnit );
            int maxNo = Mathf.Max( 1, this.m_rewardData.Count - ( this.m_shelfList.Count - 1 ) );

            if( scrollNo >= maxNo )
            {
                return maxNo * scrollUnit;
            }

            return y;
        }

        //スクロール位置を調べる棚番号が列数を超えていたら無視して最大スクロール位置を返す
        if( ( int )( y / this.m_ShelfHeight ) >= this.m_rewardData.Count - ( this.m_shelfList.Count - 1 ) )
        {
            return ( this.m_rewardData.Count - ( this.m_shelfList.Count - 1 ) ) * this.m_ShelfHeight;
        }

        return y;
    }
    /**
     * @brief スクロール位置の棚にする
     * @param [in] y スクロール位置
     */
    public void UpdateScrollPos( float y )
    {
        // The row number is floored at 0. For y = 320 it is row 2 with a remainder of 20.
        int baseNo = Mathf.Max( 0, ( int )( y / this.m_ShelfHeight ) );
        SetShelf( baseNo, y % this.m_ShelfHeight );
    }

    /**
     * @brief 本棚のセット
     * @param [in] baseNo 棚番号
     * @param [in] offset 棚内のずらし量
     */
    private void SetShelf( int baseNo, float offset )
    {
        int baseIdx = baseNo % m_shelfList.Count;

        //左上の棚から並んでいるのでターゲットにとっておく
        Transform target = m_shelfList[baseIdx];
        for( int i = 0; i < this.m_shelfList.Count; ++i )
        {
            // Shelf i below the first row is placed at y = -(i * m_ShelfHeight - offset).
            this.m_shelfList[( baseIdx + i ) % this.m_shelfList.Count].localPosition = Vector3.down * ( i * this.m_ShelfHeight - offset );
        }

        // There is no force flag here, so the same row number never refills, even after
        // SetRewardList.
        if( baseNo != this.m_prevBaseNo )
        {
            int idx = baseNo * this.ACCESSORY_WIDTH;
            int cnt = 0;
            List<RewardData> rewardList = this.m_rewardData;

            // Fills at most one row per shelf, starting at data index baseNo * ACCESSORY_WIDTH.
            for( int k = idx; k < rewardList.Count && cnt < ( this.ACCESSORY_WIDTH * this.m_shelfList.Count ); k += this.ACCESSORY_WIDTH )
            {
                List<RewardData> bookLine = new List<RewardData>();
                for( int i = k; i < rewardList.Count && i < k + this.ACCESSORY_WIDTH; ++i )
                {
                    bookLine.Add( rewardList[i] );
                }

                //ブック本の棚を取得してセット指せる
                TravelerRewardKindShelf bookShelf = target.GetComponent<TravelerRewardKindShelf>();
                bookShelf.SetReward( bookLine );
                cnt += this.ACCESSORY_WIDTH;

                //次の棚
                target = this.m_shelfList[( baseIdx + ( cnt / ACCESSORY_WIDTH ) ) % m_shelfList.Count];
            }

            this.m_prevBaseNo = baseNo;
        }

        // 棚の座標により画面内にない場合は非表示にする
        foreach( var shelfObj in this.m_shelfList )
        {
            // A shelf is shown only when its y lies between m_ShelfMaskTop (the lower bound, -400
            // by default) and m_ShelfMaskUnder (the upper bound, 140 by default).
            if( shelfObj.localPosition.y < this.m_ShelfMaskTop || shelfObj.localPosition.y > this.m_ShelfMaskUnder )
            {
                shelfObj.gameObject.SetActive( false );
            }
            else
            {
                shelfObj.gameObject.SetActive( true );
            }
        }
    }

    /**
     * @brief 本を取得
     */
    public TravelerRewardKindObj GetReward()
    {
        // Pops the last pooled object, or creates one when the pool is empty.
        if( m_freeRewardList.Count <= 0 )
        {
            return CreateRewardObj();
        }
        else
        {
            int idx = m_freeRewardList.Count - 1;
            TravelerRewardKindObj ret = m_freeRewardList[idx];
            m_freeRewardList.RemoveAt( idx );

            return ret;
        }
    }
    /**
     * @brief ブックを未使用リストに格納する
     */
    public void RemoveRewardObj( TravelerRewardKindObj _reward )
    {
        this.m_freeRewardList.Add( _reward );
        _reward.transform.parent = this.m_cacheTrans;
        _reward.gameObject.SetActive( false );
    }
}
