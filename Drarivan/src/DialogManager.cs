/*
 * Tracks which dialog is in front and keeps a stack of the dialogs behind it, so that closing one
 * can bring the previous one back; it also sets the depth (z) of the shared currency UI and the
 * background to match. Open records the current front dialog: it is pushed onto the stack if it is
 * stack-enabled, and otherwise only moved back. StartOpenDialog then places the new front dialog
 * at a depth set by how deep the stack is, and pulls the currency UI just in front of it.
 * StartCloseDialog works from the top of the stack, which it reads without removing, and
 * FinishCloseDialog then pops that top entry to make it the front dialog, so the two must be
 * called in that order. Update keeps looking for the currency UI transforms under the "UI" object
 * until it has them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ダイアログの切り替え時に全てのダイアログの親オブジェクトで参照できるパネルコントローラ
/// </summary>
public class DialogManager : Singleton<DialogManager>
{
	public DialogManager() { }

	///   <summary>
	///  スタックを使うと全てのダイアログが破棄された場合ゲーム内のプレハブまで綺麗サッパリ破棄される挙動になるため
	/// スタックへのダイアログの保持は参照のみを保持する形をとる
	/// メソッド：OpenはスタックにPushするメソッドではなく直前のダイアログを参照に登録するメソッドとした
	/// </summary>
	private Stack<DialogBase> m_StackPanelManager = new Stack<DialogBase>();
	/// <summary>
	/// 最前面に表示している　今開いている表示しているパネルアニメーション専用メソッド
	/// </summary>
	public DialogBase ForefrontPanel { get { return m_ForefrontPanel; } set { m_ForefrontPanel = value; } }

	/// <summary>
	/// 初期化処理を行います。
	/// </summary>
	protected override void Initialize()
	{
		/* No Code */
	}

	/// <summary>
	/// These stay null until Update finds them under the "UI" object. Until then, the methods that
	/// check Ruby, Coin and CatCoin for null leave the currency UI where it is.
	/// </summary>
	private Transform m_RubyPrefab = null;
	private Transform m_CoinPrefab = null;
	private Transform m_CatCoinPrefab = null;
	private Transform m_SpecialPointPrefab = null;
	private Transform m_EventCurrencyPrefab = null;
	private Transform m_upgradeEventTrans = null;

	/// <summary>
	/// Depth constants. In StartOpenDialog, each stack level adds DIALOG_WEIGHT_Z_ORDER, so a more
	/// negative z is nearer the front. The currency UI sits MONEY_WEIGHT_Z_ORDER beyond the front
	/// dialog, and the *_DEFAULT_* values are the resting depths used when no dialog owns the UI.
	/// </summary>
	private int MONEY_DEFAULT_Z_ORDER = 490;
	private int MONEY_WEIGHT_Z_ORDER = -35;
	private int EVENT_CURRENCY_DEFAULT_Z_ORDER = 455;
	private int EVENT_CURRENCY_Z_ORDER;
	private int DIALOG_DEFAULT_Z_ORDER = -600;
	private int DIALOG_WEIGHT_Z_ORDER = -40;
	private int UPGRADE_EVENT_DEFAULT_Z = 490;
	private int UPGRADE_EVENT_WEIGHT_Z = -155;




	/// <summary>
	/// 最前面に表示しているparentObject（fall through対策）
	/// </summary>
	private DialogBase m_ForefrontPanel = null;
	/// <summary>
	/// 最前面に表示しているパネルがisShowBackを使用しているかフラグ（開閉等で使用するので最終的には１つのフラグに統合する）
	/// </summary>
	private bool m_isShowBack = false;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// ２重にパネルを開かない用の判定メソッド(toolbar対策)
	/// </summary>
	/// <returns>The forefront.</returns>
	/// <param name="manager">Manager.</param>
	public bool IsForefront(DialogBase manager)
	{
		// Compares by reference, so a different instance that shares the same name is not treated
		// as the front dialog.
		return manager == m_ForefrontPanel;
	}

	/// <summary>
	/// ２重にパネルを開かない用の判定メソッド(toolbar対策)
	/// </summary>
	/// <returns>The forefront.</returns>
	/// <param name="dialogName">Dialog name.</param>
	public bool IsForefront(string dialogName)
	{
		// With no front dialog this returns false. Otherwise it compares the GameObject name
		// exactly.
		if (m_ForefrontPanel == null) return false;
		return dialogName == m_ForefrontPanel.name;
	}

	/// <summary>
	/// ダブル起動一筆防止が出来る
	/// </summary>
	/// <returns>The showing dialog.</returns>
	public bool IsShowingDialog()
	{
		return m_ForefrontPanel != null;
	}

	/// <summary>
	/// ２重にパネルに入らないように、フォーカス and スタックを見て ダイアログが開かれてるのを確認する。
	/// </summary>
	/// <returns><c>true</c> if this instance is dialog showing fore and stack the specified manager; otherwise, <c>false</c>.</returns>
	/// <param name="manager">Manager.</param>
	public bool IsDialogShowingForeAndStack(DialogBase manager)
	{
		// Open only ever pushes the previous front dialog, so the current front dialog is not on
		// the stack; both checks are needed to find a dialog anywhere.
		return IsForefront(manager) || HasOpenedDialog(manager);
	}

	public bool IsDialogShowingForeAndStack(string manager)
	{
		return IsForefront(manager) || HasOpenedDialog(manager);
	}
	/// <summary>
	/// フォーカス確認済みなので、１つのダイアログ以上以下を確認出来れば良しスタックを見て ダイアログが開かれてるのを確認する。
	/// </summary>
	/// <returns><c>true</c> if this instance has openedDialog the specified manager; otherwise, <c>false</c>.</returns>
	/// <param name="manager">Manager.</param>
	public bool HasOpenedDialog(DialogBase manager)
	{
		// Linear search of the stack by reference.
		return m_StackPanelManager.Contains(manager);

	}

	/// <summary>
	/// スタックを全て消す
	/// </summary>
	public void ClearStack()
	{
		// Leaves m_ForefrontPanel set. ResetStaticValues clears both the stack and the front
		// dialog.
		m_StackPanelManager.Clear();
	}

	public void ResetStaticValues()
	{
		m_StackPanelManager.Clear();

		// 遷移前にForegroundCameraの下にオブジェクトが重複しているのを解消するために追加
		m_ForefrontPanel = null;
	}

	/// <summary>
	/// ２重にパネルを開かない用の判定メソッド(toolbar対策用)
	/// </summary>
	/// <returns><c>true</c> if this instance has openedDialog the specified name; otherwise, <c>false</c>.</returns>
	/// <param name="name">Name.</param>
	public bool HasOpenedDialog(string name)
	{
		// Returns true for the first stacked dialog whose GameObject name matches. An empty stack
		// returns false.
		foreach (DialogBase panel in m_StackPanelManager)
		{
			if (panel.name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ２重にパネルに入らないように、フォーカス and スタックを見て ダイアログが開かれてるのを確認する。
	/// </summary>
	/// <returns><c>true</c> if this instance is dialog showing fore and stack the specified name; otherwise, <c>false</c>.</returns>
	/// <param name="name">Name.</param>
	public bool IsDialogShowingForefrontAndStack(string name)
	{
		return IsForefront(name) || HasOpenedDialog(name);
	}

	/// <summary>
	/// 画面にダイアログを開いた時に使用するメソッド
	/// 直前までに表示してたダイアログを登録する
	/// </summary>
	/// <param name="nextOpenPanel">next open panel.</param>
	public void Open(DialogBase nextOpenPanel)
	{
		// 最前面にダイアログが表示している　！= NULL
		if (m_ForefrontPanel != null && m_ForefrontPanel != nextOpenPanel)
		{
			//ボタン等と違いスマホの戻るボタンの実装のためにパネルを全て管理する
			//最前面に表示しているダイアログの参照が登録されていなければプッシュする
			if (m_ForefrontPanel.IsPanelStackEnable)
			{
				// The Contains check keeps a dialog from being pushed twice when the same panel
				// becomes the front dialog again.
				if (!m_StackPanelManager.Contains(m_ForefrontPanel))
				{
					m_StackPanelManager.Push(m_ForefrontPanel);
				}
			}
			else  //toolbar対策
			{
				// A dialog that is not stack-enabled is not tracked at all. Its local z is moved
				// by one level away from the front (the opposite of the stack step), for example
				// from -600 to -560, so the new dialog draws over it.
				m_ForefrontPanel.transform.localPosition -= UnityEngine.Vector3.forward * DIALOG_WEIGHT_Z_ORDER;
			}
		}
		//最前面のダイアログを登録する
		m_ForefrontPanel = nextOpenPanel;
	}

	/// <summary>
	/// ダイアログと次のアニメーションのダイアログの参照を置き換える
	/// 残ってる問題の対応
	/// </summary>
	/// <param name="nextOpenPanel">next open panel.</param>
	public void ReplaceOpen(DialogBase nextOpenPanel)
	{
		// Swaps the front dialog without pushing or moving the old one. The old front dialog is
		// then neither on the stack nor restored by FinishCloseDialog.
		m_ForefrontPanel = nextOpenPanel;
	}





	/// <summary>
	/// Starts the open dialog.
	/// </summary>
	/// <param name="isPriceVisible">If set to <c>true</c> is price visible.</param>
	/// <param name="isBackgroundVisible">If set to <c>true</c> is background visible.</param>
	public void StartOpenDialog(bool isPriceVisible, bool isBackgroundVisible, bool isShowBack)
	{
		// Expects Open to have set m_ForefrontPanel first, since this reads it at once. Tutorial
		// dialogs skip all depth and background handling.
		if (!m_ForefrontPanel.m_TutorialFlag)
		{
			// Sets the world z from the stack depth: with 0 dialogs stacked z is -600, with 2 it
			// is -600 + 2 × -40 = -680, so each dialog sits in front of the ones behind it.
			m_ForefrontPanel.transform.position = new UnityEngine.Vector3(
				m_ForefrontPanel.transform.position.x,
				m_ForefrontPanel.transform.position.y,
				DIALOG_DEFAULT_Z_ORDER + m_StackPanelManager.Count * DIALOG_WEIGHT_Z_ORDER);

			if (isBackgroundVisible == true)
			{
				// ForefrontPanel on the singleton is this same m_ForefrontPanel, which was just
				// set by Open.
				BackGroundAnimation.sInstance.Reposition(Singleton<DialogManager>.I.ForefrontPanel);
				BackGroundAnimation.sInstance.ClearColor();
				BackGroundAnimation.sInstance.SetBg(isBackgroundVisible, true);
			}

			// Saved so that StartCloseDialog knows whether the background has to follow the
			// previous dialog or be hidden.
			m_isShowBack = isBackgroundVisible;

			// 共通UIが出す場合
			// 細かい注意　NGUI上座標は下がマイナス方向　
			if (isPriceVisible == true && m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null)
			{
				// The currency UI is placed at the front dialog's local z plus -35, for example
				// -680 becomes -715, which puts it just in front of the dialog.
				m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
				m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
				m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

				if (m_SpecialPointPrefab != null)
				{
					// The special point UI uses a fixed small offset of -0.5 here, rather than the
					// money offset.
					m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + -0.5f);
				}

				#region event
				if(EventController.IsPKidsCoinTradeEnable())
				{
					m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
				}
				#endregion event

				if (EventController.sInstance.IsUpgradeEvent())
				{
					// The upgrade-event UI gets a fixed z, not one relative to the dialog.
					m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_WEIGHT_Z);
				}
			}
		}
	}

	/// <summary>
	/// Starts the close dialog.
	/// </summary>
	public void StartCloseDialog()
	{
		// Tutorial dialogs again leave all depths alone.
		if (!m_ForefrontPanel.m_TutorialFlag)
		{
			// 現在開いているストップシスできいているスタックの確認
			if (m_StackPanelManager.Count > 0)
			{
				// Peek does not remove the dialog; FinishCloseDialog pops it later. The background
				// moves to this dialog only when the closing dialog had turned the background on.
				DialogBase previousDialog = m_StackPanelManager.Peek();

				if (m_isShowBack == true)
				{
					// スタックで状態管理
					BackGroundAnimation.sInstance.Reposition(previousDialog);
				}

				// 共通UIが出す場合
				if (m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null)
				{
					// アニメションで必要 ダイアログが開いた時にガシャを表示
					m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					// Every currency UI first goes back to its resting depth. The loop below then
					// pulls it forward again only if some stacked dialog shows money.
					m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);

					if (m_SpecialPointPrefab != null)
					{
						m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					}

					#region event
					if(EventController.IsPKidsCoinTradeEnable())
					{
						m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, EVENT_CURRENCY_DEFAULT_Z_ORDER);
					}
					#endregion event

					if (EventController.sInstance.IsUpgradeEvent()) {
						m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_DEFAULT_Z);
					}


					// スタックしているダイアログを全確認
					foreach (DialogBase dialog in m_StackPanelManager)
					{
						// A Stack enumerates from the most recently pushed entry, so the dialog
						// nearest the top that shows money gets the currency UI, and break stops
						// at that one. If no stacked dialog shows money, the UI stays at its
						// resting depths.
						if (dialog.IsMoneyEnable())
						{
							m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
							m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
							m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

							if (m_SpecialPointPrefab != null)
							{
								m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
							}

							#region event
							if(EventController.IsPKidsCoinTradeEnable())
							{
								m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, dialog.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
							}
							#endregion event
							if (EventController.sInstance.IsUpgradeEvent()) {
								m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_WEIGHT_Z);
							}
							break;
						}
					}
				}
			}
			else
			{
				// ない場合は初回表示のルビー
				// アニメションで必要 ダイアログが開いた時にガシャを表示
				if (m_isShowBack == true)
				{
					// スタック最後の場合
					BackGroundAnimation.sInstance.ResetPosition();
					// The stack is empty, so closing this dialog leaves no dialog showing; the
					// background is reset and hidden.
					BackGroundAnimation.sInstance.SetBg(false, true);
				}

				if (m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null)
				{
					// 最初の状態に戻す
					m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);

					if (m_SpecialPointPrefab != null)
					{
						m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					}

					#region event
					if(EventController.IsPKidsCoinTradeEnable())
					{
						m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, EVENT_CURRENCY_DEFAULT_Z_ORDER);
					}
					#endregion event

					if (EventController.sInstance.IsUpgradeEvent()) {
						m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_DEFAULT_Z);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the active false from animation.
	/// </summary>
	public void FinishCloseDialog()
	{
		// 最前面に送りたいオブジェクトを非アクティブにしてるので現在の最前面から除去
		m_ForefrontPanel = null;

		// The front dialog has already been cleared. If nothing is stacked, it stays null and
		// IsShowingDialog returns false.
		if (m_StackPanelManager.Count > 0)
		{
			// Touch input is turned off here while the stacked dialog is restored as the front
			// dialog.
			TouchController.m_TouchableFlag = false;

			// 迷っていたが直感で取りあえず持って下がった方がパフォーマンスが良い。
			// 必要な時に参照を取るどうしてもダメならntguiの参照を再度持つ必要がある
			m_ForefrontPanel = m_StackPanelManager.Pop();

			// 日付変更を跨いだ場合のみログインボーナスの立ち絵が表示されないケースがある
			if(m_ForefrontPanel.name == "DialogLoginBonus"){
				// Only the dialog with this exact name is forced back into the OPENED state when
				// it returns to the front.
				m_ForefrontPanel.SetState(PanelState.OPENED);
			}

			// 後で使用する、現在の最前面のダイアログが、背景を持つか確認する必要がある為
			// 実行順が開いてからアクティブ切り替えられなくする必要がある fall through対策
			// 基本的Activeをfall throughに注視して使用しない方向にした
		}
	}



	/// <summary>
	/// RepositionMoneyUIs the specified isVisible.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	public void RepositionMoneyUI(bool isVisible)
	{
		// Without the three main currency transforms (which are not yet cached) this does nothing.
		if (m_RubyPrefab == null || m_CoinPrefab == null || m_CatCoinPrefab == null)
		{
			return;
		}

		if (isVisible == true)
		{
			// Same placement as StartOpenDialog: the current front dialog's local z plus -35. This
			// needs m_ForefrontPanel to be set.
			m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
			m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
			m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

			if (m_SpecialPointPrefab != null)
			{
				m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
			}

			#region event
			if(EventController.IsPKidsCoinTradeEnable())
			{
				m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
			}
			#endregion event

			if (EventController.sInstance.IsUpgradeEvent()) {
				m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_WEIGHT_Z);
			}
		}
		else
		{
			// Puts the currency UI back at its resting depths, independent of any dialog.
			m_RubyPrefab.localPosition = new UnityEngine.Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
			m_CoinPrefab.localPosition = new UnityEngine.Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
			m_CatCoinPrefab.localPosition = new UnityEngine.Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);

			if (m_SpecialPointPrefab != null)
			{
				m_SpecialPointPrefab.localPosition = new UnityEngine.Vector3(m_SpecialPointPrefab.localPosition.x, m_SpecialPointPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
			}

			#region event
			if(EventController.IsPKidsCoinTradeEnable())
			{
				m_EventCurrencyPrefab.localPosition = new UnityEngine.Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, EVENT_CURRENCY_DEFAULT_Z_ORDER);
			}
			#endregion event

			if (EventController.sInstance.IsUpgradeEvent()) {
				m_upgradeEventTrans.localPosition = new UnityEngine.Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_DEFAULT_Z);
			}

		}
	}

	/// <summary>
	/// Debug snapshot of the stack, rebuilt only when the count changes, so replacing one entry
	/// while keeping the same count does not refresh it.
	/// </summary>
	private int ___StackCount = 0;
	private DialogBase[] ___Stack = null;
	// DebugTextTrackerターゲットに登録したデバッグ出力用 ------------------------------------------
	private void Update()
	{
		// スタックに積まれているダイアログを出力
		if (___StackCount != m_StackPanelManager.Count)
		{
			___StackCount = m_StackPanelManager.Count;

			// ToArray lists the top of the stack first, in the same order as enumeration.
			___Stack = m_StackPanelManager.ToArray();
		}

		// 下の共通ＵＩをキャッシュしなおす
		if (m_RubyPrefab == null ||
			m_CoinPrefab == null ||
			m_CatCoinPrefab == null ||
			m_EventCurrencyPrefab == null
			)
		{
			// GameObject.Find runs every frame until all four cached transforms are non-null.
			// m_upgradeEventTrans is refreshed here as well but is not part of that condition.
			UnityEngine.GameObject ui = UnityEngine.GameObject.Find("UI");
			if (ui != null)
			{
				m_RubyPrefab = ui.transform.Find("DefaultUI/Ruby").transform;
				m_CoinPrefab = ui.transform.Find("DefaultUI/Money").transform;
				m_CatCoinPrefab = ui.transform.Find("DefaultUI/CatCoin").transform;
				m_EventCurrencyPrefab = ui.transform.Find("DefaultUI/EventCurrency").transform;
				m_upgradeEventTrans = ui.transform.Find("DefaultUI/UIUpgradeEvent").transform;

				// The facility point UI is optional: m_SpecialPointPrefab is set only when this
				// child exists, and the methods above check it for null.
				UnityEngine.Transform trans_FacilityPoint = ui.transform.Find("DefaultUI/EventFacilityPoint");
				if(trans_FacilityPoint != null)
					m_SpecialPointPrefab = trans_FacilityPoint;
			}
		}

	}
}
