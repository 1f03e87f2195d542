/*
 * A Unity component that carries one present box along a toy factory belt, showing a toy, a
 * wrapped box or a rider character as it goes. Init resets the timers, may take a house character
 * from the factory, picks a random box kind and toy kind with matching colours, and parks
 * everything hidden at the belt start. RequestVisible starts a run from READY, and Update then
 * drives the states VISIBLE, HIDING, then HIDE or SMOKE, and back to READY. While VISIBLE, elapsed
 * time over m_TimeMax gives the belt progress, and PressTiming and ChangeTiming trigger one-off
 * events. A run with a character ends in smoke, hands the character to the factory's finish list
 * and re-runs Init with no factory and no lottery.
 */
using UnityEngine;

public class ToyFactory_PresentBox : MonoBehaviour {

	/// <summary>
	/// NUM is the count of kinds and serves as the exclusive upper bound when a kind is drawn at
	/// random.
	/// </summary>
	public enum TOY_KIND
	{
		REINDEER = 0,
		BEAR,
		NUM,
	} ;

	public enum BOX_KIND
	{
		PINK = 0,
		BLUE,
		GREEN,
		NUM,
	} ;

	/// <summary>
	/// Carried in BeltLineParam.state to tell which visual a belt position calls for; SetVisual
	/// reacts only to BOX1 and BOX2.
	/// </summary>
	public enum BOX_STATE
	{
		BOX1 = 0,
		BOX2,
		TOY,
		NUM
	} ;

	public enum STATE
	{
		READY = 0,
		VISIBLE,
		HIDING,
		HIDE,
		SMOKE,
		NUM,
	} ;

	public GameObject Box1;
	public GameObject Box2;
	public GameObject ToyA;
	public GameObject ToyB;
	public exSprite Box1Sprite;
	public exSprite Box1RibbonSprite;
	public exSprite Box2Sprite;
	public exSprite Box2RibbonSprite;
	/// <summary>
	/// Both timings are in seconds of m_Time, which runs from 0 to m_TimeMax (10) during a visible
	/// run.
	/// </summary>
	public float PressTiming;
	public float ChangeTiming;
	public ParticleEmitter SmokeEffect;

	private ToyFactory_PresentBox.STATE m_State;
	private ToyFactory_PresentBox.BOX_KIND m_BoxKind;
	private ToyFactory_PresentBox.TOY_KIND m_ToyKind;
	private ToyFactory m_ToyFactory;
	/// <summary>
	/// m_Time over m_TimeMax is the belt progress from 0 to 1; Init resets m_Time to 0.
	/// </summary>
	private float m_Time;
	private float m_TimeMax;
	/// <summary>
	/// Each flag is raised once per run so its event fires on a single frame; Init lowers both.
	/// </summary>
	private bool m_PressFlag;
	private bool m_ChangeFlag;
	private Color m_BoxColor = Color.white;
	private Color m_RibbonColor = Color.white;
	/// <summary>
	/// True shows the toy instead of a box; Init sets it and ChangeTiming clears it, so a run
	/// starts as a toy and turns into a box.
	/// </summary>
	private bool m_NonBoxFlag = true;
	/// <summary>
	/// Seconds spent in HIDING, capped at 0.1 for a character exit or at 0.5 for a fade.
	/// </summary>
	private float m_AlphaTime;
	private Character m_Character;

	// Use this for initialization
	public void Init ( ToyFactory fac, bool lottery = true )
	{
		m_State = ToyFactory_PresentBox.STATE.READY;
		m_ToyFactory = fac;
		m_Time = 0.0f;
		m_TimeMax = 10.0f;
		m_PressFlag = false;
		m_ChangeFlag = false;
		m_NonBoxFlag = true;
		m_AlphaTime = 0.0f;

		// A character kept from the previous run is shown again and sent to the house position
		// before the lottery.
		if( m_Character != null && m_ToyFactory != null ) {
			ActiveChara( true );
			m_Character.transform.localPosition = GetHousePosition();
		}

		// The int Random.Range returns 0 to 99, so <= 50 passes for 51 of 100 values; a lost or
		// disabled lottery clears the character reference.
		if( Random.Range( 0, 100 ) <= 50 && lottery != false ) {
			if( m_Character == null ) {
				if( m_ToyFactory != null ) {
					m_Character = m_ToyFactory.GetHouseChara();
				}
				if( m_Character != null ) {
					ToyFactory.BeltLineParam prm = null;
					if( m_ToyFactory != null ) {
						// The character starts at belt progress 0, offset by the factory base
						// position in world space.
						m_Character.transform.localPosition = m_ToyFactory.GetBeltLinePos( 0.0f , ref prm ) + m_ToyFactory.TransformPoint( m_ToyFactory.BaseTrans.localPosition ) ; 
					}
				}
			}
		} else {
			m_Character = null;
		}

		// The int Random.Range excludes its maximum: box kinds 0 to 2, toy kinds 0 to 1.
		m_BoxKind = ( ToyFactory_PresentBox.BOX_KIND )Random.Range( 0, ( int )ToyFactory_PresentBox.BOX_KIND.NUM );
		m_ToyKind = ( ToyFactory_PresentBox.TOY_KIND )Random.Range( 0, ( int )ToyFactory_PresentBox.TOY_KIND.NUM );

		// Each colour has alpha 255, so reassigning them also undoes any fade BoxAlpha left on the
		// sprites.
		if( m_BoxKind == ToyFactory_PresentBox.BOX_KIND.PINK ) {
			m_BoxColor = new Color32( 255, 142, 203, 255);
			m_RibbonColor = new Color32( 21, 231, 162, 255 );
		}
		if( m_BoxKind == ToyFactory_PresentBox.BOX_KIND.BLUE ) {
			m_BoxColor = new Color32( 89, 241, 255, 255 );
			m_RibbonColor = new Color32( 255, 186, 0, 255 );
		}
		if( m_BoxKind == ToyFactory_PresentBox.BOX_KIND.GREEN ) {
			m_BoxColor = new Color32( 49, 188, 26, 255);
			m_RibbonColor = new Color32( 255, 80, 51, 255 );
		}
		if( Box1Sprite != null ) {
			Box1Sprite.color = m_BoxColor;
		}
		if( Box1RibbonSprite != null ) {
			Box1RibbonSprite.color = m_RibbonColor;
		}
		if( Box2Sprite != null ) {
			Box2Sprite.color = m_BoxColor;
		}
		if( Box2RibbonSprite != null ) {
			Box2RibbonSprite.color = m_RibbonColor;
		}

		if( m_ToyFactory != null) {
			ToyFactory.BeltLineParam prm = null;
			this.transform.localPosition = m_ToyFactory.GetBeltLinePos( 0.0f, ref prm );
			SetVisual( prm );
		}
		// Hide runs after SetVisual and turns off whatever it showed, so the box stays invisible
		// until a run starts.
		Hide();
	}

	public bool IsState( ToyFactory_PresentBox.STATE state )
	{
		if( state == m_State ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false unless READY, so a run already in progress is never restarted; on success it
	/// turns the factory lights off.
	/// </summary>
	public bool RequestVisible()
	{
		if( IsState( ToyFactory_PresentBox.STATE.READY ) == false ) {
			return false;
		}
		if( m_ToyFactory != null ) {
			m_ToyFactory.LightActive( false, false );
		}
		m_State = ToyFactory_PresentBox.STATE.VISIBLE;

		return true;
	}

	public void SetNonBoxFlag( bool flag )
	{
		m_NonBoxFlag = flag;
		if( m_NonBoxFlag == true ) {
			VisibleToy();
		}
	}

	/// <summary>
	/// Before the change, a rider character only turns to match the factory direction; after it, or
	/// with no character, the box or toy is shown based on the belt state.
	/// </summary>
	private void SetVisual( ToyFactory.BeltLineParam prm )
	{
		if( prm ==null ) {
			return;
		}

		if( m_Character != null && m_ChangeFlag == false ) {
			if( m_ToyFactory.IsTurned() == true ) {
				m_Character.Direction = Character.DIRECTION.Left;
			} else {
				m_Character.Direction = Character.DIRECTION.Right;
			}
		} else {
			if( m_NonBoxFlag == false ) {
				if( prm.state == ToyFactory_PresentBox.BOX_STATE.BOX1 ) {
					VisibleBox1();
				}
				if( prm.state == ToyFactory_PresentBox.BOX_STATE.BOX2 ) {
					VisibleBox2();
				}
			} else {
				VisibleToy();
			}
		}
	}

	public void Hide()
	{
		if( Box1 != null ) {
			Box1.SetActive( false );
		}
		if( Box2 != null ) {
			Box2.SetActive( false );
		}
		if( ToyA != null ) {
			ToyA.SetActive( false );
		}
		if( ToyB != null ) {
			ToyB.SetActive( false );
		}
	}
	/// <summary>
	/// Hide first so that only one of the four objects stays active.
	/// </summary>
	private void VisibleBox1()
	{
		Hide();
		if( Box1 != null ) {
			if( Box1.activeInHierarchy == false ) {
				Box1.SetActive( true );
			}
		}
	}
	private void VisibleBox2()
	{
		Hide();
		if( Box2 != null ) {
			if( Box2.activeInHierarchy == false ) {
				Box2.SetActive( true );
			}
		}
	}
	public void VisibleToy()
	{
		Hide();
		if( m_ToyKind == TOY_KIND.REINDEER ) {
			if( ToyA != null ) {
				if( ToyA.activeInHierarchy == false ) {
					ToyA.SetActive( true );
				}
			}
		} else {
			if( ToyB != null ) {
				if( ToyB.activeInHierarchy == false ) {
					ToyB.SetActive( true );
				}
			}
		}
	}
	/// <summary>
	/// Keeps each sprite's RGB and replaces only alpha.
	/// </summary>
	private void BoxAlpha( float alpha )
	{
		Color col = Color.white;
		if( Box1Sprite != null ) {
			col = Box1Sprite.color;
			col.a = alpha;
			Box1Sprite.color = col;
		}
		if( Box1RibbonSprite != null ) {
			col = Box1RibbonSprite.color;
			col.a = alpha;
			Box1RibbonSprite.color = col;
		}
		if( Box2Sprite != null ) {
			col = Box2Sprite.color;
			col.a = alpha;
			Box2Sprite.color = col;
		}
		if( Box2RibbonSprite != null ) {
			col = Box2RibbonSprite.color;
			col.a = alpha;
			Box2RibbonSprite.color = col;
		}
	}

	/// <summary>
	/// ExecVisible clamps m_Time to m_TimeMax, so this stays true from the end of a run until Init
	/// resets the time.
	/// </summary>
	public bool CheckStop()
	{
		if( m_Time >= m_TimeMax ) {
			return true;
		}
		return false;
	}

	private void ExecReady()
	{
	}
	/// <summary>
	/// Example: with PressTiming 3, the press request is sent on the first frame at which m_Time
	/// reaches 3, and only once.
	/// </summary>
	private void ExecVisible()
	{
		m_Time += Time.deltaTime;
		// The clamp keeps the progress ratio at no more than 1, and the box is still placed at the
		// belt end on this frame.
		if( m_Time >= m_TimeMax ) {
			m_Time = m_TimeMax;
			m_State = ToyFactory_PresentBox.STATE.HIDING;
		}
		if( m_ToyFactory != null ) {
			if( m_PressFlag == false ) {
				if( PressTiming <= m_Time ) {
					m_PressFlag = true;
					m_ToyFactory.SetPressRequestFlag( true );
				}
			}
			if( m_ChangeFlag == false ) {
				if( ChangeTiming <= m_Time ) {
					m_ChangeFlag = true;
					ActiveChara( false );
					SetNonBoxFlag( false );
				}
			}
			ToyFactory.BeltLineParam prm = null;
			// Example: m_Time 5 of 10 gives ratio 0.5, the belt midpoint; prm receives the belt
			// state used by SetVisual.
			this.transform.localPosition  = m_ToyFactory.GetBeltLinePos( m_Time / m_TimeMax, ref prm );
			if( m_Character != null ) {
				// World position is copied so the character rides with the box.
				m_Character.transform.position = this.transform.position;
			}
			SetVisual( prm );
		}
	}
	/// <summary>
	/// With a character, after 0.1 s the box is hidden and the character appears at the belt end
	/// with smoke; without one, alpha fades over 0.5 s, so at 0.25 s it is 0.5.
	/// </summary>
	private void ExecHiding()
	{
		m_AlphaTime += Time.deltaTime;
		if( m_Character != null ) {
			if( m_AlphaTime >= 0.1f ) {
				Hide();
				ToyFactory.BeltLineParam prm = null;
				VisibleChara( m_ToyFactory.GetBeltLinePos( 1.0f, ref prm ) );
				if( SmokeEffect != null ) {
					SmokeEffect.Emit();
				}
				m_AlphaTime = 0.1f;
				m_State = ToyFactory_PresentBox.STATE.SMOKE;
			}
		} else {
			if( m_AlphaTime >= 0.5f ) {
				m_AlphaTime = 0.5f;
				m_State = ToyFactory_PresentBox.STATE.HIDE;
			}
			BoxAlpha( 1.0f - (m_AlphaTime / 0.5f) );
		}
	}
	private void ExecHide()
	{
			m_State = ToyFactory_PresentBox.STATE.READY;
	}
	/// <summary>
	/// After the handover, Init(null, false) clears both the character and the factory references.
	/// </summary>
	private void ExecSmoke()
	{
		if( m_ToyFactory != null && m_Character != null ) {
			m_ToyFactory.AddFinish( m_Character );
		}
		Init(null, false);
		m_State = ToyFactory_PresentBox.STATE.READY;
	}

	// Update is called once per frame
	private void Update ()
	{
		switch( m_State ) {
			case ToyFactory_PresentBox.STATE.READY:
					ExecReady();
				break;
			case ToyFactory_PresentBox.STATE.VISIBLE:
					ExecVisible();
				break;
			case ToyFactory_PresentBox.STATE.HIDING:
					ExecHiding();
				break;
			case ToyFactory_PresentBox.STATE.HIDE:
					ExecHide();
				break;
			case ToyFactory_PresentBox.STATE.SMOKE:
					ExecSmoke();
				break;
		}
	}

	/// <summary>
	/// Puts the character back at the house position in the factory pool; the reference is cleared
	/// even when it could not be returned.
	/// </summary>
	public void ClearChara()
	{
		if( m_Character != null && m_ToyFactory != null ) {
			m_Character.transform.localPosition = GetHousePosition();
			m_ToyFactory.AddHouseChara(m_Character);
		}
		m_Character = null;
	}

	/// <summary>
	/// Toggles accessories, visibility, child meshes and the animation component together.
	/// </summary>
	public void ActiveChara( bool act )
	{
		if( m_Character != null ) {
			m_Character.m_AccessoryManager.SetActiveParts(act);
			m_Character.CurrentVisible(act,false);
			m_Character.animeManager.ActiveChildObject(act);	// mesh有効化
			m_Character.animeManager.enabled = act;
		}
	}
	private void VisibleChara( Vector3 pos )
	{
		if( m_Character != null && m_ToyFactory != null ) {
			ActiveChara( true );
			m_Character.transform.localPosition = pos + m_ToyFactory.TransformPoint( m_ToyFactory.BaseTrans.localPosition );
		}
	}

	/// <summary>
	/// Dereferences m_ToyFactory, so callers check it for null first.
	/// </summary>
	private Vector3 GetHousePosition()
	{
		return m_ToyFactory.TransformPoint( m_ToyFactory.GetHousePostion() );
	}
}
