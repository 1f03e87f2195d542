/*
 * Fills one shelf row with reward objects, one for each entry in the list it is given. It creates
 * objects from the controller's pool only when the list is longer than any earlier one, and reuses
 * existing objects by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TravelerRewardKindShelf : MonoBehaviour
{
    [SerializeField] private TravelerRewardKindController m_rewardController;

    private List<TravelerRewardKindObj> m_rewardList = new List<TravelerRewardKindObj>();

    /**
     * 報酬をセット
     */
    public void SetReward( List<TravelerRewardKindController.RewardData> _list )
    {
        for( int i = 0; i < _list.Count; ++i )
        {
            TravelerRewardKindObj reward = null;
            // The shelf keeps every object it has borrowed, and later calls reuse them by index.
            if( i >= m_rewardList.Count )
            {
                // 報酬オブジェクトの作成
                reward = m_rewardController.GetReward();
                reward.transform.parent = transform;
                m_rewardList.Add( reward );
            }
            else
            {
                // 報酬オブジェクトの取得
                reward = m_rewardList[i];
            }

            // Entries are spaced 150 units apart along x, and a z of -1 puts them in front of the
            // shelf.
            reward.transform.localPosition = new Vector3( i * 150f, 0, -1 );
            reward.gameObject.SetActive( true );

            // タイトル-報酬情報
            switch( _list[i].type )
            {
            case TravelerRewardKindController.RewardData.Type.ITEM:
                reward.SetItemData( _list[i].cnt, _list[i].id, _list[i].text, _list[i].isAccept );
                break;
            case TravelerRewardKindController.RewardData.Type.COLOR:
                var colorList = EL_Singleton<TravelerController>.GetInstance().GetColorList;
                // Finds the color entry whose id matches the reward's id, from the
                // TravelerController singleton.
                var color = colorList.FirstOrDefault( c => c.id == _list[i].id );
                reward.SetColorData( _list[i].cnt, color.color, _list[i].text, _list[i].isAccept );
                break;
            }
        }
    }
}
