/*
 * Lets characters take numbered spots at a grill decoration and keeps the grill's fire and mochi
 * sprites in step with that. IsUsable claims the first free entry point within reach by setting
 * its bit in m_Used, and returns a RoutineParam built for the IN route. Finish clears that bit,
 * and once no bit is left, Clear resets all state and turns the fire off. SetMochi1 and SetMochi2
 * swap textures through SetSprite, which queues each sprite in m_SpriteWait until Update sees it
 * loaded and blitted. Moving, turning, or an object manager that is not fixed resets the grill
 * through Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DynamicAtlas;

public class RiceCakeGrill : DecopartsManager
{
	public enum ActionType
	{
		IN,			

		NUM,
	}
	
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	public exSprite mochi1Sprite;
	public exSprite mochi2Sprite;
	public exSprite fireSprite;
	public exSprite chacoalOnSprite;

	/// <summary>
	/// Bit mask of taken entry points, with bit i for entry point i; for example, spots 0 and 2
	/// taken gives 5.
	/// </summary>
	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0f;
	float m_WaitTimeMax = 0f;
	public float timeMin = 1.5f;
	public float timeMax = 2.0f;

	List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Sprites whose load SetSprite started and that Update has not yet reported as blitted.
	/// </summary>
	List<exSprite> m_SpriteWait = new List<exSprite>();

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;

		public ActionType actionType;

		public float timeMin;
		public float timeMax;

		public int index;
		public int useFlag;

		public RouteParam param;
	}

	
	[Serializable]
	public class RouteParam
	{
		public RiceCakeGrill.ActionType type;
		public Vector3[] path;
		public int index;
	}

	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		SetActFire(false);
		m_CharaList.Clear();
		m_SpriteWait.Clear();
	}

	/// <summary>
	/// Linear search that returns the first entry whose type matches, or null when none does; with
	/// duplicate types only the earliest counts.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type )
	{
		for( int i = 0 ; i < routeParam.Length ; i++ ) {
			if( routeParam[i].type == type ) {
				return routeParam[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Tests bit index of m_Used; for example, index 2 tests mask 4.
	/// </summary>
	public bool IsActive( int index )
	{
		if( ( m_Used & (1 << index) ) != 0 ) {
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( this.entryPoints );
	}

	protected override void Awake()
	{
		base.Awake ();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// useFlag is a bit mask, as handed out in RoutineParam.useFlag, and every bit it holds is
	/// freed. When the last spot is freed, Clear also puts out the fire and resets the mochi.
	/// </summary>
	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) == true ) {
			m_CharaList.Remove( chara );
		}
		if( m_Used == 0 ) {
			Clear();
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 dist = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int index = i;

			// The entry point is corrected for the current turn so the reach test matches the
			// grill's facing.
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);

			int flag = 1 << index;

			if( ( m_Used & flag ) != 0 ) {
				continue;
			}

			Vector3 delta = entryPoint - dist;
			// Only x and y count. The limit of 4 is a squared reach of 2 units; for example, a
			// delta of (1, 1.5) gives 3.25, which is accepted.
			float distance = new Vector2(delta.x, delta.y).sqrMagnitude;
			// A free spot out of reach is skipped, so later entry points are still tried.
			if (distance > 4f)
			{
				continue;
			}


			// The spot is claimed before returning, so later calls skip it until Finish clears the
			// bit.
			m_Used |= flag;
			
			RoutineParam param = new RoutineParam();
			param.actionType = ActionType.IN;
			param.index = index;
			param.useFlag = flag;
			param.timeMin = timeMin;
			param.timeMax = timeMax;
			param.entryPoint = this.TransformPoint(entryPoints[index]);
			param.param = this.GetRouteParam( param.actionType );
			if( m_CharaList.Contains( chara ) == false ) {
				m_CharaList.Add( chara );
			}

			// Only the first free spot in reach is assigned; null after the loop means every spot
			// is taken or out of reach.
			return this.CreateParam(CharacterState.Decoparts_RiceCakeGrill, param);
		}
		return null;
	}

	public override void TapAction ()
	{
		base.TapAction ();
	}

	protected override void Update ()
	{
		base.Update ();

		// When an entry is removed, i steps back so the element that moved into slot i is still
		// checked.
		for( int i = 0 ; i < m_SpriteWait.Count ; i++ ) {
			if( m_SpriteWait[i] != null && m_SpriteWait[i].IsLoadComplete() == true ) {
				if( DynamicSpriteManager.NotifyBlitComplete( m_SpriteWait[i] ) == true ) {
					m_SpriteWait.RemoveAt( i );
					i--;
					continue;
				}
			}
		}

		// While the object manager is not fixed, the grill is reset on every frame.
		if( objManager.IsFixed() == false ) {
			Clear();
			return;
		}
	}

	/// <summary>
	/// Passing false also returns both mochi sprites to their base textures; the fire and charcoal
	/// objects simply follow act.
	/// </summary>
	public void SetActFire( bool act )
	{
		if( mochi1Sprite != null && act == false ) {
			SetMochi1( 0 );
		}
		if(mochi2Sprite != null && act == false ) {
			SetMochi2( 0 );
		}
		if( fireSprite != null ) {
			 fireSprite.gameObject.SetActive( act );
		}
		if( chacoalOnSprite != null ) {
			chacoalOnSprite.gameObject.SetActive( act );
		}
	}

	void SetSprite( exSprite sprite, string texName )
	{
		// When the sprite already shows this texture, no new load starts, so repeated calls with
		// the same name leave a running load alone.
		if( sprite.GetNowTextureName().Equals( texName ) == true ) {
			return;
		}
		// Any pending load is cancelled before the switch; the new texture then loads at middle
		// priority and waits in m_SpriteWait for Update.
		sprite.CancelLoad();
		SpriteUtility.SetSpriteFromName(sprite, texName, ItemMaterialType.Default);
		sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
		if( m_SpriteWait.Contains( sprite ) == false ) {
			m_SpriteWait.Add( sprite );
		}
	}

	/// <summary>
	/// Index 1 to 3 picks a variant named with that index appended; any other value, 0 included,
	/// picks the base texture.
	/// </summary>
	public void SetMochi1( int index )
	{
		if( mochi1Sprite != null ) {
			if( index >= 1 && index <= 3 ) {
				SetSprite( mochi1Sprite, "3917_PRODRICECAKEGRILL_omoti1_" + index );
			} else {
				SetSprite( mochi1Sprite, "3917_PRODRICECAKEGRILL_omoti1" );
			}
		}
	}

	/// <summary>
	/// Works like SetMochi1, but for the second mochi sprite.
	/// </summary>
	public void SetMochi2( int index )
	{
		if( mochi2Sprite != null ) {
			if( index >= 1 && index <= 3 ) {
				SetSprite( mochi2Sprite, "3917_PRODRICECAKEGRILL_omoti2_" + index );
			} else {
				SetSprite( mochi2Sprite, "3917_PRODRICECAKEGRILL_omoti2" );
			}
		}
	}
}
