/*
 * Exposes a display figure's character, accessory manager, button and animation manager. It also
 * switches the figure's listed body sprites and particle emitters on or off together. It carries
 * the same parts and body toggle as AccessoryMannequin, without the price tag or decorations.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExchangeMannequin : MonoBehaviour
{
	[SerializeField]
	private Character m_NormalCharacter;

	[SerializeField]
	private CharacterAccessoryManager m_NormalCharacterAccessoryManager;

	[SerializeField]
	private ButtonManager m_NormalCharacterButton;

	[SerializeField]
	private CharacterAnimeManager m_NormalCharacterAnimeManager;

	[SerializeField]
	private List<exSprite> m_BodySpriteParts = new List<exSprite>();

	[SerializeField]
	private List<ParticleEmitter> m_BodyParticleParts = new List<ParticleEmitter>();

	/// <summary>
	/// Starts true, so a first SetBodyVisible call with true changes nothing.
	/// </summary>
	private bool m_BodyVisibleFlag = true;

	public Character NormalCharacter
	{
		get
		{
			return this.m_NormalCharacter;
		}
	}

	public CharacterAccessoryManager NormalCharacterAccessoryManager
	{
		get
		{
			return this.m_NormalCharacterAccessoryManager;
		}
	}

	public CharacterAnimeManager NormalCharacterAnimeManager
	{
		get
		{
			return this.m_NormalCharacterAnimeManager;
		}
	}

	public ButtonManager NormalCharacterButton
	{
		get
		{
			return this.m_NormalCharacterButton;
		}
	}

	public void SyncAccessoryAnime()
	{
		this.m_NormalCharacterAnimeManager.SyncAccessoryAnime(true);
	}

	/// <summary>
	/// Returns false and does nothing when the state already matches. Otherwise it stores the
	/// state, enables or disables each sprite, sets each emitter's emit flag, and returns true.
	/// </summary>
	public bool SetBodyVisible(bool visible)
	{
		if (this.m_BodyVisibleFlag == visible) {
			return false;
		}
		this.m_BodyVisibleFlag = visible;
		if (this.m_BodySpriteParts != null) {
			for (int i = 0; i < this.m_BodySpriteParts.Count; i++) {
				this.m_BodySpriteParts[i].enabled = visible;
			}
		}
		if (this.m_BodyParticleParts != null) {
			for (int j = 0; j < this.m_BodyParticleParts.Count; j++) {
				this.m_BodyParticleParts[j].emit = visible;
			}
		}
		return true;
	}
}
