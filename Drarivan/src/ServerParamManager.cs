using Drarivan.Models;
using System.Collections.Generic;

/// <summary>
/// サーバーから定期的に送信してもらう固定のパラメータ帰着管理とかやるやつ
/// </summary>
public class ServerParamManager : EL_Singleton<ServerParamManager>
{
    //--------------------------------------------------------------------------
    public class ServerParamSaveData
    {
        /// <summary>
        /// Highest badge version recorded as seen; it only increases, through UpdateBadgeVersion.
        /// </summary>
        public int m_lastBadgeVersion;      //ショップバッジバージョン
    }

    //--------------------------------------------------------------------------
    private static ServerParamManager sInstance;
    /// <summary>
    /// Returns null until Initialize has assigned sInstance.
    /// </summary>
    public static ServerParamManager I
    {
        get { return sInstance; }
    }

    // ---------------------------------------------------------------

    TravelerModel m_traveler = null;

    //--------------------------------------------------------------------------
    private ServerParamManager.ServerParamSaveData m_saveData = new ServerParamManager.ServerParamSaveData();
    private BadgeModel m_badgeParam = new BadgeModel();        //バッジ
    /// <summary>
    /// 0 means logs are not sent; any other value makes IsSendLog true.
    /// </summary>
    private int m_logSendFlag = 0;

    // ---------------------------------------------------------------

    protected override void Initialize()
    {
        sInstance = this;
    }

    public ServerParamManager.ServerParamSaveData GetSaveData()
    {
        // Returns the held object itself, so changes a caller makes to it are seen here.
        return m_saveData;
    }
    public BadgeModel GetBadgeParam()
    {
        return m_badgeParam;
    }
    public TravelerModel GetTravelerData()
    {
        return m_traveler;
    }

    public void SetDefault()
    {
        // Only the server-side values are reset; the saved badge version is kept.
        m_badgeParam.badgeVersion = 0;
        m_logSendFlag = 0;
    }

    //--------------------------------------------------------------------------
    /// バッジ、ログ送信フラグ帰着
    public void SetParam(ServerParameterModel _param)
    {
        // A response without BADGE_PARAMS leaves the previous badge version in place.
        SetBadgeParam(_param);
        m_logSendFlag = _param.isSendLog;
    }

    public void SetParamTraveler(UserTravelerModel _data)
    {
        // Created on first use so that SetTravelerData always has a model to fill, even for null
        // data.
        if (m_traveler == null)
        {
            m_traveler = new TravelerModel();
        }

        // ローカルにツアー情報を格納
        SetTravelerData(_data);
        // ローカルデータから情報を各コントローラーに反映
        SetupTraveler(_data != null);

        // Item counts are synced only for real server data, and only after the controller has the
        // new model.
        if (_data != null)
        {
            // 旅行者ボード保存データを同期
            SyncTravelerDictionary(_data);
        }
    }

    /// 旅行者図鑑のアイテム所持数をサーバと同期
    private void SyncTravelerDictionary(UserTravelerModel _data)
    {
        // Without bookItems no counts change.
        if (null == _data.bookItems) return;

        foreach ( var item in _data.bookItems )
        {
            ItemList itemType = item.item;
            // Counts are only raised: local 3 against server 5 adds 2. Local 7 against server 5
            // stays 7 unless forceUpdate, which sets it to 5.
            if ( PlayerController.GetItemCount(itemType) < item.itemCount )
            {
                PlayerController.AddItemCount(itemType, item.itemCount - PlayerController.GetItemCount(itemType) );
            }
            else if ( _data.forceUpdate ) // 復旧時に同じので上書き
            {
                PlayerController.SetItemCount(itemType,item.itemCount);
            }
        }
    }
    //通信から受け取った値をParamに格納
    private void SetTravelerData(UserTravelerModel _data)
    {
        if (_data == null) // サーバからnullデータが帰ってきた時のダミーデータ
        {
            // Null server data fills in only what is still missing, so earlier traveler data is
            // kept rather than cleared.
            if (m_traveler.myTraveler == null)
            {
                m_traveler.myTraveler = new TravelerCharaModel();
                m_traveler.myTraveler.likeCount = 0;
                m_traveler.myTraveler.present = new List<CommonItemModel>();
            }
            if (null == m_traveler.comeList)
            {
                m_traveler.comeList = new List<TravelerCharaModel>();
                m_traveler.leaveCount = 0;
            }
            if (null == m_traveler.mailList) m_traveler.mailList = new List<TravelerMailModel>();
            return;
        }

        if (_data.self != null)
        {
            // Without self, myTraveler and its presents are left as they were.
            if (m_traveler.myTraveler == null) m_traveler.myTraveler = new TravelerCharaModel();

            // サーバから自分のいいね数を別のところでも取得する
            EL_Singleton<TravelerController>.GetInstance().SetLikeCount(_data.self.goodCount);

            // The present list is rebuilt from scratch, so presents missing from this response are
            // dropped.
            m_traveler.myTraveler.present = new List<CommonItemModel>();
            if (null != _data.self.presents)
            {
                foreach (var present in _data.self.presents)
                {
                    CommonItemModel commonItemModel = new CommonItemModel();
                    commonItemModel.itemID = present.item;
                    commonItemModel.cnt = present.itemCount;
                    m_traveler.myTraveler.present.Add(commonItemModel);
                }
            }
        }

        // Visitors are replaced wholesale by the server's list; a missing list yields an empty
        // one.
        m_traveler.comeList = new List<TravelerCharaModel>();
        if (null != _data.others)
        {
            foreach (var other in _data.others)
            {
                TravelerCharaModel visitor = new TravelerCharaModel();
                visitor.id = other.id;
                visitor.islandID = other.island.userId;
                visitor.islandName = other.island.name;
                visitor.talkText = other.comment;
                visitor.headID = (int)other.head;
                visitor.bodyID = (int)other.body;
                visitor.bodyColor = other.bodyColor;
                visitor.leaveTime = other.leaveTime;
                visitor.canLike = other.canNice;
                visitor.likeCount = other.goodCount;
                m_traveler.comeList.Add(visitor);
            }

        }

        m_traveler.leaveCount = _data.visitedCount;

        // Mails are rebuilt the same way as visitors, empty when the response has none.
        m_traveler.mailList = new List<TravelerMailModel>();
        if (null != _data.mails)
        {
            foreach (var mail in _data.mails)
            {
                TravelerMailModel mailModel = new TravelerMailModel();
                mailModel.title = mail.title;
                mailModel.id = mail.id;
                mailModel.body = mail.body;
                mailModel.type = mail.type;
                mailModel.isFavorite = mail.isFavorite;
                m_traveler.mailList.Add(mailModel);
            }
        }

    }

    //--------------------------------------------------------------------------
    /// ロード完了.
    public void OnLoadComplete(bool _isSuccess)
    {
        // The badge check runs first, then the board is pushed, with the load result passed on to
        // UpdateBasePoint.
        BadgeOnLoadAction( _isSuccess );
        SetupTraveler(_isSuccess);
    }

    // ---------------------------------------------------------------

    /// 旅行者ボード初期化
    public void SetupTraveler(bool isLoad)
    {
        // Travelerボードに送信してもらったパラメータをセットし反映する
        if (EL_Singleton<TravelerController>.GetInstance() != null) {
            // The controller receives the held model itself, as filled by SetTravelerData, before
            // its base point is updated.
            EL_Singleton<TravelerController>.GetInstance().SetParam(m_traveler);
            EL_Singleton<TravelerController>.GetInstance().UpdateBasePoint(isLoad);
        }
    }

    private void SetBadgeParam(ServerParameterModel _param)
    {
        if (_param.BADGE_PARAMS != null)
        {
            m_badgeParam.badgeVersion = _param.BADGE_PARAMS.badgeVersion;
        }
    }

    void BadgeOnLoadAction(bool isSuccess)
    {
        // The badge is shown only after a successful load, for a server version above the saved
        // one, at player level 10 or more.
        if ( isSuccess && m_badgeParam.badgeVersion > m_saveData.m_lastBadgeVersion
          && PlayerController.GetLevel() >= 10)
        {
            UIController.ShopBadgeOn( 0, UIController.BadgeType.NEW );
        }
    }

    public bool IsNewBadge()
    {
        return (m_badgeParam.badgeVersion > m_saveData.m_lastBadgeVersion);
    }

    public void UpdateBadgeVersion()
    {
        // Only moves forward, so an older server version never lowers the saved one.
        if ( m_badgeParam.badgeVersion > m_saveData.m_lastBadgeVersion )
        {
            m_saveData.m_lastBadgeVersion = m_badgeParam.badgeVersion;
        }
    }

    public bool IsSendLog()
    {
        return (m_logSendFlag == 0) ? false : true;
    }
}
