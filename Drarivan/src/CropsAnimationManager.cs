/*
 * Spawns a UI crop icon at an object's on-screen spot. The world position is projected through the
 * main camera to screen space, then back through the UI camera, under the shutter icon.
 */
using UnityEngine;

public class CropsAnimationManager : MonoBehaviour
{
	public Transform m_Harvest;

	private EX2D_AlphaAnimation m_AlphaScript;

	public GameObject m_UICropObj;

	public ItemList m_GrowItem;

	public bool m_IsSetCrops = true;

	/// <summary>
	/// Needs an exSprite and an EX2D_AlphaAnimation on this same object, looked up on every call.
	/// </summary>
	private void StartAlphaAnimation()
	{
		exSprite sprite = GetComponent<exSprite>();
		m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
		m_AlphaScript.SetAnimation(sprite, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.2f);
	}

	public void SetUICrops(ItemList item)
	{
		// When m_IsSetCrops is false, no icon is created.
		if (m_IsSetCrops)
		{
			GameObject cropIcon = Object.Instantiate(m_UICropObj);
			cropIcon.transform.parent = UIController.sInstance.m_ShutterIcon;
			Vector3 screenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint(base.transform.position);
			cropIcon.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
			// The screen-to-world step used depth 0, so local z is set to 1 afterwards.
			cropIcon.transform.localPosition = new Vector3(cropIcon.transform.localPosition.x, cropIcon.transform.localPosition.y, 1f);
			cropIcon.GetComponent<UICropAnimation>().SetCropItemSprite(item, Vector2.zero, true);
		}
	}
}
