using System.Collections;
using UnityEngine;

/// <summary>
/// 岩 (obstacle rocks, big rocks and rock stars). A cat crushes it with pickaxes; a rock star holds an item, got locally
/// or from the server (/rockstar/getitem) once it is broken.
/// </summary>
public class RockManager : MonoBehaviour
{
	public enum RockType { OBSTRACLE, OBSTRACLE_BIG, STAR }

	public enum RockState { NONE, DESTROY, DESTROY_RESERVE, BROKEN }

	public RockType m_RockType = RockType.OBSTRACLE;
	public int m_NecessaryPickAxCount = 1;          // 必要なツルハシの数
	public ParticleEmitter m_CloudOfDust;           // 砕けた時の砂煙
	public GameObject m_GetUIItem;                  // アイテム取得演出
	public exSprite m_LocalItem;                    // 岩の中のアイテム
	public GameObject m_NetworkItem;                // サーバーから貰うアイテム

	public int m_RockStarId;
	public bool m_IsBroken;
	public bool m_IsNetworkPresent;
	public ItemList m_RockStarItem = ItemList.NONE;
	public int m_RockStarItemCount;

	private RockState m_State = RockState.NONE;
	private bool m_Requesting;

	public RockState GetState() { return m_State; }

	/// <summary>
	/// The pickaxes are paid: the rock waits for the cat the touch code sends (GoCat) to crush it.
	/// </summary>
	public void SetDestroy()
	{
		m_State = RockState.DESTROY;
	}

	/// <summary>
	/// The cat has started: the cell is freed on the map (a rock star stays as broken).
	/// </summary>
	public void DestroyReserve()
	{
		m_State = RockState.DESTROY_RESERVE;
		if (m_RockType == RockType.STAR) return;
		var objManager = GetComponent<ObjectManager>();
		if (objManager != null) MapController.sInstance.SetObjectType(objManager.m_Coord, objManager.EdgeLength(), MAP_ID.NONE, objManager);
	}

	public void CreateParticle()
	{
		if (m_CloudOfDust != null) m_CloudOfDust.Emit();
	}

	public void DestroyStart()
	{
		m_State = RockState.BROKEN;
		GameController.CreateExpStar(gameObject, ItemList.PICKAX);
		if (m_RockType == RockType.STAR)
		{
			m_IsBroken = true;
			SettingRockStar();
			return;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// A new rock star: its present is drawn from the master's weighted item list, or left to the server.
	/// </summary>
	public void SetItem(RockstarMasterModel model, int id)
	{
		m_RockStarId = id;
		m_IsBroken = false;
		m_IsNetworkPresent = true;
		m_RockStarItem = ItemList.NONE;
		m_RockStarItemCount = 0;
		if (model != null && model.itemList != null && model.itemList.Count > 0)
		{
			int total = 0;
			foreach (var item in model.itemList) total += item.weight;
			int r = Random.Range(0, Mathf.Max(1, total));
			foreach (var item in model.itemList)
			{
				r -= item.weight;
				if (r >= 0) continue;
				m_IsNetworkPresent = false;
				m_RockStarItem = (ItemList)item.id;
				m_RockStarItemCount = item.count;
				break;
			}
		}
		SettingRockStar();
	}

	/// <summary>
	/// Shows the rock star as its data says: whole, or broken with its item waiting to be taken.
	/// </summary>
	public void SettingRockStar()
	{
		bool waiting = m_IsBroken && (m_IsNetworkPresent || m_RockStarItemCount > 0);
		if (m_LocalItem != null) m_LocalItem.gameObject.SetActive(waiting && !m_IsNetworkPresent);
		if (m_NetworkItem != null) m_NetworkItem.SetActive(waiting && m_IsNetworkPresent);
		m_State = m_IsBroken ? RockState.BROKEN : RockState.NONE;
		if (m_IsBroken && !waiting) RemoveRockStar();
	}

	/// <summary>
	/// タップ of the item of a broken rock star.
	/// </summary>
	public void GetRockStarItem()
	{
		if (!m_IsBroken || m_Requesting) return;
		if (m_IsNetworkPresent)
		{
			m_Requesting = true;
			WebRequest.sInstance.GetRockstarItem(m_RockStarId, result =>
			{
				m_Requesting = false;
				m_IsNetworkPresent = false;
				// The server gives it (ruby onto the account); the dialog's close takes it in.
				m_RockStarItem = result.GetItemType();
				m_RockStarItemCount = result.count;
				UIController.OpenRockStarItemDialog(this);
				m_RockStarItemCount = 0;
				SettingRockStar();
			}, () => { m_Requesting = false; });
			return;
		}
		PlayerController.AddItemCount(m_RockStarItem, m_RockStarItemCount);
		WebRequest.sInstance.sendRockStarActionLog((int)m_RockStarItem, m_RockStarItemCount);
		var helper = GetComponentInChildren<RockStarGetItemAnimationHelper>(true);
		if (helper != null) helper.gameObject.SetActive(true);
		m_RockStarItemCount = 0;
		StartCoroutine(RemoveAfter(1f));
	}

	private IEnumerator RemoveAfter(float sec)
	{
		yield return new WaitForSeconds(sec);
		RemoveRockStar();
	}

	private void RemoveRockStar()
	{
		// The first star rock gone, the clock of the next ones starts (GameController.CreateStarRock counts from it).
		if (GameController.IsFirstStarRockExisting()) GameController.SetStarRockTime(GameController.GetNowTime());
		var objManager = GetComponent<ObjectManager>();
		if (objManager != null && MapController.sInstance != null) MapController.sInstance.SetObjectType(objManager.m_Coord, objManager.EdgeLength(), MAP_ID.NONE, objManager);
		Destroy(gameObject);
	}
}
