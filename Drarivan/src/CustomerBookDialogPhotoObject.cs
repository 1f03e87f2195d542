/*
 * Drives one photo slot of the customer book: it stores a customer id and fills the name, face
 * sprite, background, comment and new mark from CustomerBookManager. For each of these it picks a
 * revealed or a hidden look depending on whether IsFriend holds for the id. The page dialog calls
 * SetCustomerId and the Set* methods once per slot, then calls OpenAnimation, CloseAnimation or
 * StopAnimation as pages turn. OpenAnimation reads the stored id, so SetCustomerId must be called
 * before it.
 */
using UnityEngine;

public class CustomerBookDialogPhotoObject : MonoBehaviour
{
	[System.Serializable]
	public class UI
	{
		public ButtonManager m_ButtonManager;

		public TextMeshHelper m_CustomerName;

		public exSprite m_CustomerSprite;

		public TextMeshHelper m_CustomerComment;

		public exSpriteBorder m_CustomerHideBackGround;

		public exSpriteBorder m_CustomerNormalBackGround;

		public exSpriteBorder m_CustomerRareBackGround;

		public GameObject m_NewMark;

		public GameObject m_NewMarkParticle;

		public Animation m_Animation;
	}

	public UI m_UI = new UI();

	private static string OPEN_ANIMATION_NAME = "OpenPhotoObject";

	private static string CLOSE_ANIMATION_NAME = "ClosePhotoObject";

	/// <summary>
	/// Appended to the id's enum name to build the sprite name; for example, an id whose ToString
	/// is Foo gives Foo_face.
	/// </summary>
	private static string CUSTOMER_FACE_IMAGE_NAME = "_face";

	private static string CUSTOMER_NAME_IMAGE_NAME = "_NAME";

	/// <summary>
	/// Prefix for the comment text key; SetCustomerComment joins it with the id's enum name.
	/// </summary>
	private static string CUSTOMER_COMMENT_HEADER = "COMMENT_";

	private Customer.CUSTOMER_ID m_CustomerId;

	public void SetCustomerId(Customer.CUSTOMER_ID customerId)
	{
		m_CustomerId = customerId;
	}

	public Customer.CUSTOMER_ID GetCustomerId()
	{
		return m_CustomerId;
	}

	public void OpenAnimation()
	{
		m_UI.m_Animation.Play(OPEN_ANIMATION_NAME);
		// The new mark is set again here because CloseAnimation and StopAnimation switch its
		// particle off.
		SetNewMark(m_CustomerId);
	}

	public void CloseAnimation()
	{
		m_UI.m_Animation.Play(CLOSE_ANIMATION_NAME);
		m_UI.m_NewMarkParticle.SetActive(false);
	}

	public void StopAnimation()
	{
		m_UI.m_Animation.Stop();
		m_UI.m_NewMarkParticle.SetActive(false);
		// Scale zero makes the slot invisible until an animation scales it back up. The particle
		// object is also collapsed and stops emitting, so no stray particles stay on screen.
		base.transform.localScale = Vector3.zero;
		m_UI.m_NewMarkParticle.GetComponent<EllipsoidParticleEmitter>().emit = false;
		m_UI.m_NewMarkParticle.transform.localScale = Vector3.zero;
	}

	public void SetButtonCallback(GameObject gameObject)
	{
		m_UI.m_ButtonManager.CallBackClass = gameObject;
	}

	public void SetCustomerName(Customer.CUSTOMER_ID customerId)
	{
		// Friends get the key built from the enum name plus _NAME. Others get one fixed
		// placeholder key, so hidden customers all share the same name text.
		if (CustomerBookManager.sInstance.IsFriend(customerId))
		{
			m_UI.m_CustomerName.SetTextByKeyString(customerId.ToString() + CUSTOMER_NAME_IMAGE_NAME);
		}
		else
		{
			m_UI.m_CustomerName.SetTextByKeyString("SECRETTEXT3");
		}
	}

	public void SetCustomerPhotoInner(Customer.CUSTOMER_ID customerId)
	{
		if (CustomerBookManager.sInstance.IsFriend(customerId))
		{
			m_UI.m_CustomerHideBackGround.gameObject.SetActive(false);
			m_UI.m_CustomerNormalBackGround.gameObject.SetActive(true);
			m_UI.m_CustomerRareBackGround.gameObject.SetActive(false);
		}
		else
		{
			m_UI.m_CustomerHideBackGround.gameObject.SetActive(true);
			m_UI.m_CustomerNormalBackGround.gameObject.SetActive(false);
			m_UI.m_CustomerRareBackGround.gameObject.SetActive(false);
		}
	}

	public void SetCustomerSprite(Customer.CUSTOMER_ID customerId)
	{
		if (CustomerBookManager.sInstance.IsFriend(customerId))
		{
			m_UI.m_CustomerSprite.color = Color.white;
			SpriteUtility.SetSpriteFromName(m_UI.m_CustomerSprite, customerId.ToString() + CUSTOMER_FACE_IMAGE_NAME, ItemMaterialType.Default);
		}
		else
		{
			// Non-friends get the same face sprite, tinted opaque grey 26,26,26 and drawn with the
			// SimpleColor material, so the face shows as a near-black shape.
			m_UI.m_CustomerSprite.color = new Color32(26, 26, 26, byte.MaxValue);
			SpriteUtility.SetSpriteFromName(m_UI.m_CustomerSprite, customerId.ToString() + CUSTOMER_FACE_IMAGE_NAME, ItemMaterialType.SimpleColor);
		}
	}

	public void SetNewMark(Customer.CUSTOMER_ID customerId)
	{
		// The mark and its particle are always switched together, following HasEvent.
		if (CustomerBookManager.sInstance.HasEvent(customerId))
		{
			m_UI.m_NewMark.SetActive(true);
			m_UI.m_NewMarkParticle.SetActive(true);
		}
		else
		{
			m_UI.m_NewMark.SetActive(false);
			m_UI.m_NewMarkParticle.SetActive(false);
		}
	}

	public void SetCustomerComment(Customer.CUSTOMER_ID customerId)
	{
		if (CustomerBookManager.sInstance.IsFriend(customerId))
		{
			m_UI.m_CustomerComment.SetTextByKeyString(CUSTOMER_COMMENT_HEADER + customerId);
		}
		else
		{
			// Non-friends get an empty string set directly, not a key lookup.
			m_UI.m_CustomerComment.SetText(string.Empty);
		}
	}
}
