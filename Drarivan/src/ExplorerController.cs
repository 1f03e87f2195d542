/*
 * Scene singleton for the explorer feature. It shows the explorer locater once the function is
 * unlocked, and switches between the broken cave and the working cave according to the broken
 * cave's extension state. Save data passes through it: expedition state is restored into and read
 * back from ExplorerManager, and the broken cave's extension state is handled the same way. It
 * also runs the ruby lottery request, whose outcome is kept in static fields that callers poll
 * through the static getters.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplorerController : MonoBehaviour
{
	private const FunctionType m_MyFunctionType = FunctionType.EXPLORER;

	/// <summary>
	/// Assigned in Awake, so it holds whichever instance woke most recently.
	/// </summary>
	public static ExplorerController sInstance = null;

	[SerializeField]
	private GameObject m_ExplorerLocater;

	[SerializeField]
	private GameObject m_ExplorerCave;

	[SerializeField]
	private ExtendBuildingObject m_BrokenExplorerCave;

	[SerializeField]
	private ExplorerManager m_ExplorerManager;

	/// <summary>
	/// The three static fields below are reset by sendExploringRubyRequest and filled by its
	/// callbacks. Callers should wait for GetRequestFinished to return true before they read the
	/// result and the count.
	/// </summary>
	private static bool m_GetRuby = false;

	private static int m_GetRubyCount = 0;

	private static bool m_RequestFinished = false;

	private ExplorerController()
	{
	}

	private void Awake()
	{
		sInstance = this;
	}

	private void UnlockExplorer()
	{
		m_ExplorerLocater.SetActive(true);
	}

	public void OnFunctionInfoLoaded()
	{
		// Unlocks when the function is known unlocked, or marks it unlocked if the prefs accessor
		// already has it.
		if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER))
		{
			UnlockExplorer();
		}
		else if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.EXPLORER))
		{
			FunctionController.I.AddUnlockedFunction(FunctionType.EXPLORER);
			UnlockExplorer();
		}
	}

	/// <summary>
	/// For a friend's map the unlock comes from the prefs accessor alone, and it is not recorded in
	/// FunctionController.
	/// </summary>
	public void OnFriendFunctionInfoLoaded()
	{
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.EXPLORER))
		{
			UnlockExplorer();
		}
	}

	public static void SetLetteryRubyResult(bool result)
	{
		m_GetRuby = result;
	}

	public static bool GetLotteryRubyResult()
	{
		return m_GetRuby;
	}

	public static int GetLotteryRubyCount()
	{
		return m_GetRubyCount;
	}

	public static bool GetRequestFinished()
	{
		return m_RequestFinished;
	}

	public static Transform GetScoopFactory()
	{
		// Found by hierarchy path from the object named "Game", so renaming any object along that
		// path breaks the lookup.
		return GameObject.Find("Game").transform.FindChild("ExplorerLocater/ExplorerCave/SCOOPFACTORY");
	}

	/// <summary>
	/// The broken cave's extension state decides which cave is active: extended shows the working
	/// cave, and not extended shows the broken one.
	/// </summary>
	public void SetSaveDataToBroken(long startTime, bool hasExtended)
	{
		m_BrokenExplorerCave.SetSaveData(startTime, hasExtended, true);
		if (hasExtended)
		{
			UnlockExploring();
		}
		else
		{
			LockExploring();
		}
	}

	public ExplorerModel.BrokenInfo GetBrokenInfo()
	{
		ExplorerModel.BrokenInfo brokenInfo = new ExplorerModel.BrokenInfo();
		// The start time is stored as a string for the save model.
		brokenInfo.extendStartTime = m_BrokenExplorerCave.GetExtendStartTime().ToString();
		brokenInfo.hasExtended = m_BrokenExplorerCave.HasExtended();
		return brokenInfo;
	}

	public void LockExploring()
	{
		m_BrokenExplorerCave.gameObject.SetActive(true);
		m_ExplorerCave.gameObject.SetActive(false);
	}

	public void UnlockExploring()
	{
		m_BrokenExplorerCave.gameObject.SetActive(false);
		m_ExplorerCave.gameObject.SetActive(true);
	}

	public bool HasExtended()
	{
		return m_BrokenExplorerCave.HasExtended();
	}

	public void SetSaveDataToExploring(string item, string time, List<string> deliverables, bool isExploring)
	{
		// Null, empty or NONE means no saved expedition, so nothing is restored.
		if (string.IsNullOrEmpty(item) || ItemList.NONE.ToString() == item)
		{
			return;
		}
		m_ExplorerManager.m_ExplorerItem = GameController.GetItemNameByName(item);
		m_ExplorerManager.m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerManager.m_ExplorerItem);
		// Throws if the saved time is not a valid long.
		m_ExplorerManager.m_StartExplorerTime = long.Parse(time);
		foreach (string deliverable in deliverables)
		{
			// Deliverables are appended to the existing list; calling this twice duplicates them.
			m_ExplorerManager.m_DeliverableItems.Add(GameController.GetItemNameByName(deliverable));
		}
		// Saved deliverables mean the previous expedition is complete and should be finished.
		if (m_ExplorerManager.m_DeliverableItems.Count != 0)
		{
			m_ExplorerManager.FinishExploring();
		}
		if (isExploring)
		{
			// The cat is resumed and assigned before Exploring runs, so Exploring already has
			// m_Cat set.
			m_ExplorerManager.m_Cat = CatController.ResumeExplorer(m_ExplorerManager);
			m_ExplorerManager.Exploring();
		}
	}

	public ExplorerModel.ExploringInfo GetExploringInfo()
	{
		ExplorerModel.ExploringInfo exploringInfo = new ExplorerModel.ExploringInfo();
		exploringInfo.item = m_ExplorerManager.m_ExplorerItem.ToString();
		exploringInfo.time = m_ExplorerManager.m_StartExplorerTime.ToString();
		foreach (ItemList deliverableItem in m_ExplorerManager.m_DeliverableItems)
		{
			exploringInfo.deliverables.Add(deliverableItem.ToString());
		}
		// isExploring is set only in the EXPLORING state; any other state leaves the model's
		// default value.
		if (m_ExplorerManager.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING)
		{
			exploringInfo.isExploring = true;
		}
		return exploringInfo;
	}

	/// <summary>
	/// The results are cleared before sending, so a poller cannot read an earlier win while this
	/// request is still pending.
	/// </summary>
	public void sendExploringRubyRequest()
	{
		SetLetteryRubyResult(false);
		m_RequestFinished = false;
		m_GetRubyCount = 0;
		Singleton<HTTPRequest2>.I.RequestAPI<ExplorerRubyLotteryModel>("/explorer/rubylottery", delegate(ExplorerRubyLotteryModel result)
		{
			if (result != null)
			{
				Debug.Log("[exploringRuby]" + result.IS_WIN);
				Debug.Log("[exploringRubyCount]" + result.RUBY_COUNT);
				SetLetteryRubyResult(result.IS_WIN);
				// m_RequestFinished is set on success, null reply and network error alike, so
				// pollers always end.
				m_RequestFinished = true;
				if (result.IS_WIN)
				{
					// The ruby count is kept only on a win; a loss stores 0.
					m_GetRubyCount = result.RUBY_COUNT;
				}
				else
				{
					m_GetRubyCount = 0;
				}
			}
			else
			{
				SetLetteryRubyResult(false);
				m_RequestFinished = true;
				m_GetRubyCount = 0;
			}
			// The connecting panel flag is turned back on at the end of both outcomes.
			SetConnectionIcon(true);
		}, delegate
		{
			Debug.Log("[exploringRuby]network error");
			SetLetteryRubyResult(false);
			m_RequestFinished = true;
			m_GetRubyCount = 0;
			SetConnectionIcon(true);
		});
	}

	private void SetConnectionIcon(bool flag)
	{
		// The flag is written straight to WebRequest and controls whether its connecting panel may
		// be shown.
		WebRequest.sInstance.m_VisibleConnectingPanel = flag;
	}
}
