/*
 * Fills one shelf with reward entries from a list of RewardData. A hint object is borrowed from
 * the controller's pool the first time a slot index is needed, and the same object is reused for
 * that slot on later calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TravelerHintShelf : MonoBehaviour {
    [SerializeField] TravelerHintController m_hintController;

    List<TravelerHintObj> m_rewardList = new List<TravelerHintObj>();

    //--------------------------------
    // セッター
    //--------------------------------

    public void SetReward(List<TravelerHintController.RewardData> _list) {
        for(int i = 0; i < _list.Count; ++i) {
            TravelerHintObj reward = null;
            if(i >= m_rewardList.Count) {
                // A new slot is borrowed from the controller pool and kept by this shelf for later
                // calls.
                reward = m_hintController.GetReward();
                reward.transform.parent = this.transform;
                m_rewardList.Add(reward);
            } else {
                reward = m_rewardList[i];
            }
            // Entries are laid out left to right, 150 units apart, at z -1.
            reward.transform.localPosition = new Vector3(i * 150.0f, 0.0f, -1);

            reward.gameObject.SetActive(true);
            if(_list[i].type == TravelerHintController.RewardData.Type.COLOR) {//特設色
                // For COLOR rows, item holds a colour id, which is looked up in the controller's
                // colour list.
                TravelerController.ColorData[] dataList = TravelerController.I.GetColorList;
                var data = dataList.FirstOrDefault(c => c.id == _list[i].item);
                reward.SetColorData(_list[i].cnt, data.color, _list[i].text, _list[i].isAccept);
            } else {//それ以外はアイテム
                reward.SetItemData(_list[i].cnt, _list[i].item, _list[i].text, _list[i].isAccept);
            }
        }
    }
}
