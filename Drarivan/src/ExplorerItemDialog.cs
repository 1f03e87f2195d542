/*
 * Shows the rewards of a finished exploration. SetItemInfo takes the delivered item list from an
 * ExplorerManager and counts and logs it. It feeds the counts to the point event when one runs,
 * fills one icon slot per item plus a ruby lottery slot, and starts every child animation.
 * StartOpen disables the close button and only FinishEffects enables it again, so rewards are
 * applied only after the effects end. Closing applies coin and ruby rewards for each delivered
 * item; FinishClose then resets the sandbag visuals, hides the object and advances the explorer
 * tutorial if it is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplorerItemDialog : DialogBase
{
	public GameObject	m_OpenSandbag;
	public GameObject	m_CloseSandbag;
	public List<ItemIconSprite>	m_ItemSprites;
	public Transform	m_Crackers;
	public BoxCollider	m_CloseButton;
	public List<TextMeshHelper>	m_ItemCountFonts;
	public List<exSpriteBorder>	m_ItemCountBgs;

	public ItemIconSprite			m_SpecialPresentSprite;
	public TextMeshHelper			m_SpecialPresentCountFont;
	public exSpriteBorder			m_SpecialPresentCountBg;

	/// <summary>
	/// Delivered items, one entry per item, with duplicates allowed. SetItemInfo restores the full
	/// list at its end, so ButtonReleased can walk every entry.
	/// </summary>
	private List<ItemList>	m_Items;
	private int m_ItemCount;
	/// <summary>
	/// Number of delivered items; it sets how many icon slots are filled and selects the sandbag
	/// animation variant.
	/// </summary>
	private	int	m_KeyCount;
    /// <summary>
    /// Delivered items grouped into counts, which are sent to logging and to the point event.
    /// </summary>
    private Dictionary<ItemList, int> m_PopItem;

	protected override void StartOpen()
	{
		m_CloseButton.enabled	= false;
		CloseSandbag();
	}
	protected override void Open()
	{
	}
	protected override void FinishOpen()
	{
	}
	protected override void Opened()
	{
		CheckTouch();
	}
	protected override void StartClose()
	{
	}
	protected override void Close()
	{
	}
	protected override void FinishClose()
	{
		CloseSandbag();
		gameObject.SetActive(false);
		if(!TutorialController.IsTutorialEnd("LetsExplorer")){
			Tutorial_LetsExplorer.OnTapSandbag();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		case "CloseButton":
			// Stays disabled until FinishEffects runs; disabling it again first makes a second tap
			// do nothing.
			if(m_CloseButton.enabled)
			{
				m_CloseButton.enabled	= false;
				foreach(ItemList item in m_Items)
				{
					switch(item)
					{
						case ItemList.COIN:
							// Runs once per COIN entry and adds whatever value SetItemInfo last
							// stored in m_ItemCount.
							PlayerController.AddDummyMoney(m_ItemCount);
							break;
						case ItemList.RUBY:
							WebRequest.sInstance.GetUserData(null, null);
							break;
					}
				}
				UIController.CloseDialog(name);
				HideClackerParticle();
			}
			break;
		}
	}

	public void SetItemInfo(ExplorerManager explorer)
	{
		ResetItem();

		m_Items	= explorer.m_DeliverableItems;
		m_KeyCount	= m_Items.Count;

        // Groups duplicates, e.g. [COIN, RUBY, COIN] gives {COIN: 2, RUBY: 1}.
        m_PopItem = new Dictionary<ItemList, int>();
        foreach (ItemList item in m_Items)
        {
            if (m_PopItem.ContainsKey(item))
            {
                m_PopItem[item] = m_PopItem[item] + 1;
            }
            else
            {
                m_PopItem.Add(item, 1);
            }
        }

        if (m_PopItem != null || explorer.m_ExplorerItem != ItemList.NONE)
        {
            WebRequest.sInstance.sendExplorerActionLog(m_PopItem, explorer.m_ExplorerItem, PlayerController.GetItemCount(explorer.m_ExplorerItem), ExplorerController.GetLotteryRubyCount());
        }

        if (EventController.IsExplorerPointEventEnable())
        {
            // A new event key resets saved progress before any points are added to it.
            if (ExplorerPointEventController.I.IsNewEvent(EventController.EXPLORER_POINT_EVENT.key))
            {
                ExplorerPointEventController.I.Initialize(EventController.EXPLORER_POINT_EVENT.key);
            }

            int addPoint = ExplorerPointEventController.I.ChangeToPoint(m_PopItem);
            WebRequest.sInstance.sendExplorerPointEventActionLog(m_PopItem, addPoint);

            ExplorerPointEventController.I.AddPoint(EventController.EXPLORER_POINT_EVENT.key, addPoint);
            EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());

            // When the added points reach an achievement, the event dialog is requested and the
            // board objects react.
            if (ExplorerPointEventController.I.IsReachToAchievement(addPoint))
            {
                UIController.sInstance.OpenExplorerPointEventDialogRequest();
                EventObjectsController.I.EnableBoardAction();
                EventObjectsController.I.ShowBalloon();
            }
        }


		// Copy kept because the loop below removes items from m_Items.
		List<ItemList> delivered = new List<ItemList>(m_Items);
		for(int k=0; k<m_KeyCount; k++)
		{
			// Takes only the first remaining item, removes it and breaks. The list shrinks by one
			// each pass, so slot k receives the k-th delivered item. The slot lists must hold at
			// least m_KeyCount entries.
			foreach(ItemList item in m_Items)
			{
				m_ItemCount = 1;
				if(m_ItemCount <= 1)
				{
					m_ItemCountBgs[k].gameObject.SetActive(false);
				}
				else
				{
					m_ItemCountBgs[k].gameObject.SetActive(true);
					m_ItemCountFonts[k].SetText(m_ItemCount.ToString());
					// Badge width grows by 20 per digit past two, e.g. a count of 5 gives 100 and
					// 123 gives 140.
					m_ItemCountBgs[k].width = 120f + (m_ItemCount.ToString().Length - 2) * 20f;
				}
				m_ItemSprites[k].GetComponent<exSprite>().color	= Color.white;
				m_ItemSprites[k].SetSprite(item, new Vector2(200f, 200f));
				m_Items.Remove(item);
				
				break;
			}
		}

		m_Items = delivered;

		// The special present slot shows the lottery ruby count, using the same width rule as the
		// item badges.
		m_ItemCount = ExplorerController.GetLotteryRubyCount();
		m_SpecialPresentCountFont.SetText(m_ItemCount.ToString());
		m_SpecialPresentCountBg.width = 120f + (m_ItemCount.ToString().Length - 2) * 20f;
		m_SpecialPresentSprite.GetComponent<exSprite>().color	= Color.white;
		m_SpecialPresentSprite.SetSprite(ItemList.RUBY, new Vector2(220f, 220f));

		StartAnimation(transform);
	}

	public void ResetItem()
	{
		foreach(ItemIconSprite spr in m_ItemSprites)
		{
			spr.transform.localScale	= new Vector3(0f, 0f, 1f);
		}
		m_SpecialPresentSprite.transform.localScale	= new Vector3(0f, 0f, 1f);
	}

	public void FinishEffects()
	{
		m_CloseButton.enabled	= true;
	}

	private void ShowClackerParticle()
	{
		UIController.sInstance.ShowClackerParticle();
	}
	private void HideClackerParticle()
	{
		UIController.sInstance.HideClackerParticle();
	}
	private void OpenSandbag()
	{
		m_OpenSandbag.SetActive(true);
		m_CloseSandbag.SetActive(false);
	}
	private void CloseSandbag()
	{
		m_CloseSandbag.SetActive(true);
		m_OpenSandbag.SetActive(false);
	}

	public void StartAnimation(Transform obj)
	{
		// Walks the hierarchy depth first. Each child whose Animation is not already playing is
		// started, and every child is recursed into whether or not it has an Animation.
		foreach(Transform tf in obj)
		{
			if(tf.GetComponent<Animation>() != null)
			{
				AnimationClip clip	= tf.GetComponent<Animation>().clip;

				if(!tf.GetComponent<Animation>().isPlaying)
				{
					switch(tf.name)
					{
					case    "Sandbag_Open":
						// Plays a variant chosen by the delivered count, e.g. with 3 items it
						// plays the default clip's name followed by "_3".
						tf.GetComponent<Animation>().Play(clip.name + "_" + m_KeyCount.ToString());	// Sandbag_Open_1
						break;
					case "SpecialPresentParent":
						// Plays only when the ruby lottery was won, then clears that result so
						// later calls skip it.
						if(ExplorerController.GetLotteryRubyResult())
						{
							tf.GetComponent<Animation>().Play(clip.name);
							ExplorerController.SetLetteryRubyResult(false);
						}
						break;
					default:
						tf.GetComponent<Animation>().Play(clip.name);
						break;
					}
				}
			}
			
			StartAnimation(tf);
		}
	}


	private void PlayDrumroll()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT );
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
