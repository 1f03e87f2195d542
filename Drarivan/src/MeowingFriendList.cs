/*
 * Shows one friend's level and island name in a list entry. It keeps the model for later reads and
 * points the entry's button callbacks at the enclosing SearchMeowingDialog.
 */
using UnityEngine;

public class MeowingFriendList : MonoBehaviour
{
	[SerializeField] private TextMeshHelper m_Lv;
	[SerializeField] private TextMeshHelper m_IslandName;

	private FriendListInfoModel m_FriendModel;
	
	public void SetParam(FriendListInfoModel model)
	{
		m_FriendModel = model;
		InitObject();
	}

	private void InitObject()
	{
		// Requires a SearchMeowingDialog above this entry at the time SetParam runs.
		GetComponent<ButtonManager>().CallBackClass = this.gameObject.GetComponentInParents<SearchMeowingDialog>().gameObject;
		m_Lv.SetText(m_FriendModel.friendDetail.lv.ToString());
		m_IslandName.SetText(m_FriendModel.friendDetail.name);
	}

	public FriendListInfoModel FriendModel
	{
		get {return m_FriendModel;}
	}
}
