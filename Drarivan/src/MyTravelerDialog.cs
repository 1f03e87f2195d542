/*
 * Runs the traveler cat's dialog as pages switched by State: the menu, the departure time choice,
 * the custom menu, and the accessory and color lists. Initialize loads the saved head, body and
 * color from TravelerController. The Set methods only dress the cat on screen, while the Save
 * methods also write to the controller. Departure sends the saved outfit to the server and starts
 * the trip once it succeeds. m_onComplete runs once when closing starts, and m_afterClose once
 * closing has finished.
 */
using System;
using UnityEngine;

/// <summary>
/// 自分のトラベニャーのダイアログ。メニューから出かける時間の選択と、アクセサリー・色の着せ替えに進む。
/// 着せ替えはその場のネコに見せ、保存したものを持って出発する。
/// </summary>
public class MyTravelerDialog : DialogBase
{
	public enum State
	{
		MENU,
		SELECT_TIME,
		CUSTOM,
		SELECT_ACC,
		SELECT_COL,
	}

	[SerializeField] private TravelerDialogMenu m_menu;
	[SerializeField] private TravelerDialogSetTime m_setTime;
	[SerializeField] private TravelerDialogCustomMenu m_customMenu;
	[SerializeField] private TravelerDialogCustomAcc m_customAcc;
	[SerializeField] private TravelerDialogCustomCol m_customCol;

	/// <summary>
	/// Marks an empty accessory slot; ToID maps it to -1 and ToItem to ItemList.NONE.
	/// </summary>
	private const string NONE_NAME = "NONE";

	private Character m_chara;
	private Action m_onComplete;
	private State m_state;
	/// <summary>
	/// ItemList names as text, or NONE_NAME when the slot is empty.
	/// </summary>
	private string m_headName = NONE_NAME;
	private string m_bodyName = NONE_NAME;
	private Color m_color;
	private bool m_isRequesting;
	private Action m_afterClose;

	public void Initialize(Character _chara, Action _onComplete)
	{
		m_chara = _chara;
		m_onComplete = _onComplete;
		m_afterClose = null;
		m_isRequesting = false;

		TravelerController ctrl = EL_Singleton<TravelerController>.GetInstance();
		m_headName = ToName(ctrl.GetAccessoryHeadID());
		m_bodyName = ToName(ctrl.GetAccessoryBodyID());
		m_color = ctrl.GetCharaColor();
		m_menu.SetLikeCount(ctrl.GetLikeCount());
		ChangeState(State.MENU);
	}

	//======================================================
	// 画面の切り替え
	//======================================================

	public void ChangeState(State _state)
	{
		m_state = _state;
		// Every page is hidden first, so only the requested page stays active.
		foreach (TravelerDialogBase page in new TravelerDialogBase[] { m_menu, m_setTime, m_customMenu, m_customAcc, m_customCol })
		{
			page.gameObject.SetActive(false);
		}
		TravelerDialogBase current = GetPage(_state);
		current.gameObject.SetActive(true);
		current.Initialize();
		current.Open();
	}

	/// <summary>
	/// ひとつ前の画面へ戻る。メニューなら閉じる。
	/// </summary>
	public void BackPage(ButtonManager btn)
	{
		if (m_state == State.MENU)
		{
			UIController.CloseDialog(name);
			return;
		}
		// The accessory and color pages go back to the custom menu, and the time and custom pages
		// go back to the menu. The next page opens only after the current page's close animation
		// calls back.
		State back = (m_state == State.SELECT_ACC || m_state == State.SELECT_COL) ? State.CUSTOM : State.MENU;
		TravelerDialogBase current = GetPage(m_state);
		current.Close(() => ChangeState(back));
	}

	/// <summary>
	/// 閉じ終わってから action を実行する
	/// </summary>
	public void CloseAndAction(Action _action)
	{
		m_afterClose = _action;
		UIController.CloseDialog(name);
	}

	private TravelerDialogBase GetPage(State _state)
	{
		switch (_state)
		{
			case State.SELECT_TIME:	return m_setTime;
			case State.CUSTOM:		return m_customMenu;
			case State.SELECT_ACC:	return m_customAcc;
			case State.SELECT_COL:	return m_customCol;
		}
		// MENU and any value not listed fall through to the menu page.
		return m_menu;
	}

	//======================================================
	// 着せ替え
	//======================================================

	public string GetHeadName()
	{
		return m_headName;
	}

	public string GetBodyName()
	{
		return m_bodyName;
	}

	public Color GetColor()
	{
		return m_color;
	}

	/// <summary>
	/// ネコに着せて見せるだけ(保存はしない)
	/// </summary>
	public void SetAccessory(string _headName, string _bodyName)
	{
		CharacterAccessoryManager acc = m_chara.GetComponent<CharacterAccessoryManager>();
		if (acc == null)
		{
			return;
		}
		// Both slots are cleared first, so NONE_NAME empties a slot and switching items never
		// leaves the old one on.
		acc.UnsetHead();
		acc.UnsetBody();
		if (_headName != NONE_NAME)
		{
			acc.SetWearAccessory(_headName);
		}
		if (_bodyName != NONE_NAME)
		{
			acc.SetWearAccessory(_bodyName);
		}
	}

	public void SaveAccessory(string _headName, string _bodyName)
	{
		m_headName = _headName;
		m_bodyName = _bodyName;
		TravelerController ctrl = EL_Singleton<TravelerController>.GetInstance();
		ctrl.SetAccessoryHeadID(ToID(_headName));
		ctrl.SetAccessoryBodyID(ToID(_bodyName));
		SetAccessory(_headName, _bodyName);
	}

	public void SetColor(Color _color)
	{
		m_chara.charaColor = _color;
		m_chara.UpdateColor(false);
	}

	public void SaveColor(Color _color)
	{
		m_color = _color;
		EL_Singleton<TravelerController>.GetInstance().SetCharaColor(_color);
		SetColor(_color);
	}

	//======================================================
	// 出発
	//======================================================

	/// <summary>
	/// 保存した格好で time 秒の旅に出る
	/// </summary>
	public void Departure(int time)
	{
		// Repeated presses are ignored while a request is pending. Both the success and the error
		// path clear the flag, so a retry is possible after an error.
		if (m_isRequesting)
		{
			return;
		}
		m_isRequesting = true;
		WebRequest.sInstance.ReqTravelerDeparture(time, ToItem(m_headName), ToItem(m_bodyName), m_color,
			new APISuccess<Drarivan.Models.Null>(result =>
			{
				m_isRequesting = false;
				// The local trip starts only after the server has accepted the departure.
				EL_Singleton<TravelerController>.GetInstance().Depart(time);
				UIController.CloseDialog(name);
			}),
			new Action<Drarivan.Error>(error =>
			{
				m_isRequesting = false;
				UIController.OpenErrorDialogByNetwork(error, null);
			}));
	}

	private static string ToName(int id)
	{
		// A negative id means no accessory; for example, -1 gives "NONE".
		return id < 0 ? NONE_NAME : ((ItemList)id).ToString();
	}

	private static ItemList ToItem(string name)
	{
		// Enum.Parse throws if the name is not an ItemList member.
		return name == NONE_NAME ? ItemList.NONE : (ItemList)Enum.Parse(typeof(ItemList), name);
	}

	private static int ToID(string name)
	{
		// Mirrors ToName: "NONE" becomes -1, and any other name becomes its ItemList value.
		return name == NONE_NAME ? -1 : (int)ToItem(name);
	}

	//======================================================
	// DialogBase
	//======================================================

	protected override void Opened()
	{
		this.CheckTouch();
		GetPage(m_state).OnUpdate();
	}

	protected override void OnTouchMove(Vector3 pos, RaycastHit obj)
	{
		// 指の動きと同じ向きにスクロールする
		GetPage(m_state).AddScroll(-m_ScrollTouchDiffPos);
	}

	protected override void StartClose()
	{
		// 閉じ始めたらネコを戻す
		if (m_onComplete != null)
		{
			m_onComplete();
			m_onComplete = null;
		}
	}

	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);
		// Taken and cleared before it runs, so each action set by CloseAndAction runs once.
		Action afterClose = m_afterClose;
		m_afterClose = null;
		if (afterClose != null)
		{
			afterClose();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(name);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
