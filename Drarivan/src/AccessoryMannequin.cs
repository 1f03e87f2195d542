/*
 * Drives one shop display figure. It exposes the figure's character, accessory manager, button and
 * animation manager, and shows a price tag. The tag's icon position, tag width, text size and line
 * spacing come from four static tables keyed by the length of the formatted price string. The
 * in-stock, sold-out and hidden states switch which of the two price buttons is active.
 * EnableRecommend and EnableSpecialPose spawn decorations under this object, and SetBodyVisible
 * switches the listed body sprites and emitters together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AccessoryMannequin : MonoBehaviour
{
	[SerializeField] private exSpriteBorder m_InStockButton;
	[SerializeField] private exSprite m_PriceIcon;
	[SerializeField] private TextMeshHelper m_PriceText;
	[SerializeField] private exSpriteBorder m_SoldOutButton;

	[SerializeField]
	private Character m_NormalCharacter;

	[SerializeField]
	private CharacterAccessoryManager m_NormalCharacterAccessoryManager;

	[SerializeField]
	private ButtonManager m_NormalCharacterButton;

	[SerializeField]
	private CharacterAnimeManager m_NormalCharacterAnimeManager;

	[SerializeField]
	private exSprite m_SpotLightPrefab;

	[SerializeField]
	private ParticleEmitter m_ParticlePrefab;

	[SerializeField]
	private GameObject m_SpecialPoseIconPrefab;

	/// <summary>
	/// Sprites and emitters switched by SetBodyVisible. EnableRecommend appends to both lists, so
	/// they can hold spawned objects as well as those set in the inspector.
	/// </summary>
	[SerializeField]
	private List<exSprite> m_BodySpriteParts = new List<exSprite>();

	[SerializeField]
	private List<ParticleEmitter> m_BodyParticleParts = new List<ParticleEmitter>();

	/// <summary>
	/// Last state applied by SetBodyVisible. It starts true, so a first call with true changes
	/// nothing.
	/// </summary>
	private bool m_BodyVisibleFlag = true;

	/// <summary>
	/// Icon offset by price string length, for 1 to 10 characters. Every length from 4 up shares x
	/// = -70, and other lengths fall back in GetPriceIconPosition.
	/// </summary>
	private static readonly Dictionary<int, Vector3> m_PricePosition = new Dictionary<int, Vector3>
	{
		{
			1,
			new Vector3(-15f, 0f, -1f)
		},
		{
			2,
			new Vector3(-30f, 0f, -1f)
		},
		{
			3,
			new Vector3(-50f, 0f, -1f)
		},
		{
			4,
			new Vector3(-70f, 0f, -1f)
		},
		{
			5,
			new Vector3(-70f, 0f, -1f)
		},
		{
			6,
			new Vector3(-70f, 0f, -1f)
		},
		{
			7,
			new Vector3(-70f, 0f, -1f)
		},
		{
			8,
			new Vector3(-70f, 0f, -1f)
		},
		{
			9,
			new Vector3(-70f, 0f, -1f)
		},
		{
			10,
			new Vector3(-70f, 0f, -1f)
		}
	};

	/// <summary>
	/// Width given to the in-stock price button: 170 for up to 3 characters, 180 from 4 up.
	/// </summary>
	private static readonly Dictionary<int, int> m_PriceTagWidth = new Dictionary<int, int>
	{
		{
			1,
			170
		},
		{
			2,
			170
		},
		{
			3,
			170
		},
		{
			4,
			180
		},
		{
			5,
			180
		},
		{
			6,
			180
		},
		{
			7,
			180
		},
		{
			8,
			180
		},
		{
			9,
			180
		},
		{
			10,
			180
		}
	};

	/// <summary>
	/// Text character size by price string length, shrinking from 10 to 5 as the string gets
	/// longer.
	/// </summary>
	private static readonly Dictionary<int, int> m_PriceCharacterSize = new Dictionary<int, int>
	{
		{
			1,
			10
		},
		{
			2,
			10
		},
		{
			3,
			10
		},
		{
			4,
			8
		},
		{
			5,
			8
		},
		{
			6,
			8
		},
		{
			7,
			7
		},
		{
			8,
			6
		},
		{
			9,
			6
		},
		{
			10,
			5
		}
	};

	/// <summary>
	/// Line spacing paired with the sizes above, growing from 1 to 1.45 as the size shrinks.
	/// </summary>
	private static readonly Dictionary<int, float> m_PriceLineSpacing = new Dictionary<int, float>
	{
		{
			1,
			1f
		},
		{
			2,
			1f
		},
		{
			3,
			1f
		},
		{
			4,
			1.15f
		},
		{
			5,
			1.15f
		},
		{
			6,
			1.15f
		},
		{
			7,
			1.2f
		},
		{
			8,
			1.3f
		},
		{
			9,
			1.3f
		},
		{
			10,
			1.45f
		}
	};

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

	/// <summary>
	/// The lookups and the shown text both use the string from Util.Number2StringComma, so the
	/// length counts every character it returns. For a 6-character string this gives size 8,
	/// spacing 1.15, tag width 180, the icon at (-70, 0, -1) and the text at x = -70 + 25 = -45.
	/// </summary>
	public void SetPrice(int price, string spriteName)
	{
		int length = Util.Number2StringComma(price).Length;
		this.m_PriceText.SetCharacterSize(this.GetPriceCharacterSize(length));
		this.m_PriceText.SetLineSpacing(this.GetPriceLineSpacing(length));
		this.m_PriceText.SetText(Util.Number2StringComma(price));
		this.m_InStockButton.width = (float)this.GetPriceTagWidth(length);
		// The sprite is looked up by name in the icon's current atlas. Only "Ruby" and "Coin" set
		// a scale; any other name keeps whatever scale the icon already had.
		this.m_PriceIcon.SetSprite(this.m_PriceIcon.atlas, this.m_PriceIcon.atlas.GetIndexByName(spriteName), false);
		if (spriteName == "Ruby") {
			this.m_PriceIcon.scale = new Vector2(0.4f, 0.4f);
		} else if (spriteName == "Coin") {
			this.m_PriceIcon.scale = new Vector2(0.3f, 0.3f);
		}
		this.m_PriceIcon.transform.localPosition = this.GetPriceIconPosition(length);
		// The text sits 25 units right of the icon, at a fixed y of -17 and z of -1, so it moves
		// with the icon's table offset.
		this.m_PriceText.transform.localPosition = new Vector3(this.m_PriceIcon.transform.localPosition.x + 25f, -17f, -1f);
	}

	/// <summary>
	/// Each state method checks activeSelf before calling SetActive, so repeated calls leave
	/// objects that are already correct untouched.
	/// </summary>
	public void ToInStock()
	{
		if (!this.m_InStockButton.gameObject.activeSelf) {
			this.m_InStockButton.gameObject.SetActive(true);
		}
		if (this.m_SoldOutButton.gameObject.activeSelf) {
			this.m_SoldOutButton.gameObject.SetActive(false);
		}
	}

	public void ToSoldOut()
	{
		if (this.m_InStockButton.gameObject.activeSelf) {
			this.m_InStockButton.gameObject.SetActive(false);
		}
		if (!this.m_SoldOutButton.gameObject.activeSelf) {
			this.m_SoldOutButton.gameObject.SetActive(true);
		}
	}

	public void ToHidePrice()
	{
		if (this.m_InStockButton.gameObject.activeSelf) {
			this.m_InStockButton.gameObject.SetActive(false);
		}
		if (this.m_SoldOutButton.gameObject.activeSelf) {
			this.m_SoldOutButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each call instantiates a fresh spotlight and emitter, so two calls stack two sets. Both are
	/// added to the body lists, so SetBodyVisible hides them along with the figure.
	/// </summary>
	public void EnableRecommend()
	{
		exSprite exSprite = UnityEngine.Object.Instantiate<exSprite>(this.m_SpotLightPrefab);
		exSprite.transform.parent = base.transform;
		exSprite.transform.localScale = Vector3.one;
		exSprite.transform.localPosition = new Vector3(5f, 300f, -0.1f);
		this.m_BodySpriteParts.Add(exSprite);
		ParticleEmitter particleEmitter = UnityEngine.Object.Instantiate<ParticleEmitter>(this.m_ParticlePrefab);
		particleEmitter.transform.parent = base.transform;
		particleEmitter.transform.localScale = Vector3.one;
		particleEmitter.transform.localPosition = new Vector3(2f, 80f, -0.5f);
		this.m_BodyParticleParts.Add(particleEmitter);
	}

	/// <summary>
	/// The pose icon is not added to the body lists, so SetBodyVisible leaves it shown.
	/// </summary>
	public void EnableSpecialPose()
	{
		GameObject poseIcon = UnityEngine.Object.Instantiate<GameObject>(this.m_SpecialPoseIconPrefab);
		poseIcon.transform.parent = base.transform;
		poseIcon.transform.localScale = Vector3.one;
		poseIcon.transform.localPosition = new Vector3(90f, 170f, -1f);
	}

	public void SyncAccessoryAnime()
	{
		this.m_NormalCharacterAnimeManager.SyncAccessoryAnime(true);
	}

	private Vector3 GetPriceIconPosition(int digit)
	{
		if (AccessoryMannequin.m_PricePosition.ContainsKey(digit)) {
			return AccessoryMannequin.m_PricePosition[digit];
		}
		// Lengths outside 1 to 10 get (999, 999, 999), and SetPrice then places the text relative
		// to that position.
		return new Vector3(999f, 999f, 999f);
	}

	private int GetPriceTagWidth(int digit)
	{
		if (AccessoryMannequin.m_PriceTagWidth.ContainsKey(digit)) {
			return AccessoryMannequin.m_PriceTagWidth[digit];
		}
		// An unknown length gives the in-stock button a width of 0.
		return 0;
	}

	private float GetPriceCharacterSize(int digit)
	{
		if (AccessoryMannequin.m_PriceCharacterSize.ContainsKey(digit)) {
			return (float)AccessoryMannequin.m_PriceCharacterSize[digit];
		}
		return 10f;
	}

	private float GetPriceLineSpacing(int digit)
	{
		if (AccessoryMannequin.m_PriceLineSpacing.ContainsKey(digit)) {
			return AccessoryMannequin.m_PriceLineSpacing[digit];
		}
		return 1f;
	}

	/// <summary>
	/// Returns false and touches nothing when visible equals the stored flag. Otherwise it enables
	/// or disables the sprites, starts or stops the emitters, and returns true.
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
