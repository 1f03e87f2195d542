/*
 * Shows one item icon with a comma-formatted count and plays FacilityRareItemAnimation, keeping
 * the close collider disabled until FinishEffects enables it. SetItemInfo supplies the item, the
 * count and a completion callback, and it starts the animation. A release of the close button
 * while enabled closes the dialog and then runs that callback. A star particle made by
 * ShowStarParticle is destroyed when closing finishes.
 */
using UnityEngine;

/// <summary>
/// Presents a rare facility item with a count; closing waits for FinishEffects.
/// </summary>
public class FacilityRareItemDialog : DialogBase
{
	[SerializeField]
	private Animation m_BaseAnimation;
	
	[SerializeField]
	private ItemIconSprite m_ItemSprite;
	[SerializeField]
	private BoxCollider m_CloseButton;
	[SerializeField]
	private TextMeshHelper m_ItemCountFont;
	[SerializeField]
	private exSpriteBorder m_ItemCountBg;
	[SerializeField]
	private ParticleEmitter m_StarParticlePrefab;
	private ParticleEmitter m_StarParticle;

	private ItemList m_Item;
	private int m_ItemCount;

	private System.Action m_onComplete;

	protected override void StartOpen()
	{
		// The collider starts disabled, so taps on the close button are ignored until
		// FinishEffects enables it.
		m_CloseButton.enabled	= false;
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
		HideClackerParticle();
	}
	protected override void Close()
	{
	}
	/// <summary>
	/// The star particle made in ShowStarParticle is destroyed here so it does not pile up across
	/// opens.
	/// </summary>
	protected override void FinishClose()
	{
		if(m_StarParticle != null){
			Destroy(m_StarParticle);
		}
		gameObject.SetActive(false);

	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		case "CloseButton":
			if(m_CloseButton.enabled)
			{
				// The dialog is asked to close before m_onComplete runs, and a null callback is
				// skipped.
				UIController.CloseDialog(name, "CloseFacilityRareItemDialog");
				if(m_onComplete != null)
				{
					m_onComplete();
				}
			}
			break;
		}
	}

	public void SetItemInfo(ItemList item, int count, System.Action onComplete)
	{
		// The callback is only stored here; ButtonReleased invokes it after the player closes the
		// dialog.
		m_Item = item;
		m_ItemCount = count;
		m_onComplete = onComplete;

		m_ItemCountFont.SetText(Util.Number2StringComma(m_ItemCount));
		// Badge grows 31 per character past one: "1,000" is 5 characters, giving 214.
		m_ItemCountBg.width = 90f + ((Util.Number2StringComma(m_ItemCount).Length - 1) * 31f);
		m_ItemSprite.SetupSprite();
		m_ItemSprite.sprite.enabled = true;
		m_ItemSprite.SetSprite(m_Item);
		m_ItemSprite.SetEnabled(true);
		m_ItemSprite.enabled = true;
		m_BaseAnimation.Play("FacilityRareItemAnimation");
	}

	private void FinishEffects()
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
	private void ShowStarParticle()
	{
		m_StarParticle = Instantiate(m_StarParticlePrefab);
		// Parenting happens before the zero local position, so the particle sits at the dialog's
		// origin.
		m_StarParticle.transform.parent = this.transform;
		m_StarParticle.transform.localPosition = Vector3.zero;
	}

	
	private void PlayDrumroll()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT );
	}

}
