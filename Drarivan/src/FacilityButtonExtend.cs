/*
 * Positions and scales one facility menu button according to how many buttons are shown. Each
 * button keeps a default position, scale and rotation; ResetButtonStyle restores them. Select and
 * unselect play animations and nudge the button toward the camera from that default. The
 * three-argument SetDefaultPos picks a slot from a fixed layout, scales the frame, background and
 * item sprites, and sizes the item icon relative to the frame.
 */
using UnityEngine;

public class FacilityButtonExtend : MonoBehaviour
{
	[SerializeField]	public		Color					DefaultColor;
	[SerializeField]	public		Vector3					m_DefPos;
                        /// <summary>
                        /// Rotation is stored with position and scale so ResetButtonStyle can
                        /// restore all three together.
                        /// </summary>
                        private		Vector3					m_DefRotation;
						private		ItemList				m_SetItem		 	= ItemList.NONE;

						private		exSpriteBorder			m_Frame				= null;
						private		exSpriteBorder			m_Bg				= null;
						private		exSprite				m_ItemSprite		= null;

						private		Vector3					m_DefScale			= Vector3.one;
		[SerializeField]			float					m_IconSizeRate		= 0.9f;

						/// <summary>
						/// Holds the inspector icon rate captured in Awake, so the two-argument
						/// overload can restore it after a custom size was applied.
						/// </summary>
						private		float					m_DefaultIconSizeRate = 0.9f;

	// ---------------------------------------------
	private		Vector3[]		buttonPosition_8	= new Vector3[]{	// ボタンの配置： 8
														new Vector3(-200,300,0),
														new Vector3(-70, 300,0),
														new Vector3( 60, 300,0),
														new Vector3( 190,300,0),
														new Vector3(-200,140,0),
														new Vector3(-70, 140,0),
														new Vector3( 60, 140,0),
														new Vector3( 190,140,0),
														};

	/// <summary>
	/// Four buttons form one row at y 215, using the same x columns as the eight-button grid.
	/// </summary>
	private		Vector3[]		buttonPosition_4	= new Vector3[]{	// ボタンの配置： 4
														new Vector3(-200,215,0),
														new Vector3(-70, 215,0),
														new Vector3( 60, 215,0),
														new Vector3( 190,215,0),
														};
	private		Vector3[]		buttonPosition_3	= new Vector3[]{	// ボタンの配置： 3
														new Vector3(-175,215,0),
														new Vector3( 0,  215,0),
														new Vector3( 175,215,0),
														};
	private		Vector3[]		buttonPosition_2	= new Vector3[]{	// ボタンの配置： 2
														new Vector3(-125,215,0),
														new Vector3( 125,215,0),
														};
	private		Vector3[]		buttonPosition_1	= new Vector3[]{	// ボタンの配置： 1
														new Vector3( 0,  215,0),
														};

	/// <summary>
	/// These Vector2 values are stored as Vector3 with z 0. The 8-scale also serves four buttons,
	/// and the 2-scale also serves one.
	/// </summary>
	private		Vector3			buttonScale_8		= new Vector2( 1 ,1 ); // ボタンのスケール： 8
	private		Vector3			buttonScale_3		= new Vector2( 2 ,2 ); // ボタンのスケール： 3
	private		Vector3			buttonScale_2		= new Vector2( 2.3f ,2.3f ); // ボタンのスケール： 2
	// ---------------------------------------------

	void Awake()
	{
		// The "Bg" and "Item" children must exist; the cached sprites are used by SetDefScale.
		m_Frame					= transform.GetComponent<exSpriteBorder>();
		m_Bg					= this.transform.FindChild("Bg")	 .GetComponent<exSpriteBorder>();
		m_ItemSprite			= this.transform.FindChild("Item").GetComponent<exSprite>();

		m_DefaultIconSizeRate	= m_IconSizeRate;
	}

	/// <summary>
	/// Takes the transform's current values as the defaults, then reapplies them.
	/// </summary>
	public		void SetDefaultPos()
	{
		m_DefPos = transform.localPosition;
		m_DefScale = transform.localScale;
		m_DefRotation = transform.localEulerAngles;

		ResetButtonStyle();
	}

	public		void SetDefaultPos(int allButtonCount, int buttonNum)
	{
		SetDefaultPos(allButtonCount, buttonNum, m_DefaultIconSizeRate);
	}

	/// <summary>
	/// If buttonNum is not below allButtonCount, nothing is changed. Counts other than 1 to 4 use
	/// the eight-slot grid: with six buttons, index 5 goes to (-70, 140).
	/// </summary>
	public		void SetDefaultPos(int allButtonCount, int buttonNum, float iconSize)
	{
		// ボタン総数より大きい場合
		if (allButtonCount <= buttonNum)
			return;

		Vector3	position;
		Vector3	scale;

		// 指定スロットの座標取得
		switch(allButtonCount)
		{
			case 4: position = buttonPosition_4[buttonNum]; scale = buttonScale_8; break;
			case 3: position = buttonPosition_3[buttonNum]; scale = buttonScale_3; break;
			case 2: position = buttonPosition_2[buttonNum]; scale = buttonScale_2; break;
			case 1: position = buttonPosition_1[buttonNum]; scale = buttonScale_2; break;
			default: position = buttonPosition_8[buttonNum]; scale = buttonScale_8; break;
		}

		// デフォルトのサイズを適用できるようにする
		m_IconSizeRate	 = iconSize;
		// m_IconSizeRate must be set before SetDefScale because the icon size is computed from it.
		SetDefScale(scale);

		m_DefPos		= position;
		// The transform scale is reset to one because the layout scale is applied to the sprites
		// instead.
		m_DefScale		= Vector3.one;
		m_DefRotation	= Vector3.zero;

		ResetButtonStyle();
	}

	public		void				ResetButtonStyle()
	{
		transform.localPosition = m_DefPos;
		transform.localScale = m_DefScale;
		transform.localEulerAngles = m_DefRotation;
	}

	/// <summary>
	/// The item icon size is the frame size times the button scale times the icon rate. For a
	/// 100×100 frame, scale 2 and rate 0.9, that gives 180×180.
	/// </summary>
	private		void				SetDefScale(Vector2 buttonScale)
	{
		// 枠スケール
		m_Frame.scale	= buttonScale;
		m_Bg.scale		= buttonScale;
		m_ItemSprite.scale		= buttonScale;
		
		// アイテムスプライト
		ItemIconSprite itemIcon = m_ItemSprite.GetComponent<ItemIconSprite>();
		if (itemIcon != null)
		{
			Vector2 scale = Vector2.Scale(new Vector2(m_Frame.width, m_Frame.height), buttonScale) * m_IconSizeRate;
			itemIcon.SetScale(scale);
		}
	}

	public		void ButtonSelect()
	{
		GetComponent<Animation>().Play("ButtonSelect");
		// Selected buttons sit 5 units toward the camera and unselected ones 3; ResetButtonStyle
		// returns them to the default z.
		transform.localPosition = m_DefPos + new Vector3(0, 0, -5f);
	}

	public		void ButtonUnSelect()
	{
		GetComponent<Animation>().Play("ButtonUnSelect");
		transform.localPosition = m_DefPos + new Vector3(0, 0, -3f);
	}

	/// <summary>
	/// Only stores the item; the button's sprites are not changed here.
	/// </summary>
	public		void		SetItem(ItemList item)					{	m_SetItem = item;		}
	public		ItemList	GetItem()								{	return m_SetItem;		}
}
