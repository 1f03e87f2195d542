/*
 * Shows one mail: its title, its body with line breaks restored, an icon for the sender type and
 * its favourite state. Button 0 closes the view, and button 1 sends a favourite or unfavourite
 * request chosen from the current flag; on success it tells the parent and redraws the favourite
 * icons. SetData must run before button 1 is pressed, because that path reads m_data.
 */
using System;
using UnityEngine;

/// <summary>
/// トラベラー 手紙詳細画面
/// </summary>
public class TravelerDialogMailView : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private TravelerMailBoxDialog m_parent;

	[SerializeField]
	private TextMeshHelper m_titleText;

	[SerializeField]
	private TextMeshHelper m_bodyText;
	
	[SerializeField]
	private GameObject m_myIcon;

	[SerializeField]
	private GameObject m_otherIcon;

	[SerializeField]
	private GameObject m_favIcon;

	[SerializeField]
	private GameObject m_noFavIcon;
	#endregion

	#region Fields
	/// <summary>
	/// Set by SetData and null until then.
	/// </summary>
	private TravelerMailModel m_data;
	#endregion


	#region PublicMethods
	public override void Initialize()
	{
	}

	public void SetData(TravelerMailModel _data)
	{
		this.m_data = _data;
		m_titleText.SetText(m_data.title);
		// Replaces each literal "¥n" in the stored body with the platform newline.
		m_bodyText.SetText(m_data.body.Replace("¥n", System.Environment.NewLine));
		// Type 0 shows the own-sender icon and 1 the other-sender icon; any other value shows
		// neither.
		m_myIcon.SetActive(m_data.type == 0);
		m_otherIcon.SetActive(m_data.type == 1);
		m_favIcon.SetActive(m_data.isFavorite);
		m_noFavIcon.SetActive(!m_data.isFavorite);
	}
	#endregion

	#region ButtonMethods
	/// <summary>
	/// ボタンが押された時
	/// </summary>
	protected override void OnPressed(ButtonManager btn)
	{
		if (btn.ButtonNo == 0)
		{
			StartCoroutine(CloseMenu(MENU_TIME, () => 
			{
				this.gameObject.SetActive(false);
			}));
		}
		else if (btn.ButtonNo == 1)
		{
			if(m_data.isFavorite)
			{
				WebRequest.sInstance.ReqUnfavoriteMail(
					m_data.id,
					new APISuccess<Drarivan.Models.Null>(result =>
					{
						m_parent.SetFavorite(m_data.id, false);
						// SetFavorite redraws from m_data.isFavorite, which this class itself
						// never assigns.
						SetFavorite();
					}),
					new Action<Drarivan.Error>(error =>
					{
						UIController.OpenErrorDialogByNetwork(error, null);
					})
				);
			}
			else
			{
				WebRequest.sInstance.ReqFavoriteMail(
					m_data.id,
					new APISuccess<Drarivan.Models.Null>(result =>
					{
						m_parent.SetFavorite(m_data.id, true);
						SetFavorite();
					}),
					new Action<Drarivan.Error>(error =>
					{
						UIController.OpenNetworkErrorDialog(null, null);
					})
				);
			}
		}
	}
	#endregion

	/// <summary>
	/// Keeps the two favourite icons mutually exclusive, based on the current flag.
	/// </summary>
	private void SetFavorite()
	{
		m_favIcon.SetActive(m_data.isFavorite);
		m_noFavIcon.SetActive(!m_data.isFavorite);
	}
}
