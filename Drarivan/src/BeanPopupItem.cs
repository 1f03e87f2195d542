/*
 * Shows one item entry in a popup. The entry has the player's owned count, with a background whose
 * width follows the count text's length, and an icon. The icon is loaded dynamically, and its
 * renderer stays off each frame until both the load and the atlas blit report completion. Set
 * fills the count and the icon, then points the button manager at the given callback object.
 */
using UnityEngine;

public class BeanPopupItem : MonoBehaviour
{
	[SerializeField] exSprite					m_Icon;
	[SerializeField] TextMeshHelper				m_Count;
	[SerializeField] exSpriteBorder				m_CountBackground;
	[SerializeField] ButtonManager				m_ButtonManager;

	readonly float[]							BORDER_WIDTH_SIZE =
		new float[] { 70.0f, 70.0f, 70.0f, 90.0f, 100.0f };



	void Update()
	{
		if (!m_Icon.IsLoadComplete())
			m_Icon.GetComponent<MeshRenderer>().enabled = false;
		else if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Icon))
			m_Icon.GetComponent<MeshRenderer>().enabled = true;
		else
			m_Icon.GetComponent<MeshRenderer>().enabled = false;
	}


	public void Set(ItemList item, GameObject buttonCallback)
	{
		SetCount(item);
		SetSprite(item);

		m_ButtonManager.CallBackClass = buttonCallback;
	}


	void SetCount(ItemList item)
	{
		string countText = Util.FormatItemCount(PlayerController.GetItemCount(item));

		m_Count.SetText(countText);

		// The width is chosen by the character count of the formatted text, so that text must be
		// zero to four characters long. A three-character count uses index 3, a width of 90.
		m_CountBackground.width = BORDER_WIDTH_SIZE[countText.Length];
	}


	void SetSprite(ItemList item)
	{
		//	UIAtlasテクスチャが登録されているなら、それを使う
		if (m_Icon.textureName != "zsfefeDONTUSE")
			return;

		SpriteUtility.SpriteInfo info = SpriteUtility.GetSpriteInfo(m_Icon, item);
		if (info == null)
			return;

		//	なければ「砂時計で更新」に任せる
		this.m_Icon.loadAsync = true;
		this.m_Icon.dynamicAtlasAutoLoad = false;
		this.m_Icon.CancelLoad();

		// The renderer is switched off right after the sprite is assigned, and Update turns it
		// back on only once the immediate-priority dynamic load has finished blitting.
		this.m_Icon.SetSprite(info.atlas, info.index, false);
		this.m_Icon.GetComponent<MeshRenderer>().enabled = false;
		this.m_Icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
	}
}
