/*
 * Builds two reward lists for a dictionary hint screen, one from the parent's total-achievement
 * rewards and one from its collection rewards, and hands each to its own list controller. Each
 * entry uses only its first reward, recorded as an item or a colour, and an accepted colour reward
 * is unlocked on TravelerController if it is not already unlocked. m_listType records the visible
 * tab and decides which controller is shown, how the two tab signs are styled and which controller
 * takes scroll input. One m_scrollPosY value is shared by both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// トラベラー 図鑑のおまけ情報
/// </summary>
public class TravelerDialogDictionaryHint : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private TravelerDictionaryDialog m_parent;

	[SerializeField]
	private TravelerHintController m_hintController;

	[SerializeField]
	private TravelerRewardKindController m_rewardKindController;

	[SerializeField]
	private Transform m_totalRoot;

	[SerializeField]
	private Transform m_kindRoot;

	[SerializeField]
	private exSprite[] m_totalSign;

	[SerializeField]
	private exSprite[] m_kindSign;
	#endregion

	#region Fields
	private List<TravelerHintController.RewardData> m_rewardList;
	private List<TravelerRewardKindController.RewardData> m_rewardKindList;
	/// <summary>
	/// Shared scroll offset for both lists; switching tabs does not reset it.
	/// </summary>
	private float m_scrollPosY;

	/// <summary>
	/// Visible tab; Initialize always starts on TOTAL.
	/// </summary>
	private Type m_listType;

	private enum Type
	{
		TOTAL,
		KIND
	};
	#endregion

	#region Constant
	/// <summary>
	/// Grey tint for the signs of the inactive tab.
	/// </summary>
	private static readonly Color s_disableColor = new Color(0.75f, 0.75f, 0.75f);
	private static readonly Vector2 s_signEnableScale = new Vector2(0.9f, 0.9f);
	private static readonly Vector2 s_signDisableScale = new Vector2(0.8f, 0.8f);
	#endregion

	#region PublicMethods
	public override void Initialize()
	{
		List<Drarivan.Models.TravelerBookItemTotalAchievementModel> totalAchievementRewards = m_parent.GetTotalRewards();
		List<Drarivan.Models.TravelerBookItemCollectionAchievementModel> collectionAchievementRewards = m_parent.GetCollectionRewards();

		m_rewardList = new List<TravelerHintController.RewardData>();
		for (int i = 0; i < totalAchievementRewards.Count; i++)
		{
			// Entries with an empty rewards list are skipped, so m_rewardList can be shorter than
			// the source list and indices need not line up.
			if (0 < totalAchievementRewards[i].rewards.Count)
			{
				// Only rewards[0] is checked; anything that is not an ItemRewardModel is cast to
				// TravelerColorRewardModel, and that cast throws for any other type.
				if (totalAchievementRewards[i].rewards[0] is Drarivan.Models.ItemRewardModel)
				{
					// アイテム報酬
					Drarivan.Models.ItemRewardModel itemReward = (Drarivan.Models.ItemRewardModel)totalAchievementRewards[i].rewards[0];
					m_rewardList.Add(new TravelerHintController.RewardData(TravelerHintController.RewardData.Type.ITEM, totalAchievementRewards[i].itemCount, (int)itemReward.item, totalAchievementRewards[i].description, totalAchievementRewards[i].accepted));
				}
				else
				{
					// カラー報酬
					Drarivan.Models.TravelerColorRewardModel colorReward = (Drarivan.Models.TravelerColorRewardModel)totalAchievementRewards[i].rewards[0];
					m_rewardList.Add(new TravelerHintController.RewardData(TravelerHintController.RewardData.Type.COLOR, totalAchievementRewards[i].itemCount, colorReward.travelerColorId, totalAchievementRewards[i].description, totalAchievementRewards[i].accepted));
					// An accepted colour is unlocked here while the list is built; the Contains
					// check stops the same colour id from being unlocked twice.
					if (totalAchievementRewards[i].accepted)
					{
						if (!(TravelerController.GetInstance().GetUnlockedColor().Contains(colorReward.travelerColorId)))
						{
							TravelerController.GetInstance().UnlockCharaColor(colorReward.travelerColorId);
						}
					}
				}
			}
		}

		// Same build as above for collection rewards, producing RewardKindController data with the
		// same skip, first-reward and colour-unlock rules.
		m_rewardKindList = new List<TravelerRewardKindController.RewardData>();
		for (int i = 0; i < collectionAchievementRewards.Count; i++)
		{
			if (0 < collectionAchievementRewards [i].rewards.Count)
			{
				if (collectionAchievementRewards [i].rewards [0] is Drarivan.Models.ItemRewardModel)
				{
					// アイテム報酬
					Drarivan.Models.ItemRewardModel itemReward = (Drarivan.Models.ItemRewardModel)collectionAchievementRewards [i].rewards [0];
					m_rewardKindList.Add (new TravelerRewardKindController.RewardData (TravelerRewardKindController.RewardData.Type.ITEM, collectionAchievementRewards [i].itemCount, (int)itemReward.item, collectionAchievementRewards [i].description, collectionAchievementRewards [i].accepted));
				} else
				{
					// カラー報酬
					Drarivan.Models.TravelerColorRewardModel colorReward = (Drarivan.Models.TravelerColorRewardModel)collectionAchievementRewards [i].rewards [0];
					m_rewardKindList.Add (new TravelerRewardKindController.RewardData (TravelerRewardKindController.RewardData.Type.COLOR, collectionAchievementRewards [i].itemCount, colorReward.travelerColorId, collectionAchievementRewards [i].description, collectionAchievementRewards [i].accepted));
					if (collectionAchievementRewards [i].accepted)
					{
						if (!(TravelerController.GetInstance ().GetUnlockedColor ().Contains (colorReward.travelerColorId)))
						{
							TravelerController.GetInstance ().UnlockCharaColor (colorReward.travelerColorId);
						}
					}
				}
			}
		}
		
		// Each controller gets its list before Initialize and is then placed at the current shared
		// scroll offset.
		m_hintController.SetRewardList(m_rewardList);
		m_hintController.Initialize(this);
		m_hintController.UpdateScrollPos(m_scrollPosY);

		m_rewardKindController.SetRewardList (m_rewardKindList);
		m_rewardKindController.Initialize (this);
		m_rewardKindController.UpdateScrollPos (m_scrollPosY);

		// The total tab starts visible and the kind tab hidden, with the signs styled to match.
		m_listType = Type.TOTAL;
		m_hintController.gameObject.SetActive (true);
		m_rewardKindController.gameObject.SetActive (false);

		SetSign (m_totalRoot, m_totalSign, true);
		SetSign (m_kindRoot, m_kindSign, false);
	}
	#endregion

	#region ButtonMethods
	/// <summary>
	/// ボタンが押された時
	/// </summary>
	protected override void OnPressed(ButtonManager btn)
	{
		// Button 10 picks the total tab and button 11 the kind tab; pressing the tab already shown
		// changes nothing, and every other button number closes the dialog.
		if (btn.ButtonNo == 10)
		{
			if (m_listType != Type.TOTAL)
			{
				m_listType = Type.TOTAL;
				m_hintController.gameObject.SetActive (true);
				m_rewardKindController.gameObject.SetActive (false);
				SetSign (m_totalRoot, m_totalSign, true);
				SetSign (m_kindRoot, m_kindSign, false);
			}
			return;
		}
		if (btn.ButtonNo == 11)
		{
			if (m_listType != Type.KIND)
			{
				m_listType = Type.KIND;
				m_hintController.gameObject.SetActive (false);
				m_rewardKindController.gameObject.SetActive (true);
				SetSign (m_totalRoot, m_totalSign, false);
				SetSign (m_kindRoot, m_kindSign, true);
			}
			return;
		}

		Close(() =>
		{
			// The parent's scrolling is turned back on only after Close finishes.
			m_parent.SetActiveScroll(true);
		});
	}

	/// <summary>
	/// サインON/OFF
	/// </summary>
	private void SetSign(Transform root, exSprite[] sprites, bool isEnable)
	{
		// An inactive sign root shrinks to 0.9 in x and y and keeps z at 1; the active one returns
		// to full scale.
		root.localScale = isEnable ? Vector3.one : new Vector3(0.9f, 0.9f, 1f);
		foreach (exSprite s in sprites)
		{
			s.color = isEnable ? Color.white : s_disableColor;
		}
	}
	#endregion

	#region TotalRewardsController
	public override void AddScroll(Vector3 v)
	{
		// A list small enough to fit ignores scrolling, that is 8 or fewer total entries or 2 or
		// fewer kind entries; for example, 5 total rewards leaves m_scrollPosY unchanged.
		if ((m_listType == Type.TOTAL && m_rewardList.Count <= 8) ||
			(m_listType == Type.KIND && m_rewardKindList.Count <= 2))
		{
			return;
		}

		// A move below zero clamps to 0, for example a position of 10 with v.y of -15 gives 0;
		// otherwise the active controller's CheckScroll bounds the new value.
		if (m_scrollPosY + v.y < 0f)
		{
			m_scrollPosY = 0f;
		}
		else
		{
			if (m_listType == Type.TOTAL)
			{
				m_scrollPosY = m_hintController.CheckScroll(m_scrollPosY + v.y);
			}
			else if (m_listType == Type.KIND)
			{
				m_scrollPosY = m_rewardKindController.CheckScroll (m_scrollPosY + v.y);
			}
		}

		// Only the visible controller is repositioned; the hidden one keeps its last position.
		if (m_listType == Type.TOTAL)
		{
			m_hintController.UpdateScrollPos(m_scrollPosY);
		}
		else if (m_listType == Type.KIND)
		{
			m_rewardKindController.UpdateScrollPos (m_scrollPosY);
		}
	}
	#endregion
}
