/*
 * A shop sign board whose button release sends the ShopDialog one of six jump requests, picked by
 * an inspector-set mode, then passes the button's name to TutorialController. Player level gates
 * both the tap and the board's look: below m_enableLevel taps do nothing, and checkEnable sets the
 * local z position and the button's m_NonAnimFlag to match.
 */
using UnityEngine;

public	class	ShopDialogSignBoard :	MonoBehaviour
{
	#region SERIALIZE_VALUE

	/// <summary>
	/// Picks which ShopDialog call ButtonReleased makes; only the field for the chosen mode is
	/// read, e.g. NAME uses m_filename and ignores m_targetShelfIndex.
	/// </summary>
	enum AutoScrollType
	{
		SHELF,
		ITEM,
		BADGE,
		CATEGORY,
		INBOX,
		NAME,
	}

	[SerializeField]
	private	ShopDialog	m_dialog;

	[SerializeField]
	private	AutoScrollType	m_scrollType;

	[SerializeField]
	private int m_targetShelfIndex;

	[SerializeField]
	private int m_targetItemId;

	[SerializeField]
	private string m_filename;

	[SerializeField]
	private ShopShelfLayout.BadgeType m_targetBadge;

	[SerializeField]
	private int	m_enableLevel;

	[SerializeField]
	private string m_targetCategory = string.Empty;

	#endregion

	#region READONLY_VALUE

	private readonly float	ENABLE_Z_POSITION = -0.1f;

	private readonly float	DISABLE_Z_POSITION = 0.3f;

	#endregion

	//============================================================================
	//	ButtonReleased
	//----------------------------------------------------------------------------
	///**
	//	@brief	ボタンが押されたときに呼び出されます。
	//*/
	//----------------------------------------------------------
	public	void	ButtonReleased( ButtonManager	iButton )
	{
		// A missing dialog or too low a level returns before the tutorial hook as well, so a
		// locked tap reaches neither the dialog nor TutorialController.
		if(m_dialog == null || PlayerController.GetLevel() < m_enableLevel){
			return;
		}
	switch (m_scrollType) {
		case AutoScrollType.SHELF:
			m_dialog.AutoScrollToShelf (this.m_targetShelfIndex);
			break;
		case AutoScrollType.ITEM:
			m_dialog.AutoScrollToItem (this.m_targetItemId);
			break;
		case AutoScrollType.BADGE:
			m_dialog.AutoScrollToBadge (this.m_targetBadge);
			break;
		case AutoScrollType.CATEGORY:
			m_dialog.AutoScrollToCategory (this.m_targetCategory);
			break;
		// INBOX reads no serialized field and goes through the category button handler with
		// ShopData.BOX_ITEM_CATEGORY_NAME instead of a scroll call.
		case AutoScrollType.INBOX:
			m_dialog.OnTappedCategoryButton (ShopData.BOX_ITEM_CATEGORY_NAME);
			break;
		case AutoScrollType.NAME:
			m_dialog.AutoScrollToFilename (this.m_filename);
			break;
		// Reached only if m_scrollType holds a value outside the six declared modes; it falls back
		// to the shelf jump.
		default:
			m_dialog.AutoScrollToShelf (this.m_targetShelfIndex);
			break;
		}

		TutorialController.OnShopTabButtonReleased(iButton.name);
	}

	public void checkEnable() {
		// Same comparison as the tap guard: at level 5 with m_enableLevel 5 the board gets
		// ENABLE_Z_POSITION and m_NonAnimFlag false, at level 4 DISABLE_Z_POSITION and true; x and
		// y are kept.
		if (PlayerController.GetLevel() >= m_enableLevel) {
			Vector3 currentPos = gameObject.transform.localPosition;
			currentPos = new Vector3(currentPos.x, currentPos.y, ENABLE_Z_POSITION);
			gameObject.transform.localPosition = currentPos;
			var i_button = GetComponent<ButtonManager>();
			if (i_button != null) {
				i_button.m_NonAnimFlag = false;
			}
		} else {
			Vector3 currentPos = gameObject.transform.localPosition;
			currentPos = new Vector3(currentPos.x, currentPos.y, DISABLE_Z_POSITION);
			gameObject.transform.localPosition = currentPos;
			var i_button = GetComponent<ButtonManager>();
			if (i_button != null) {
				i_button.m_NonAnimFlag = true;
			}
		}
	}
}
