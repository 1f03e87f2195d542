/*
 * Drives the rascal character around a movable decoration house: it stands, walks, goes into the
 * house, sits, or jumps onto a stump, with each choice taken from the `RascalEventHouse` component
 * it finds. `Routine` first waits until a child of `EventBreedBox` carries a
 * `RascalCharacterParam`. It then loops forever: each pass picks one action and runs it as a
 * blocking coroutine. Every route point is passed through `RevisionTurn` before use, and facing
 * follows `IsTurned`. An interrupt watches the `ObjectManager`. When the object is no longer
 * fixed, the interrupt snaps the character into its idle pose and switches to the
 * `Rascal_DecoMove` state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Rascal_Decoparts : CharacterStateBase 
{
	/// <summary>
	/// Found in `Routine` on the same object as `m_Param`. Null until that object exists; every
	/// action coroutine reads it.
	/// </summary>
	RascalEventHouse m_DecoParts;
	RascalCharacterParam m_Param;
	/// <summary>
	/// The action currently being performed. Reset at the start of each main-loop pass and read by
	/// the action coroutines.
	/// </summary>
	RascalEventHouse.RoutineParam	m_RoutineParam;
	ObjectManager		m_ObjManager;
	EventBreedManager	m_EventBreed;
	/// <summary>
	/// Set when the decoration-moving interrupt fires. The next main-loop pass then forces a WAIT
	/// action and clears it.
	/// </summary>
	bool				m_DecoMove;
	bool				m_IsTurn;
	/// <summary>
	/// Starts at NUM and is updated after each completed action, so `GetNextAction` always receives
	/// the type that ran last.
	/// </summary>
	RascalEventHouse.ACTION_TYPE	m_PrevType	=	RascalEventHouse.ACTION_TYPE.NUM;
		
	public CharacterState_Rascal_Decoparts(	Character				chara, 
												CharacterAnimeManager	anime,
												object					param,
												bool					resume		)
		:	base(	chara,
					anime, 
					CharacterState.Rascal_Decoparts, 
					CharacterStateType.Free )
	{
		m_DecoParts		=	null;
		m_Param			=	null;
		m_RoutineParam	=	null;
		m_ObjManager	=	null;
		m_PrevType		=	RascalEventHouse.ACTION_TYPE.NUM;
		m_EventBreed	=	null;
		m_DecoMove		=	false;
		m_IsTurn		=	false;
		// Whenever `_DecopartsIsMoving` reports true, `_OnDecopartsMoving` takes over.
		RegisterInterrupt( _DecopartsIsMoving,  _OnDecopartsMoving );
	}

	/// <summary>
	/// False until `Routine` has found the `ObjectManager`, so the interrupt cannot fire during the
	/// initial search.
	/// </summary>
	bool _DecopartsIsMoving(){
		if( m_ObjManager == null ){
			return false;
		}
		return !( m_ObjManager.IsFixed() );
	}

	/// <summary>
	/// Places the character in its resting pose before handing `m_Param` to the move state, with
	/// `MoveObjFlag` raised. `_SitAction` later checks that flag to skip its walk-in.
	/// </summary>
	IEnumerator _OnDecopartsMoving(){
		RestoreShadow();
		UpdateDeco();
		m_DecoMove			=	true;
		m_Param.MoveObjFlag	=	true;
		ChangeState( CharacterState.Rascal_DecoMove, m_Param );
		yield return null;
	}

	/// <summary>
	/// Snaps the character to the action point of SIT when the house state is LEVEL1, otherwise to
	/// that of WAIT. It plays the matching sit-down or wait animation and faces left when the house
	/// is turned. Nothing happens if the house or the chosen param is missing.
	/// </summary>
	void UpdateDeco(){
		RascalEventHouse.RoutineParam	param	=	null;

		if( m_DecoParts != null ){
			bool	played	=	false;
			RascalEventUtil.STATE		state	=	RascalEventUtil.GetRascalHouseState();

			// `played` records that the sit pose was chosen, so the WAIT lookup and the wait
			// animation are skipped.
			if(	state == RascalEventUtil.STATE.LEVEL1 ){
				param	=	m_DecoParts.GetParam( RascalEventHouse.ACTION_TYPE.SIT );
				played	=	true;
			}

			if( !played ){
				param	=	m_DecoParts.GetParam( RascalEventHouse.ACTION_TYPE.WAIT );
			}

			if( param != null ){
				// `SetFront` runs before `Direction` is assigned, so the final left/right facing
				// below comes from the turned state.
				SetPosition( m_DecoParts.RevisionTurn( param.actionPoint ) );
				character.SetFront();
				if( !played ){
					PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				}
				else{
					PlayAnimeAsync( CharaAnime.Rascal_Sitdown, false );
				}

				// Turned house means face left, otherwise face right. The same rule is repeated
				// after every arrival in the action coroutines.
				if( m_DecoParts.IsTurned() ){
					character.Direction = Character.DIRECTION.Left;
				}
				else{
					character.Direction = Character.DIRECTION.Right;
				}
			}
		}
	}


	/// <summary>
	/// The first loop retries once per frame until a `RascalCharacterParam` appears, then caches
	/// its sibling components and the current turned state. The second loop never exits; each pass
	/// runs one action to completion.
	/// </summary>
	public override IEnumerator  Routine( object param_, bool resumed ){
		for( ; ; ){
			// Takes the first child that has the component; later children are ignored.
			foreach( Transform target in GameController.sInstance.EventBreedBox.transform ){
				RascalCharacterParam	param = target.GetComponent<RascalCharacterParam>();
				if(param != null ){
						m_Param	= param;
						break;
					}
			}
			// If the house component is missing, `UpdateDeco` and `m_IsTurn` are skipped, but the
			// search still ends because `m_Param` is set.
			if( m_Param != null ){
				m_DecoParts	=	m_Param.GetComponent<RascalEventHouse>();
				m_ObjManager=	m_Param.GetComponent<ObjectManager>();
				m_EventBreed=	m_Param.GetComponent<EventBreedManager>();
				if( m_DecoParts != null ){
					UpdateDeco();
					m_IsTurn	=	m_DecoParts.IsTurned();
					yield return null;
				}
			}
			if( m_Param != null ){
					break;
				}
				yield return null;
		}
		for(;;){
			m_RoutineParam	=	null;
			RascalEventUtil.STATE		state	=	RascalEventUtil.GetRascalHouseState();
			// While the house is at LEVEL1, sitting overrides the normal choice on every pass.
			// This does not update `m_PrevType`.
			if( (m_DecoParts != null ) && ( state == RascalEventUtil.STATE.LEVEL1 ) ){
				m_RoutineParam =	m_DecoParts.GetParam( RascalEventHouse.ACTION_TYPE.SIT );
				if( m_RoutineParam != null ){
					RunAsyncAndBlockedResume( _SitAction(), null, null );
					yield return null;
					continue;
				}
			}

			if( m_DecoParts != null ){
				// The chosen action is also handed back to the house through `SetRoutineParam`.
				m_RoutineParam = m_DecoParts.GetNextAction( m_PrevType );
				m_DecoParts.SetRoutineParam( m_RoutineParam );
			}

			if( m_Param != null ){
				m_Param.MoveObjFlag	=	false;
			}

			// After a move or a flip of the house, WAIT replaces the chosen action, so the
			// character first walks to the new WAIT point. `m_IsTurn` is refreshed so this only
			// happens once per change.
			if( m_DecoMove || ( m_IsTurn != m_DecoParts.IsTurned() ) ){
				m_RoutineParam	=	m_DecoParts.GetParam( RascalEventHouse.ACTION_TYPE.WAIT );
				m_DecoMove	=	false;
				m_IsTurn	=	m_DecoParts.IsTurned();
			}

			// With no action available, the wait animation plays for one step and the loop asks
			// again.
			if( m_RoutineParam == null ){
				PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				yield return null;
			}
			else{
				switch( m_RoutineParam.actionType ){
					case RascalEventHouse.ACTION_TYPE.WAIT:
						RunAsyncAndBlockedResume( _WaitAction(), null, null );
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.WALK:
						RunAsyncAndBlockedResume( _WalkAction(), null, null );
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.HOUSE:
						RunAsyncAndBlockedResume( _HouseAction(), null, null );
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.SIT:
						RunAsyncAndBlockedResume( _SitAction(), null, null );
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.STUMP_STAND:
						RunAsyncAndBlockedResume( _StumpStandAction(), null, null );
						yield return null;
						break;
				}
				// Recorded only for actions that actually ran; the null branch leaves the previous
				// type unchanged.
				m_PrevType	= m_RoutineParam.actionType;

				if( m_Param != null ){
					m_Param.MoveObjFlag	=	false;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Walks to the first route point, then holds the wait animation facing front until the
	/// per-frame `deltaTime` sum reaches 2 seconds.
	/// </summary>
	IEnumerator _WaitAction(){
		List<Vector3>	toActionPoints	=	m_RoutineParam.actionRoute;
		toActionPoints	=	m_DecoParts.RevisionTurn( toActionPoints );

		UpdateDirection( this.character.transform.localPosition, toActionPoints[0] );
		PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[0], GetDistance( toActionPoints[0] ) );
		yield return null;

		// Time is added after each yield. With 60 fps frames of about 0.0167 s, the loop runs
		// roughly 120 frames.
		float	time	=	0.0f;
		for(;;){
			PlayLoop( CharaAnime.Rascal_Wait );
			character.SetFront();
			yield return null;
			time	+=	Time.deltaTime;
			if( time >= 2.0f ){
				break;
			}
		}
	}

	/// <summary>
	/// Repeatedly walks to a randomly chosen route point other than the last one visited. A
	/// repeated pick costs one wait step and is redrawn.
	/// </summary>
	IEnumerator _WalkAction(){
		List<Vector3>	toActionPoints	=	m_RoutineParam.actionRoute;
		toActionPoints	=	m_DecoParts.RevisionTurn( toActionPoints );
		int	index	=	-1;
		for(;;){
			// The integer overload excludes the upper bound, so the index is always 0 to Count-1.
			int	pickedIndex	=	UnityEngine.Random.Range( 0, toActionPoints.Count );
			if( index != pickedIndex ){
				index	=	pickedIndex;
			}
			else{
				PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				yield return null;
				continue;
			}
			UpdateDirection( this.character.transform.localPosition, toActionPoints[index] );
			PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[index], GetDistance( toActionPoints[index] ) );
			yield return null;
			// `Range(0, 100)` gives 0–99, so values 0–60 (61 of 100) just wait. The other 39 play
			// the glad sequence with a sound.
			if( UnityEngine.Random.Range( 0, 100 ) <= 60 ){
				PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				yield return null;
			}
			else{
				character.SetFront();
				PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				yield return null;

				// `GladFlag` is up only while the glad animation plays.
				m_DecoParts.GladFlag	=	true;

				SoundManager.GetInstance().Play( SoundManager.SE.RASCAL1, -1 );

				PlayAnimeAsync( CharaAnime.Rascal_Glad, false );
				yield return null;
				m_DecoParts.GladFlag	=	false;

				PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
				yield return null;
			}
			// Values 0–50 (51 of 100) end the walk, so on average about two points are visited per
			// action.
			if( UnityEngine.Random.Range( 0, 100 ) <= 50 ){
				break;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Walks to route[0], opens the door and walks to route[1]. It then plays the house animation,
	/// closes the door and starts the smoke, placing the character at the action point. After 11
	/// seconds it reverses all of this and walks back to route[0]. The route needs at least two
	/// points.
	/// </summary>
	IEnumerator _HouseAction(){
		List<Vector3>	toActionPoints	=	m_DecoParts.RevisionTurn( m_RoutineParam.actionRoute );

		UpdateDirection( this.character.transform.localPosition, toActionPoints[0] );
		PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[0], GetDistance( toActionPoints[0] ) );
		yield return null;
		m_DecoParts.Door( true );

		// The route goes through `RevisionTurn` again for this leg, so it uses whatever that
		// returns now rather than the first list.
		toActionPoints		= m_DecoParts.RevisionTurn( m_RoutineParam.actionRoute );
		
		UpdateDirection( this.character.transform.localPosition, toActionPoints[1] );
		PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[1], GetDistance( toActionPoints[1] ) );
		yield return null;

		SoundManager.GetInstance().Play( SoundManager.SE.RASCAL2, -1 );

		// `HouseFlag` is raised here and dropped once 1 second has passed. The wait itself runs
		// until 11 seconds.
		m_DecoParts.PlayHouseAnim();
		m_DecoParts.Door( false );
		m_DecoParts.SmokeActive( true );
		m_DecoParts.HouseFlag = true;

		SetPosition( m_DecoParts.RevisionTurn( m_RoutineParam.actionPoint) );
		yield return null;

		// Example: at 1.2 s the flag is cleared, and it is cleared again on each later frame. The
		// loop ends on the first frame reaching 11 s.
		float	time	=	0.0f;
		for(;;){
			time	+=	Time.deltaTime;
			if( time >= 1.0f ){
				m_DecoParts.HouseFlag = false;
			}
			if( time >= 11.0f ){
				break;
			}
			yield return null;
		}

		m_DecoParts.Door( true );
		m_DecoParts.SmokeActive( false );

		// Reappears at the door point (route[1]) before walking out to route[0], where the door is
		// closed again.
		SetPosition(  toActionPoints[1] );
		yield return null;

		toActionPoints		= m_DecoParts.RevisionTurn( m_RoutineParam.actionRoute );
		
		UpdateDirection( this.character.transform.localPosition, toActionPoints[0] );
		PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[0], GetDistance( toActionPoints[0] ) );
		yield return null;

		m_DecoParts.Door( false );
	}

	/// <summary>
	/// Walks the route forward, then sits by sliding from a midpoint to the action point. It stays
	/// seated until the house leaves LEVEL1, then stands and walks the route in reverse. If
	/// `MoveObjFlag` is set, the walk-in and sit-down are skipped and the flag is cleared, since
	/// `UpdateDeco` already placed the character seated.
	/// </summary>
	IEnumerator _SitAction(){
		List<Vector3>	toActionPoints	=	m_RoutineParam.actionRoute;
		Vector3			endPoint		=	m_RoutineParam.actionPoint;
		Vector3			middlePosition	=	Vector3.zero;
		Vector3			toPosition		=	Vector3.zero;
		int				index			=	0;

		toActionPoints	= m_DecoParts.RevisionTurn( toActionPoints );
		endPoint		= m_DecoParts.RevisionTurn( endPoint       );

		// Midpoint halfway between the last route point and the sit point. Example: last (0,0,0)
		// and end (2,1,0) give (1,0.5,0).
		middlePosition = Vector3.Lerp( toActionPoints[toActionPoints.Count - 1], endPoint, 0.5f );
		toPosition	   = endPoint;

		// Entering this branch requires a non-null `m_Param`.
		if( m_Param != null && !m_Param.MoveObjFlag ){
			for(;;){
				UpdateDirection( this.character.transform.localPosition, toActionPoints[index] );
					PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[index], GetDistance( toActionPoints[index] ) );
					yield return null;
					index++;
					if( index >= toActionPoints.Count ){
						break;
					}
			}
			character.SetFront();
			if( m_DecoParts.IsTurned() ){
				character.Direction = Character.DIRECTION.Left;
			}
			else{
				character.Direction = Character.DIRECTION.Right;
			}

			yield return null;
			animeManager.Play( CharaAnime.Rascal_Sitdown );
			float	time	=	0.0f;
			float	sitTime	=	0.2f;
			// `time / sitTime` can pass 1 on the last frame; `Vector3.Lerp` clamps it, so the
			// position ends exactly on `toPosition`. Example: at 0.1 s the character is halfway
			// from the midpoint.
			while( time < sitTime ){
					time	+= Time.deltaTime;
					SetPosition( Vector3.Lerp( middlePosition, toPosition, time / sitTime ) );
					yield return null;
				}
		}
		else{
			m_Param.MoveObjFlag	=	false;
		}

		// Blocks for as long as the house state stays LEVEL1, checking once per frame.
		for(;;){
			if( RascalEventUtil.GetRascalHouseState() != RascalEventUtil.STATE.LEVEL1 ){
				break;
			}
			yield return null;
		}

		character.SetFront();
		if( m_DecoParts.IsTurned() ){
			character.Direction	=	Character.DIRECTION.Left;
		}
		else{
			character.Direction	=	Character.DIRECTION.Right;
		}

		yield return null;

		animeManager.Play( CharaAnime.Rascal_Situp );
		yield return null;

		float	timeb	=	0.0f;
		float	sitUpTime	=	0.25f;
		// Stand-up slide back to the midpoint over 0.25 s, the reverse of the sit-down slide.
		while( timeb < sitUpTime ){
				timeb	+= Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, timeb / sitUpTime ) );
				yield return null;
		}

		// Retraces the route from its last point down to index 0.
		index = toActionPoints.Count - 1;
		for(;;){
			if( index < 0 ){
				break;
			}
			UpdateDirection( this.character.transform.localPosition, toActionPoints[ index ] );
				PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[ index ], GetDistance( toActionPoints[ index ] ) );
				yield return null;
				index--;
		}

		yield return null;
	}
	/// <summary>
	/// Walks the route, jumps onto the action point and cheers four times with a sound each time.
	/// It then jumps back to the last route point and walks the remaining points in reverse.
	/// `StumpFlag` is raised only from the jump start until the character faces front on the stump.
	/// </summary>
	IEnumerator _StumpStandAction(){
			
		List<Vector3>	toActionPoints	=	m_RoutineParam.actionRoute;
		Vector3			endPoint		=	m_RoutineParam.actionPoint;

		toActionPoints	= m_DecoParts.RevisionTurn( toActionPoints );
		endPoint		= m_DecoParts.RevisionTurn( endPoint       );

		int				index			=	0;
		for(;;){
			UpdateDirection( this.character.transform.localPosition, toActionPoints[index] );
			PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[index], GetDistance( toActionPoints[index] ) );
			yield return null;
			index++;
			if( index >= toActionPoints.Count ){
				break;
			}
		}

		// The direction to the stump is set before the jump, since the jump itself does not change
		// facing.
		m_DecoParts.StumpFlag	=	true;
		UpdateDirection( this.character.transform.localPosition, endPoint );
		Rascal_PlayJumpMotionAsync( endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		character.SetFront();
		if( m_DecoParts.IsTurned() ){
			character.Direction	=	Character.DIRECTION.Left;
		}
		else{
			character.Direction	=	Character.DIRECTION.Right;
		}
		yield return null;

		m_DecoParts.StumpFlag	=	false;
		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		// Each of the four cheers is the same sound, glad and wait trio.
		SoundManager.GetInstance().Play( SoundManager.SE.RASCAL2, -1 );

		PlayAnimeAsync( CharaAnime.Rascal_Glad, false );
		yield return null;

		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		SoundManager.GetInstance().Play( SoundManager.SE.RASCAL2, -1 );

		PlayAnimeAsync( CharaAnime.Rascal_Glad, false );
		yield return null;

		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		SoundManager.GetInstance().Play( SoundManager.SE.RASCAL2, -1 );

		PlayAnimeAsync( CharaAnime.Rascal_Glad, false );
		yield return null;

		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		SoundManager.GetInstance().Play( SoundManager.SE.RASCAL2, -1 );

		PlayAnimeAsync( CharaAnime.Rascal_Glad, false );
		yield return null;

		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		// The return jump lands on the last route point, which is why the walk back starts one
		// index earlier.
		UpdateDirection( this.character.transform.localPosition, toActionPoints[toActionPoints.Count - 1] );
		Rascal_PlayJumpMotionAsync( toActionPoints[toActionPoints.Count - 1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		PlayAnimeAsync( CharaAnime.Rascal_Wait, false );
		yield return null;

		// Example with 3 route points: jump back to [2], then walk to [1] and [0]. With 1 point
		// the loop is skipped.
		index	=	toActionPoints.Count - 2;
		for(;;){
			if( index < 0 ){
				break;
			}
			UpdateDirection( this.character.transform.localPosition, toActionPoints[ index ] );
			PlayLoopAnimeAndMoveAsync( CharaAnime.Rascal_Walk, toActionPoints[ index  ], GetDistance( toActionPoints[ index ] ) );
			yield return null;
			index--;
		}
	}

	/// <summary>
	/// Builds the facing from two flags. Left is set when the target is to the left. FrontRight is
	/// set unless the start is more than 0.09 above the target. The initial Right value is always
	/// overwritten.
	/// </summary>
	void UpdateDirection( Vector3 fromPosition, Vector3 toPosition ){
		Character.DIRECTION direction = Character.DIRECTION.Right;
		const float compareValue = 0.09f;
			// Example: from (1,1) to (0,0.95) sets Left because 1 > 0, and also FrontRight because
			// 1 > 1.04 is false.
			direction = ( fromPosition.x > toPosition.x ? Character.DIRECTION.Left : 0 ) |
					( fromPosition.y > ( toPosition.y + compareValue ) ? 0 : Character.DIRECTION.FrontRight );
		character.Direction = direction;
	}

	/// <summary>
	/// Distance in x and y only, with z ignored, doubled. Example: from (0,0,5) to (3,4,0) gives 5
	/// × 2 = 10.
	/// </summary>
	float GetDistance( Vector3 target ){
		Vector3	myPos	=	this.character.transform.localPosition;
		Vector3	tarPos	=	target;
		myPos.z		= 0.0f;
		tarPos.z	= 0.0f;
		return ( Vector3.Distance( myPos, tarPos ) * 2 );
	}

	/// <summary>
	/// Jumps along a curve whose control point is midway between the two points and `jumpHeight`
	/// above the higher one, then blocks until `_Rascal_PlayJumpMotion` finishes.
	/// </summary>
	protected void Rascal_PlayJumpMotionAsync(
			Vector3 toPosition,
			float moveSpeed = 7.2f,
			float jumpHeight = 3.4f )
	{

		Vector3 fromPosition = GetPosition();
		Vector3 position = ( fromPosition + toPosition ) * 0.5f;
		// Example: from (0,0) to (4,2) with height 3.4, the control point is (2,5.4).
		position.y = Mathf.Max( fromPosition.y, toPosition.y ) + jumpHeight;

		RunAsyncAndBlockedResume( 
				_Rascal_PlayJumpMotion( fromPosition, position, toPosition, moveSpeed ) );
	}

	/// <summary>
	/// Moves the character along the three-point path over `length / moveSpeed` seconds. The shadow
	/// slides in a straight line and fades out over the first 20% of the jump and back in over the
	/// last 20%. Afterwards the shadow's colour and offset are restored and the character snaps to
	/// the target.
	/// </summary>
	private IEnumerator _Rascal_PlayJumpMotion(
			Vector3 fromPosition,
			Vector3 middlePosition,
			Vector3 toPosition,
			float moveSpeed )
	{
		Bezier2 path = new Bezier2( fromPosition, middlePosition, toPosition );

		animeManager.PlayLoop( CharaAnime.Rascal_Jump, false );

		// Example: a path length of 14.4 at speed 7.2 gives 2 seconds, and `ratio` is elapsed time
		// times 0.5.
		float time = path.GetLength() / moveSpeed;
		float invTime = 1.0f / time;
		float t = 0.0f;
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();

		// The shadow is shown or hidden only if it was active when the jump began; an initially
		// hidden shadow stays hidden.
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;

		Vector3 beginShadow = character.transform.position
				+ DEFAULT_SHADOW_LOCALPOSITION;
		// The shadow's end point is the start offset by the same displacement as the character.
		Vector3 endShadow = beginShadow + toPosition - fromPosition;

		const float shadowWeight = 0.200f;

		while( t < time ){
			float ratio = Mathf.Clamp01( t * invTime );

			bool active = false;
			// Alpha falls from 1 to 0 as ratio goes 0 to 0.2 (0.1 gives 0.5). It rises from 0 to 1
			// over 0.8 to 1 (0.9 gives 0.5). In between the shadow is hidden.
			if( ratio < shadowWeight ){
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f - ratio / shadowWeight );
			}else if( ratio > 1.0f - shadowWeight ){
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f,
						( ratio - 1.0f + shadowWeight ) / shadowWeight );
			}else{
				active = false;
			}

			// `SetActive` is called only when the wanted state changes, not on every frame.
			if( beginShadowActived && shadowActived != active ){
				shadowActived = active;
				shadowTransform.gameObject.SetActive( active );
			}

			shadowTransform.position = Vector3.Lerp(
					beginShadow, endShadow, ratio );

			SetPosition( path.GetPointAtTime( ratio ) );

			t += Time.deltaTime;
			yield return null;
		}

		// The loop can end before ratio reaches 1, so colour, shadow offset and position are set
		// to their final values here.
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;

		SetPosition( toPosition );

		yield return null;
	}
}
