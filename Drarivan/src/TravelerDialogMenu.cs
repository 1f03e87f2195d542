/*
 * Main traveller menu: it shows the like count, and after its closing animation it moves the
 * parent to departure-time selection (button 0) or customisation (button 1).
 */
using UnityEngine;

/// <summary>
/// トラベラー メインメニュー画面
/// </summary>
public class TravelerDialogMenu : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private MyTravelerDialog m_parent;

	[SerializeField]
	private TextMeshHelper m_likeCountText;
	#endregion


	#region PublicMethods
	public override void Initialize()
	{
	}

	public void SetLikeCount(int cnt)
	{
		// cnt is substituted into the localised TRAVELER_LIKE_COUNT format string.
		m_likeCountText.SetText(string.Format(GameString.GetString("TRAVELER_LIKE_COUNT"), cnt));
	}
	#endregion

	#region ButtonMethods
	/// <summary>
	/// お出かけメニューボタンが押されたとき
	/// </summary>
	protected override void OnPressed(ButtonManager btn)
	{

		if (btn.ButtonNo == 0)
		{
            // The state change and hiding wait for the CloseMenu callback, so they happen after
            // the menu has closed.
            base.StartCoroutine(base.CloseMenu(MENU_TIME, delegate
            {
                this.m_parent.ChangeState(MyTravelerDialog.State.SELECT_TIME);
                base.gameObject.SetActive(false);
            }));
		}

		if(btn.ButtonNo == 1)
		{
            base.StartCoroutine(base.CloseMenu(MENU_TIME, delegate
            {
                this.m_parent.ChangeState(MyTravelerDialog.State.CUSTOM);
                base.gameObject.SetActive(false);
            }));
		}
	}
	#endregion
}
