/*
 * Shows a level-up dialog with the medal for the new level and its title text. SetUI fills these
 * in and starts the cracker particles, and the close button closes the dialog and stops the
 * particles.
 */
using UnityEngine;

public class MissionLevelUpDialog : DialogBase
{
	[SerializeField]
	private exSprite m_Medal;

	[SerializeField]
	private TextMeshHelper m_TitleText;

	[SerializeField]
	private Transform m_Crackers;

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public void SetUI(int level, string text)
	{
		// Uses the same medal naming as the mission dialog, so level 2 gives "mission_medal_02".
		SpriteUtility.SetSpriteFromName(m_Medal, "mission_medal_0" + level.ToString(), ItemMaterialType.Default);
		m_TitleText.SetText(text);
		ShowClackerParticle();
	}

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		// Touch Check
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
		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			//　閉じるボタン
			case "CloseButton":
				UIController.CloseDialog(name, (System.Action)null);
				// Particles are stopped right after the close request is made.
				HideClackerParticle();
				break;
			default:
				break;
		}
	}

	private void ShowClackerParticle()
	{
		// Only direct children that carry a legacy ParticleEmitter are switched on; other children
		// are skipped.
		foreach (Transform child in m_Crackers)
		{
			ParticleEmitter pm = child.GetComponent<ParticleEmitter>();
			if (pm != null)
			{
				pm.emit = true;
			}
		}
	}

	private void HideClackerParticle()
	{
		foreach (Transform child in m_Crackers)
		{
			ParticleEmitter pm = child.GetComponent<ParticleEmitter>();
			if (pm != null)
			{
				pm.emit = false;
			}
		}
	}
}
