/*
 * Supplies the shared behaviour for character states. Each concrete state drives its Character by
 * pushing coroutines (moves, jumps, animations, waits) through RunAsyncAndBlockedResume and
 * yielding once after each push. Grid travel runs an A* search in CalculatePath that fills the
 * per-instance paths list; the Goto routines then consume it through _GetNextMovePosition, which
 * merges runs of steps that a straight line can cover. The linear movers share instance flags
 * (moved, resetMoved, continueMoved, inMoveLinear and the moveLinear values), so tap reactions can
 * read the current segment and object-tracking interrupts can stop a move. The search containers
 * and node pools are static and shared by every instance, and CalculatePath empties them before it
 * returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a back reference to its Character and animation manager for its whole life. Routine,
/// OnFinished, Update and SetParam do nothing here and are meant to be overridden.
/// </summary>
public class CharacterStateBase {
	/// <summary>
	/// State is the state id this object was built for, and StateType is its category, which
	/// IsWorkState and IsPlayState compare against.
	/// </summary>
	public readonly CharacterState State;
	public readonly Character character;
	/// <summary>
	/// Animation player used for every Play and PlayLoop call, and the owner of the shadow object
	/// that the jump routines fade and move.
	/// </summary>
	protected CharacterAnimeManager animeManager;
	public readonly CharacterStateType StateType;
	/// <summary>
	/// One registered interrupt: a condition polled by CheckInterrupt, plus either a routine
	/// factory or an action to run at once. Each constructor fills one of the two and leaves the
	/// other null.
	/// </summary>
	private class INTERRUPT_INFO {
		public ConditionDelegate	condition;
		public CharacterRoutine		routine;
		public System.Action immediateAction;
		public INTERRUPT_INFO(ConditionDelegate condition_, CharacterRoutine routine_) {
			condition = condition_;
			routine = routine_;
			this.immediateAction = null;
		}
		public INTERRUPT_INFO(ConditionDelegate condition_, System.Action action) {
			condition = condition_;
			routine = null;
			immediateAction = action;
		}
	};
	/// <summary>
	/// Interrupts in registration order. CheckInterrupt tests them front to back and acts only on
	/// the first whose condition holds.
	/// </summary>
	List < INTERRUPT_INFO > 	interruptList;
	/// <summary>
	/// Number of interrupts still running. While it is above zero, CheckInterrupt returns at once,
	/// so an interrupt cannot fire again, or let another fire, before it finishes.
	/// </summary>
	int							interrupting;
	public TapReactionContext	DefaultTapReaction;
	public  Character.ROUTINE_TRAITS			RoutineTraits;
	/// <summary>
	/// Cached in the constructor. Every position, rotation and scale helper below works on it in
	/// local space, so positions here are relative to the character's parent.
	/// </summary>
	private Transform			characterTransform;

	/// <summary>
	/// Defaults for the curved jump helpers: travel speed along the curve in units per second, and
	/// the height added above the higher of the two end points.
	/// </summary>
	public const float DEFAULT_JUMP_SPEED = 7.2f;
	public const float DEFAULT_JUMP_HEIGHT = 3.4f;
	/// <summary>
	/// Multiplies frame time while the character's renderer is off screen during warp-enabled
	/// linear moves. The movers halve it again, up to four times, while the next step would still
	/// land inside the viewport, so the multiplier never drops below 32 / 16 = 2.
	/// </summary>
	private const float WARP_SPEED_MULTIPLIER_ON_INVISIBLE = 32f;
	/// <summary>
	/// Used both as the default speed factor for crawling (multiplied by RunningSpeed in
	/// GotoSpecifyAnimeLiner) and as a distance margin. It is the shortest remaining length that
	/// triggers a slide in the tumble routines, and the end trim and side offset in
	/// IsLinearMovable.
	/// </summary>
	private const float CRAWL_SPEED = 0.1f;
	/// <summary>
	/// Added to y to form z in NormalizePosition, so depth follows vertical position. For example,
	/// y = 3 gives z = 2.99.
	/// </summary>
	public const float NORMALIZE_POSITION_REVISION = -0.01f;
	/// <summary>
	/// Shadow offset under the character. The jump routines and RestoreShadow put the shadow back
	/// here after moving it.
	/// </summary>
	public static readonly Vector3 DEFAULT_SHADOW_LOCALPOSITION = new Vector3( 0.0f, -0.25f, 0.01f );

	/// <summary>
	/// The character, animation manager and ids are fixed for the life of the state object. The
	/// interrupt list starts empty.
	/// </summary>
	public CharacterStateBase( Character chara, CharacterAnimeManager anime, CharacterState state, CharacterStateType stateType ) {
		interruptList = new List < INTERRUPT_INFO >();
		characterTransform = chara.transform;
		character = chara;
		animeManager = anime;
		State = state;
		StateType = stateType;
	}

	/// <summary>
	/// Default state body. Its iterator finishes on the first MoveNext without yielding a frame.
	/// </summary>
	public virtual IEnumerator Routine( object param, bool resume ) {
		yield break;
	}

	public virtual void OnFinished( ) {
	}

	public virtual void Update() {
	}

	public virtual void SetParam( object param ) {}

	public bool IsWorkState() {
		return StateType == CharacterStateType.Work;
	}

	public bool IsPlayState() {
		return StateType == CharacterStateType.Play;
	}

	protected CatParam Param {
		get { return character.Param; }
	}

	protected void ChangeState( CharacterState state, object param = null ) {
		character.ChangeState( state, param );
	}

	/// <summary>
	/// Hands the routine to Character.PushRoutine with no traits. Every caller in this class
	/// follows the push with yield return null, giving up the frame right after queuing.
	/// onCompleted is passed through unchanged; Escape, Shudder and CheckInterrupt use it to undo
	/// state when the routine ends.
	/// </summary>
	protected void RunAsyncAndBlockedResume( IEnumerator routine, TapReactionContext tapReaction = null, System.Action onCompleted = null) {
		character.PushRoutine( routine, Character.ROUTINE_TRAITS.None, tapReaction, onCompleted );
	}
	/// <summary>
	/// Same as the overload above, but lets the caller pass routine traits, as Jump and _MoveSlope
	/// do to block escape, auto walk and suspend.
	/// </summary>
	protected void RunAsyncAndBlockedResume( IEnumerator routine, Character.ROUTINE_TRAITS traits, TapReactionContext tapReaction = null, System.Action onCompleted = null) {
		character.PushRoutine( routine, traits, tapReaction, onCompleted );
	}
	public delegate IEnumerator CharacterRoutine();
	public delegate bool ConditionDelegate();
	/// <summary>
	/// Returns the entry itself as an opaque handle. Pass it back unchanged to UnregisterInterrupt;
	/// that method casts it, so a handle of any other type throws InvalidCastException.
	/// </summary>
	protected object RegisterInterrupt( ConditionDelegate condition, CharacterRoutine routine ) {
		INTERRUPT_INFO info = new INTERRUPT_INFO( condition, routine );
		interruptList.Add( info );
		return info;
	}
	/// <summary>
	/// Registers a condition whose action runs synchronously inside CheckInterrupt, with no routine
	/// pushed.
	/// </summary>
	protected object RegisterInterruptImmediateAction( ConditionDelegate condition, System.Action action ) {
		INTERRUPT_INFO info = new INTERRUPT_INFO( condition, action );
		interruptList.Add( info );
		return info;
	}
	protected void UnregisterInterrupt( object handle ) {
		interruptList.Remove( ( INTERRUPT_INFO ) handle );
	}
	/// <summary>
	/// Meant to be polled. It stops after the first true condition. An immediate action runs with
	/// the guard raised. A routine is pushed only when the character is not stopped, and the guard
	/// stays raised until that routine's completion callback lowers it.
	/// </summary>
	public void CheckInterrupt() {
		// Blocks re-entry while an immediate action is on the stack or a pushed interrupt routine
		// is still running.
		if( interrupting > 0 ) return;
		List < INTERRUPT_INFO > list = interruptList;
		for( int i = 0, j = list.Count; i < j; ++i ) {
			INTERRUPT_INFO info = list[ i ];
			if( info.condition() ) {
				if( info.immediateAction != null ) {
					++interrupting;
					info.immediateAction();
					--interrupting;
				}
				// If the character is stopped, the routine is not pushed and the counter is left
				// as it was, so the next poll can test the interrupts again.
				if( !character.IsStop() && info.routine != null ) {
					++interrupting;
					// The increment is paired with the completion lambda rather than a decrement
					// after the call, because the routine runs later over several frames.
					character.PushRoutine( info.routine(), Character.ROUTINE_TRAITS.None, null, () => { --interrupting; } );
				}
				// Scanning ends at the first match even when that entry ran nothing, so later
				// entries wait for a later poll.
				break;
			}
		}
	}

	protected bool RequestingAbort() {
		return character.RequestingAbort();
	}

	protected bool IsNextStateWorking() {
		return character.IsNextStateWorking();
		
	}

	public void Exit() {
		character.Exit( this );
	}

	protected Vector3 GetPosition() {
		return characterTransform.localPosition;
	}

	protected void SetPosition( Vector3 v ) {
		characterTransform.localPosition = v;
	}

	/// <summary>
	/// Writes v with z recomputed from y, keeping depth in step with height on screen.
	/// </summary>
	protected void SetNormalizePosition( Vector3 v ) {
		characterTransform.localPosition = NormalizePosition( v );
	}

	protected Vector3 GetGlobalPos(){
		return characterTransform.position;
	}

	/// <summary>
	/// Only the z angle is used. Unity returns it in the range 0 to 360, and the rotating routines
	/// use Mathf.LerpAngle so the wrap at 360 is crossed the short way.
	/// </summary>
	protected float GetRotate() {
		return characterTransform.localRotation.eulerAngles.z;
	}

	/// <summary>
	/// Replaces the whole local rotation, so any x or y rotation set elsewhere is cleared.
	/// </summary>
	protected void SetRotate( float z ) {
		characterTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, z );
	}

	protected Vector3 GetScale() {
		return characterTransform.localScale;
	}

	protected void SetScale( Vector3 scale ) {
		characterTransform.localScale = scale;
	}

	/// <summary>
	/// Iterator form of GladAndQuit for places that need an IEnumerator. The state change happens
	/// on the first MoveNext, and the iterator ends there.
	/// </summary>
	protected IEnumerator GladAndQuitRoutine() {
		GladAndQuit();
		yield break;
	}

	protected void GladAndQuit() {
		ChangeState( CharacterState.Glad );
	}

	/// <summary>
	/// Pushes a countdown that subtracts frame time each frame. A value of zero or less ends on the
	/// first step without waiting a frame.
	/// </summary>
	protected void WaitForSecond( float s ) {
		RunAsyncAndBlockedResume( _WaitForSecond( s ) );
	}
	
	private IEnumerator _WaitForSecond( float s ) {
		while( s > 0.0f ) {
			s -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Compares the target's localPosition with this character's localPosition, so the two should
	/// share a parent space for the result to mean anything.
	/// </summary>
	protected void SetLookDirectionLR( MonoBehaviour target, bool reverse = false ) {
		SetLookDirectionLR( target.transform.localPosition, reverse );
	}
	/// <summary>
	/// Faces right when the target is strictly to the right, otherwise left; an equal x therefore
	/// faces left. reverse swaps both results.
	/// </summary>
	protected void SetLookDirectionLR( Vector3 target, bool reverse = false ) {
		if( target.x > GetPosition().x ) {
			if( reverse ) character.SetLeft(); else character.SetRight();
		} else { 
			if( reverse ) character.SetRight(); else character.SetLeft();
		}
	}

	/// <summary>
	/// Back when the target is strictly above, otherwise front, including an equal y.
	/// </summary>
	protected void SetLookDirectionUB( Vector3 target ) {
		if( target.y > GetPosition().y ) {
			character.SetBack();
		} else {
			character.SetFront();
		}
	}

	protected void SetLookDirection( Vector3 target ) {
		SetLookDirectionLR( target );
		SetLookDirectionUB( target );
	}

	/// <summary>
	/// Pushes a wait of t seconds of frame time, optionally with the looping Wait animation. The
	/// animation keeps looping after the wait ends, until something else plays.
	/// </summary>
	protected void WaitAsync( float t, bool playAnime = true ) {
		RunAsyncAndBlockedResume( _WaitReady( t, playAnime ) );
	}
	private IEnumerator _WaitReady( float t, bool playAnime ) {
		if( playAnime ) {
			animeManager.PlayLoop( CharaAnime.Wait );
		}
		while( t > 0.0f ) {
			t -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Faces the target and plays one watering loop. It stops early if the target object moved or
	/// an abort was requested; otherwise it finishes with a randomly chosen care animation.
	/// </summary>
	protected IEnumerator Watering( MonoBehaviour target ) {
		SetLookDirectionLR( target );
		PlayAnimeAsync( CharaAnime.WateringRepeat );
		yield return null;
		// moved is set by _WaitFixedObject when a registered target starts moving; RequestingAbort
		// reflects the character's own abort request.
		if( IsObjectMoved() || RequestingAbort() ) yield break;


		// A roll of 0–19 (20%) plays FarmCare, 20–59 (40%) plays WateringLong, and 60–99 (40%)
		// plays Watering.
		int per = UnityEngine.Random.Range( 0, 100 );
		if( per < 20 ) {
			PlayAnimeAsync( CharaAnime.FarmCare );
		} else if( per < 60 ) {
			PlayAnimeAsync( CharaAnime.WateringLong );
		} else {
			PlayAnimeAsync( CharaAnime.Watering );
		}
		yield return null;
	}

	/// <summary>
	/// Tap handler for running. A tap during a linear move makes the character hop and slide
	/// forward along its current segment, then get up and continue the move. Otherwise it tumbles
	/// in place. Either way it ends angry unless escaping.
	/// </summary>
	protected IEnumerator RunningTapReaction() {
		// Only reacts while the Run loop is the current animation; a tap during any other
		// animation does nothing.
		if( animeManager.CurrentAnime != CharaAnime.Run ) yield break;

		// Outside a linear move there is no segment to slide along, so the character just tumbles
		// where it stands.
		if( !inMoveLinear ) {
			PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
		} else {
			// Distance still left on the current segment. Example: moveLinearParsent 0.4 on a
			// 5-unit segment leaves 0.6 × 5 = 3 units.
			float remainLength = ( 1.0f - moveLinearParsent ) * moveLinearLength;
			// Less than 0.1 unit left is too short to slide, so the else branch tumbles in place
			// instead.
			if( remainLength > CRAWL_SPEED ) {
				float airLength = moveLinearSpeed * character.slipAirParam2;
				float slipLength = moveLinearSpeed * character.slipParam1;
				float length = airLength + slipLength;
				float height = character.slipAirParam1;
				// Shrinks the hop and slide so they never overshoot the segment. Example: speed 4,
				// slipAirParam2 0.5 and slipParam1 0.5 give air 2 + slide 2 = 4 units; with 3
				// units left, d = 0.75, so the air leg is 1.5, the slide 1.5, the total 3, and the
				// height is three quarters of slipAirParam1.
				float d = length > remainLength ? remainLength / length : 1f;

				airLength *= d;
				slipLength *= d;
				length *= d;
				height *= d;


				// Direction of travel per unit of segment length, so middle and last fall on the
				// current segment ahead of the character.
				Vector3 dp = ( moveLinearToPosition - moveLinearFromPosition ) / moveLinearLength;
				Vector3 first = GetPosition();
				Vector3 middle = first + dp * airLength;
				Vector3 last = first + dp * length;

				animeManager.Play( CharaAnime.Tumble1 );
				// The airborne leg arcs from the current position to middle. Its control point is
				// raised by height along Character.JumpVector above their midpoint.
				Bezier2 bezier = new Bezier2( first, ( first + middle ) * 0.5f + Character.JumpVector * height, middle );
				{
					// Air time is air distance over move speed, so the hop keeps the running pace;
					// before scaling this is exactly slipAirParam2 seconds.
					float time = airLength / moveLinearSpeed;
					for( float t = 0f; t < time; ) {
						float dt = Time.deltaTime;
						t += dt;
						float ratio = Mathf.Clamp01( t / time );
						SetPosition( bezier.GetPointAtTime( ratio ) );
						yield return null;
					}
				}
				// Snaps to the exact end of the arc, since the last frame's ratio is clamped but
				// frame steps rarely hit it exactly.
				SetPosition( middle );

				{
					// The slide always lasts slipParam1 seconds, even when d has shortened its
					// distance, so a shortened slide moves more slowly.
					float time = character.slipParam1;
					for( float t = 0f; t < time; ) {
						float dt = Time.deltaTime;
						t += dt;
						float ratio = Mathf.Clamp01( t / time );
						// Linear for the first half, then -2r² + 4r - 1 for the second, which
						// decelerates into the stop. r = 0.5 gives 0.5, so the two halves meet; r
						// = 0.75 gives 0.875; r = 1 gives 1.
						if( ratio > 0.5f ) ratio = ( -ratio - ratio ) * ( ratio - 2.0f ) - 1.0f;
						SetPosition( Vector3.Lerp( middle, last, ratio ) );
						yield return null;
					}
				}
				SetPosition( last );

				// Lies on the ground for a random time between slipMinDownTime and slipMaxDownTime
				// before the get-up animation.
				WaitAsync( UnityEngine.Random.Range( character.slipMinDownTime, character.slipMaxDownTime ) );
				yield return null;

				PlayAnimeAsync( CharaAnime.Tumble2 );
				yield return null;

				// When the interrupted linear move next runs, it sees continueMoved and restarts
				// its segment from where the slide ended, with fresh timing, instead of continuing
				// its old interpolation.
				SetContinueMoved();
			} else {
				PlayAnimeAsync( CharaAnime.Tumble );
				yield return null;
			}

		}
		// Finishes angry unless the character is fleeing through Escape, which sets Escaping for
		// the length of its routine.
		if( !character.Escaping ) {
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;
		}
	}

	/// <summary>
	/// Tap handler for walking. The reaction is picked from the character's percentage parameters,
	/// and a tap tumble may be followed by anger.
	/// </summary>
	protected IEnumerator WalkTapReaction() {
		CharaAnime currentAnime = animeManager.CurrentAnime;
		CharaAnime nextAnime = CharaAnime.None;
		// A tap while already tumbling is ignored, and a tap while angry simply plays anger again.
		if( currentAnime == CharaAnime.Tumble ) {
			yield break;
		} else if( currentAnime == CharaAnime.Angry ) {
			nextAnime = CharaAnime.Angry;
		} else {
			// Cumulative bands over one roll of 0–99. Example: with GladInWalkingTap 20,
			// TumbleInWalkingTap 10 and AngryInWalkingTap 30, rolls 0–19 are glad, 20–29 tumble,
			// 30–59 angry, and 60–99 surprise.
			int per = UnityEngine.Random.Range( 0, 100 );
			if( per < Param.GladInWalkingTap ) {
				nextAnime = CharaAnime.Glad;
			} else if( per < Param.GladInWalkingTap + Param.TumbleInWalkingTap ) {
				nextAnime = CharaAnime.Tumble;
			} else if( per < Param.GladInWalkingTap + Param.TumbleInWalkingTap + Param.AngryInWalkingTap ) {
				nextAnime = CharaAnime.Angry; 
			} else {
				nextAnime = CharaAnime.Surprise;
			}
		}
		// force is passed so the reaction replaces the walk animation that is currently looping.
		PlayAnimeAsync( nextAnime, true );
		yield return null;
		// A second, independent roll against AngryInTapTumble can add an angry animation after a
		// tap tumble.
		if( nextAnime == CharaAnime.Tumble && UnityEngine.Random.Range( 0, 100 ) < Param.AngryInTapTumble ) {
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;
		}
	}

	/// <summary>
	/// Customer variants only ever play Glad, and each reacts only while its own loop (Run or Walk)
	/// is current.
	/// </summary>
	protected IEnumerator CustomerRunningTapReaction() {
		if( animeManager.CurrentAnime != CharaAnime.Run ) yield break;
		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
	}
	protected IEnumerator CustomerWalkTapReaction() {
		if( animeManager.CurrentAnime != CharaAnime.Walk ) yield break;
		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
	}

	/// <summary>
	/// Throttled by UseDecopartsInterval, measured from LastUseDecopartsTime with
	/// GameController.GetDiffTime. When a decoration is usable, the character switches to the state
	/// given in its entry and receives the entry as the state parameter.
	/// </summary>
	protected void TryUseDecoparts() {
		if( GameController.GetDiffTime( character.LastUseDecopartsTime ) < character.UseDecopartsInterval ) return;
		DecopartsManager.Param p = DecopartsManager.GetUsableDecoparts( character );
		if( p == null ) return;
		ChangeState( p.state, p );
	}

	/// <summary>
	/// Keeps the current pace: it continues running if the Run loop is playing, otherwise it walks.
	/// The target is not depth-normalized.
	/// </summary>
	protected void KeepGotoNoNormalize( Vector3 position ) {
		if( animeManager.CurrentAnime == CharaAnime.Run ) {
			GotoRunningLinerNoNormalize( position );
		} else {
			GotoWalkLinerNoNormalize( position );
		}
	}

	/// <summary>
	/// A 50/50 roll; the heartbroken animation repeats 5 times.
	/// </summary>
	protected void PlayAngryOrHeartBrokenAnimeAsync() {
		if( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			PlayAnimeAsync( CharaAnime.Angry );
		} else {
			PlayAnimeAsync( CharaAnime.Heartbroken, 5 );
		}
	}

	/// <summary>
	/// Builds a curve from the current position through a raised middle control point to
	/// toPosition. Example: from (0, 0) to (4, 2) with height 3.4, middle is (2, 5.4), because its
	/// y is the higher end (2) plus the jump height.
	/// </summary>
	protected void PlayJumpMotionAsync( Vector3 toPosition, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT, System.Action _onTread = null ) {
		Vector3 fromPosition = GetPosition();
		Vector3 middlePosition = ( fromPosition + toPosition ) * 0.5f;
		middlePosition.y = Mathf.Max( fromPosition.y, toPosition.y ) + jumpHeight;
		RunAsyncAndBlockedResume( _PlayJumpMotion( fromPosition, middlePosition, toPosition, moveSpeed, _onTread ) );
	}

	/// <summary>
	/// Only makes the shadow sprite fully transparent and leaves its object active. IsShadowEnable
	/// reports false afterwards until RestoreShadow runs.
	/// </summary>
	protected void HideShadow() {
		Transform shadow = animeManager.shadow.transform;
		exSprite sprite = shadow.GetComponent<exSprite>();
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	}

	/// <summary>
	/// Also puts the shadow back at its default offset, undoing any moves made by jumps or Shudder.
	/// </summary>
	protected void RestoreShadow() {
		Transform shadow = animeManager.shadow.transform;
		exSprite sprite = shadow.GetComponent<exSprite>();
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		shadow.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
	}

	/// <summary>
	/// True only at full alpha, so a shadow caught mid-fade by a jump also counts as disabled.
	/// </summary>
	protected bool IsShadowEnable() {
		Transform shadow = animeManager.shadow.transform;
		exSprite sprite = shadow.GetComponent<exSprite>();
		return ( sprite.color.a >= 1.0f );
	}

	/// <summary>
	/// Takeoff, flight and landing in one routine. The shadow fades out over the first fifth of the
	/// flight, is hidden in the middle, and fades back in over the last fifth while it slides along
	/// the ground.
	/// </summary>
	private IEnumerator _PlayJumpMotion( Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed, System.Action _onTread = null ) {
		Bezier2 path = new Bezier2( fromPosition, middlePosition, toPosition );
		// The takeoff animation runs to completion before the body leaves its start point.
		PlayAnimeAsync( CharaAnime.Jump1 );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Jump2 );
		// Flight time is curve length over speed. Example: a curve 7.2 units long at the default
		// 7.2 units per second takes 1 second.
		float time = path.GetLength() / moveSpeed, invTime = 1.0f / time;
		float r = 0.2f;
		float t = 0.0f;
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		// Visibility is toggled only when the shadow was active at the start. A shadow that began
		// hidden stays hidden, although its alpha and position still change.
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		// The shadow path is in world space. It starts under the character and is shifted by the
		// jump's displacement, so it slides flat while the body arcs above it.
		Vector3 beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + toPosition - fromPosition;
		while( t < time ) {
			float a = Mathf.Clamp01( t * invTime );
			bool active = false;
			// Alpha for r = 0.2. At a = 0.1, alpha is 1 - 0.1 / 0.2 = 0.5; at a = 0.9, alpha is
			// (0.9 - 0.8) / 0.2 = 0.5. From 0.2 to 0.8 the shadow object is switched off instead.
			if( a < r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f - a / r );
			} else if( a > 1.0f - r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, ( a - 1.0f + r ) / r );
			} else {
				active = false;
			}
			if( beginShadowActived && shadowActived != active ) {
				shadowActived = active;
				shadowTransform.gameObject.SetActive( active );
			}
			shadowTransform.position = Vector3.Lerp( beginShadow, endShadow, a );
			SetPosition( path.GetPointAtTime( a ) );
			t += Time.deltaTime;
			yield return null;
		}
		// Resets alpha and offset so later walking shows a normal shadow, whatever the final
		// frame's fade left behind.
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		SetPosition( toPosition );
		// Called after the body is placed on toPosition and before the landing animation starts.
		if( _onTread != null ) _onTread();
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
	}

	/// <summary>
	/// Moves in a straight line over the given seconds, with no animation change and no depth
	/// normalization.
	/// </summary>
	public void MoveLinearAsyncWithTime( Vector3 toPosition, float time ) {
		RunAsyncAndBlockedResume( _MoveLinearAsync( toPosition, time ) );
	}
	/// <summary>
	/// Duration comes from the x/y distance only, ignoring z. Example: a 3-unit move at speed 1.5
	/// takes 2 seconds.
	/// </summary>
	public void MoveLinearAsync( Vector3 toPosition, float speed ) {
		
		float distance = ( (Vector2)( GetPosition() - toPosition ) ).magnitude;
		float	time = distance / speed;
		RunAsyncAndBlockedResume( _MoveLinearAsync( toPosition, time ) );
	}

	/// <summary>
	/// The start point is read on the first MoveNext, not when the routine is pushed. A time of
	/// zero skips the loop and leaves the character where it is.
	/// </summary>
	protected IEnumerator _MoveLinearAsync( Vector3 toPosition, float time ) {
		float t = 0.0f;
		float invTime = 1.0f / time;
		Vector3 fromPosition = GetPosition();
		while( t < time ) {
			SetPosition( Vector3.Lerp( fromPosition, toPosition, Mathf.Clamp01( t * invTime ) ) );
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Moves and turns together. The angle is interpolated the short way round with
	/// Mathf.LerpAngle, over a duration derived from the x/y distance as in MoveLinearAsync.
	/// </summary>
	public void MoveRotateLinearAsync( Vector3 toPosition, float toRotate, float speed ) {
		float distance = ( (Vector2)( GetPosition() - toPosition ) ).magnitude;
		float	time = distance / speed;
		RunAsyncAndBlockedResume( _MoveRotateLinearAsync( toPosition, toRotate, time ) );
	}

	protected IEnumerator _MoveRotateLinearAsync( Vector3 toPosition, float toRotate, float time ) {
		float t = 0.0f;
		float invTime = 1.0f / time;
		Vector3 fromPosition = GetPosition();
		float fromRotate = GetRotate();
		while( t < time ) {
			float p = Mathf.Clamp01( t * invTime );
			SetPosition( Vector3.Lerp( fromPosition, toPosition, p ) );
			SetRotate( Mathf.LerpAngle( fromRotate, toRotate, p ) );
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Walks normally, but runs when the character has been asked to abort, so it clears the way
	/// faster.
	/// </summary>
	public void GotoRunningOrWalkNoNormalizeIfAbort( Vector3 p ) {
		if( !RequestingAbort() ) { GotoWalkLinerNoNormalize( p ); }
		else { GotoRunningLinerNoNormalize( p ); }
	}
	
	public void GotoRunningOrWalkNoNormalizeIfAbort( Vector3[] p ) {
		if( !RequestingAbort() ) { GotoWalkLinerNoNormalize( p ); }
		else { GotoRunningLinerNoNormalize( p ); }
	}

	/// <summary>
	/// Marks the character as escaping for the whole flight; the completion callback clears the
	/// flag.
	/// </summary>
	public void Escape( Vector3 escapePoint, int escapeLength = 3 ) {
		character.Escaping = true;
		RunAsyncAndBlockedResume( _EscapeRoutine( escapePoint, escapeLength ), null, () => {
			// character is a Unity object, so this test also fails if it was destroyed before the
			// routine ended, and the flag is then left alone.
			if( character ) character.Escaping = false;
		} );
	}

	/// <summary>
	/// Before fleeing, it tries to send the character home to a random deco house. That only
	/// happens when no abort is pending and such a house exists; otherwise it falls back to Escape.
	/// </summary>
	public void BackToHomeOrEscape( Vector3 escapePoint, int escapeLength = 3 ) {
		character.Escaping = true;
		if( !RequestingAbort() ) {
			DecoHouse decoHouse = DecoHouse.GetRandomDecoHouse();
			if( decoHouse ) {
				// Exit runs before the state change, and the early return means no escape routine
				// is queued.
				Exit();
				character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param( decoHouse.GetComponent<ObjectManager>() ) );
				return;
			}
		}
		Escape( escapePoint, escapeLength );
	}

	/// <summary>
	/// Looks for a free grid cell at a few grid steps' distance to run to. The first pass accepts
	/// only cells lying away from escapePoint; the second pass accepts any direction.
	/// </summary>
	private IEnumerator _EscapeRoutine( Vector3 escapePoint, int escapeLength ) {
		Vector2 charaPosition = GetPosition();
		Vector2 dp = (Vector2)escapePoint - charaPosition;
		Vector2 dn = dp.normalized;
		// Cell offsets are measured from the grid cell nearest the current position.
		Vector2Int position = MapController.sInstance.Position2NearCoord( charaPosition );
		int retry = 0;
		while( retry < 2 ) {
		int length = escapeLength;
		// Rings are tried from escapeLength down to max(escapeLength - 2, 1). Example: 3 gives
		// rings 3, 2, 1, and 5 gives 5, 4, 3.
		int last = Mathf.Max( escapeLength - 2, 1 );
		while( length >= last ) {
			// Cells at sum-of-axes distance `length`. For length 3, x = 0 and 1 give offsets (0,
			// 3) and (1, 2), and the quarter turns below add (-3, 0), (0, -3), (3, 0) and (-2, 1),
			// (-1, -2), (2, -1).
			for( int x = 0; x <= length / 2; ++x ) {
				Vector2Int offset = new Vector2Int( x, length - x );
				for( int rotate = 0; rotate < 4; ++rotate ) {
					Vector2Int p = position + offset;
					if( MapController.sInstance.Inside( p ) ) {
						Vector2 go = MapController.sInstance.GetPositionByCoord( p );
						if( IsMovable( go ) ) {
							// In the first pass the dot product must be below -0.85, i.e. within
							// about 32 degrees of straight away from escapePoint.
							if( retry != 0 || Vector2.Dot( ( go - charaPosition ).normalized, dn ) < -0.85f ) {
								// Pushes the full path routine; this routine then yields once and
								// ends, its job done.
								GotoRunning( p );
								yield return null;
								yield break;
							}
						}
					}
					// A quarter turn: (x, y) becomes (-y, x).
					int temp = offset.x;
					offset.x = -offset.y;
					offset.y = temp;
				}
			}
			--length;
		}
		// A pass with no hit waits one frame before the permissive pass. After both passes the
		// routine ends without moving.
		yield return null;
		++retry;
		}
	}

	/// <summary>
	/// Shows three Surprise frames, then jitters around the starting point in short straight hops.
	/// </summary>
	private IEnumerator ShudderRoutine( float time = 1.6f, float shakeLength = 0.07f, float shakeInterval = 0.08f ) {
		float t = 0f;
		Vector3 current = GetPosition();

		// Each frame is held 0.16 s, about half a second in total.
		for( int frame = 0; frame < 3; frame++ ) {
			animeManager.SetFrame( CharaAnime.Surprise, frame );
			WaitForSecond( 0.16f );
			yield return null;
		}

		float rad = 0f;
		// One hop per shakeInterval of accumulated time. With the defaults, 1.6 / 0.08 is about 20
		// hops, each taking 0.08 s.
		for( ; t < time; t += shakeInterval ) {
			// Each hop turns the angle by roughly half a circle (0.85π to 1.15π), so the character
			// swings back and forth across its start point. Every hop is measured from current, so
			// it does not drift.
			rad += Random.Range( 0.85f, 1.15f ) * Mathf.PI;
			Vector3 to = current + new Vector3( Mathf.Cos( rad ), Mathf.Sin( rad ), 0f ) * shakeLength;
			MoveLinearAsyncWithTime( to, shakeInterval );
			yield return null;
		}
	}

	/// <summary>
	/// Lowers the shadow for the duration and restores the previous offset from the completion
	/// callback.
	/// </summary>
	public void Shudder( float time = 1.6f, float shakeLength = 0.07f, float shakeInterval = 0.08f ) {
		var shaodowPosition = animeManager.shadow.transform.localPosition;
		animeManager.shadow.transform.localPosition = new Vector3( 0f, -0.16f, 0.01f );
		RunAsyncAndBlockedResume( ShudderRoutine( time, shakeLength, shakeInterval ), null, () => {
			animeManager.shadow.transform.localPosition = shaodowPosition;
		} );
	}


	/// <summary>
	/// Jump onto something that may move while the character is in the air; the landing point is
	/// given relative to getBasePosition.
	/// </summary>
	protected void PlayJumpMotionToDynamicObjectAsync( GetBasePositionDelegate getBasePosition, Vector3 toOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT ) {
		RunAsyncAndBlockedResume( PlayJumpMotionToDynamicObject( getBasePosition, toOffset, moveSpeed, jumpHeight ) );
	}

	protected delegate Vector3 GetBasePositionDelegate();
	/// <summary>
	/// Works in coordinates relative to a base that is sampled again every frame, so the arc
	/// follows the object while it moves. toPosition here is an offset from the base.
	/// </summary>
	private IEnumerator PlayJumpMotionToDynamicObject( GetBasePositionDelegate getBasePosition, Vector3 toPosition, float moveSpeed, float jumpHeight ) {
		PlayAnimeAsync( CharaAnime.Jump1 );
		yield return null;
		// The base is sampled after the takeoff animation, so the start offset reflects where the
		// character and the object are at liftoff.
		Vector3 basePosition = getBasePosition();
		Vector3 fromPosition = GetPosition() - basePosition;
		Vector3 middle = ( fromPosition + toPosition ) * 0.5f;
		middle.y = Mathf.Max( fromPosition.y, toPosition.y ) + jumpHeight;
		Bezier2 path = new Bezier2( fromPosition, middle, toPosition );
		animeManager.PlayLoop( CharaAnime.Jump2 );
		float time = path.GetLength() / moveSpeed, invTime = 1.0f / time;
		float r = 0.2f;
		float t = 0.0f;
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		Vector3 beginShadow = fromPosition + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = toPosition + DEFAULT_SHADOW_LOCALPOSITION;
		while( t < time ) {
			float a = Mathf.Clamp01( t * invTime );
			bool active = false;
			if( a < r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f - a / r );
			} else if( a > 1.0f - r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, ( a - 1.0f + r ) / r );
			} else {
				active = false;
			}
			if( beginShadowActived && shadowActived != active ) {
				shadowActived = active;
				shadowTransform.gameObject.SetActive( active );
			}
			// Refreshing the base each frame is what keeps the character attached to a moving
			// object.
			basePosition = getBasePosition();
			Vector3 charaPosition = basePosition + path.GetPointAtTime( a );
			// The shadow is placed in the character's local space: its interpolated path minus the
			// current character position.
			shadowTransform.localPosition = Vector3.Lerp( beginShadow, endShadow, a ) - charaPosition;
			SetPosition( charaPosition );
			t += Time.deltaTime;
			yield return null;
		}
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		SetPosition( basePosition + toPosition );
		// The landing animation keeps following the base. A time of -1 makes it last as long as
		// the Jump3 animation.
		PlayAnimeAndMoveAsync( CharaAnime.Jump3, getBasePosition, toPosition, -1f );
		yield return null;
	}

	/// <summary>
	/// Idles in place for `time` seconds, turning left or right at random roughly every turnTime
	/// seconds, and optionally front or back as well.
	/// </summary>
	protected void LookAround( float time, bool enableFrontBack = true, float turnTime = 0.5f ) {
		RunAsyncAndBlockedResume( _LookAround( time, enableFrontBack, turnTime ) );
	}
	private IEnumerator _LookAround( float time, bool enableFrontBack, float turnTime ) {
		animeManager.PlayLoop( CharaAnime.Wait );

		// 建物なら強制的に前面を向く
		if( !enableFrontBack ) character.SetFront();
		
		float action = 0;
		// An abort request ends the idling early.
		while( time > 0 && !RequestingAbort() ) {
			// The accumulator is reduced rather than reset, so the pace of turns stays even.
			// Example: turnTime 0.5 over 2 seconds gives about three turns.
			if( action > turnTime ) {
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
				// The image is refreshed only when the left/right facing actually changed.
				if( character.Direction != beforeDirection ) animeManager.UpdateImage();

				if( enableFrontBack ) character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
				action -= turnTime;
			}
			float dt = Time.deltaTime;
			time -= dt;
			action += dt;
			yield return null;
		}
	}

	/// <summary>
	/// Wraps a fixed landing point in a getter so both overloads share one routine.
	/// </summary>
	protected void PlayJumpMotionToGroundAsync( 
		Vector3 toPosition, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT ) {
		RunAsyncAndBlockedResume( PlayJumpMotionToGround( () => { return toPosition; }, getBasePosition, fromOffset, moveSpeed, jumpHeight ) );
	}

	protected void PlayJumpMotionToGroundAsync( 
		GetBasePositionDelegate toPositionGetter, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT ) {
		RunAsyncAndBlockedResume( PlayJumpMotionToGround( toPositionGetter, getBasePosition, fromOffset, moveSpeed, jumpHeight ) );
	}

	/// <summary>
	/// Jump down from something that may be moving. The takeoff follows the base at fromOffset, and
	/// the flight then runs in the parent's space towards the landing point.
	/// </summary>
	private IEnumerator PlayJumpMotionToGround( GetBasePositionDelegate toPositionGetter, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed, float jumpHeight ) {
		PlayAnimeAndMoveAsync( CharaAnime.Jump1, getBasePosition, fromOffset, -1f );
		yield return null;

		// The start point is the base plus fromOffset, taken after the takeoff animation.
		Vector3 basePosition = getBasePosition() + fromOffset;
		// The landing point is read once at liftoff, so a moving landing target is not followed in
		// the air.
		Vector3 toPosition = toPositionGetter();
		Vector3 fromPosition = basePosition;
		Vector3 middle = ( fromPosition + toPosition ) * 0.5f;
		middle.y = Mathf.Max( fromPosition.y, toPosition.y ) + jumpHeight;
		Bezier2 path = new Bezier2( fromPosition, middle, toPosition );
		animeManager.PlayLoop( CharaAnime.Jump2 );
		float time = path.GetLength() / moveSpeed, invTime = 1.0f / time;
		float r = 0.2f;
		float t = 0.0f;
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		Vector3 beginShadow = fromPosition + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = toPosition + DEFAULT_SHADOW_LOCALPOSITION;
		while( t < time ) {
			float a = Mathf.Clamp01( t * invTime );
			bool active = false;
			if( a < r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f - a / r );
			} else if( a > 1.0f - r ) {
				active = true;
				sprite.color = new Color( 1.0f, 1.0f, 1.0f, ( a - 1.0f + r ) / r );
			} else {
				active = false;
			}
			if( beginShadowActived && shadowActived != active ) {
				shadowActived = active;
				shadowTransform.gameObject.SetActive( active );
			}
			Vector3 charaPosition = path.GetPointAtTime( a );
			// The shadow's local position is its interpolated path minus the character position,
			// just as in the dynamic jump above.
			shadowTransform.localPosition = Vector3.Lerp( beginShadow, endShadow, a ) - charaPosition;
			SetPosition( charaPosition );
			t += Time.deltaTime;
			yield return null;
		}
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		SetPosition( toPosition );
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
	}

	/// <summary>
	/// Falls asleep, loops the given sleep animation `repeatCnt` times, then wakes up.
	/// </summary>
	protected void PlaySleep( CharaAnime anime, int repeatCnt ) {
		RunAsyncAndBlockedResume( PlaySleepAnime( anime, repeatCnt ) );
	}

	private IEnumerator PlaySleepAnime( CharaAnime anim, int repeat ) {
		PlayAnimeAsync( CharaAnime.SleepBegin );
		yield return null;
		animeManager.PlayLoop( anim );
		// Sleep time is the loop length times the repeat count. Example: a 1.5 s loop repeated 4
		// times lasts 6 s.
		float totalTime = animeManager.GetAnimeLength( anim ) * repeat;
		for( float t = 0f; t < totalTime; t += Time.deltaTime ) {
			RequestingAbort();
			yield return null;
		}
		// One extra frame before the wake-up animation.
		yield return null;
		PlayAnimeAsync( CharaAnime.SleepEnd );
		yield return null;
	}

	/// <summary>
	/// Loads the ripple prefab by resource name on every call and instantiates it under the game's
	/// particle container. The character's world position is written as the particle's local
	/// position there.
	/// </summary>
	protected void PlayRippleEffectParticle() {
		GameObject particle = Resources.Load( "RIPPLEEFFECTPARTICLE" ) as GameObject;
		GameObject particleGO = GameObject.Instantiate( particle );
		Transform particleTransform = particleGO.transform;
		particleTransform.parent = GameController.sInstance.ParticleBox.transform;
		particleTransform.localScale = Vector3.one;
		particleTransform.localPosition = character.transform.position;
	}

	/// <summary>
	/// Silent on a roll of 0–39 (40%). Voice 1 on 40–55 (16%), voice 2 on 56–70 (15%), voice 3 on
	/// 71–85 (15%), and voice 4 on 86–99 (14%).
	/// </summary>
	protected void PlayRandomCatVoice() {
		int per = UnityEngine.Random.Range( 0, 100 );
		if( per < 40 ) {
		} else if( per <= 55 ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.CatVoice1, -1 );
		} else if( per <= 70 ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.CatVoice2, -1 );
		} else if( per <= 85 ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.CatVoice3, -1 );
		} else {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.CatVoice4, -1 );
		}
	}

	/// <summary>
	/// For `time` seconds, repeatedly either idles for a second or plays a happy animation with a
	/// random voice.
	/// </summary>
	protected void SometimeGlad( float time ) {
		RunAsyncAndBlockedResume( _SometimeGlad( time ) );
	}
	private IEnumerator _SometimeGlad( float time ) {

		// Measures wall-clock time with DateTime rather than Time.deltaTime, so time scaling does
		// not affect the total.
		System.DateTime t = System.DateTime.Now;
		long  beforeTicks = t.Ticks;
		
		// タイマー変数
		float timer = 0f;
		while( timer < time ) {

			// 経過時間を秒で加算
			timer += ( System.DateTime.Now.Ticks - beforeTicks ) / 10000000f;
			
			// The clock is read again after each add, and the pushed wait or glad routine runs
			// before the next pass, so its duration is counted then. Ticks are 100 ns units,
			// 10,000,000 per second.
			beforeTicks = System.DateTime.Now.Ticks; 

			// A 50/50 roll on every pass.
			if( UnityEngine.Random.Range( 0, 2 ) == 0 ) {

				// なにもしない
				WaitAsync( 1 );

			} else {

				// ごきげん猫なく
				PlayAnimeAsync( CharaAnime.GladMute2, 3 );
				PlayRandomCatVoice();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Jump to target with an explicit arc height. The jump cannot be interrupted by escape, auto
	/// walk or suspend, and a tap during the jump turns the landing into a tumble.
	/// </summary>
	protected void Jump( Vector3 target, float height, bool tumble = true, bool normalizePosition = true ) {
		// Cleared before the push so a tap left over from an earlier jump cannot affect this one.
		tapJumping = false;
		Character.ROUTINE_TRAITS traits = Character.ROUTINE_TRAITS.DisableEscape | Character.ROUTINE_TRAITS.DisableAutoWalk | Character.ROUTINE_TRAITS.DisableSuspend;
		// The immediate tap handler only sets tapJumping; _Jump reads the flag on landing.
		RunAsyncAndBlockedResume( _Jump( target, height, tumble, normalizePosition ), traits, TapReactionContext.CreateImmediate( JumpTap ) );
	}

	protected void JumpCustomer( Vector3 target, float height, bool normalizePosition = true ) {
		tapJumping = false;
		RunAsyncAndBlockedResume( _JumpCustomer( target, height, normalizePosition ) );
	}

	/// <summary>
	/// Uses the character's JumpHeight, plus 1.5 when high fences stand on both sides of the jump's
	/// midpoint.
	/// </summary>
	protected void Jump( Vector3 target, bool tumble = true, bool normalizePosition = true ) {
		float height = character.JumpHeight;

		Vector3 current = GetPosition();
		Vector3 to = target;
		Vector3 dn = ( to - current ).normalized;
		Vector3 middle = ( current + to ) * 0.5f;
		// Rotates the unit direction a quarter turn to get the sideways vector. Example: travel
		// along (1, 0) gives (0, 1), so the cells one unit above and below the midpoint are
		// checked.
		float t = dn.x;
		dn.x = -dn.y;
		dn.y = t;
		// Both sides must be high fences, i.e. the jump crosses between two of them, before the
		// extra height is added.
		if( MapController.sInstance.IsHighFenceObject( MapController.sInstance.GetGrid( middle + dn ) ) && MapController.sInstance.IsHighFenceObject( MapController.sInstance.GetGrid( middle - dn ) ) ) {
			height += 1.5f;
		}

		Jump( target, height, tumble, normalizePosition );
	}

	/// <summary>
	/// Same height rule as Jump, but for customers, with no tumble and no tap reaction.
	/// </summary>
	protected void JumpCustomer( Vector3 target, bool normalizePosition = true ) {
		float height = character.JumpHeight;

		Vector3 current = GetPosition();
		Vector3 to = target;
		Vector3 dn = ( to - current ).normalized;
		Vector3 middle = ( current + to ) * 0.5f;
		float t = dn.x;
		dn.x = -dn.y;
		dn.y = t;
		if( MapController.sInstance.IsHighFenceObject( MapController.sInstance.GetGrid( middle + dn ) ) && MapController.sInstance.IsHighFenceObject( MapController.sInstance.GetGrid( middle - dn ) ) ) {
			height += 1.5f;
		}

		JumpCustomer( target, height, normalizePosition );
	}


	/// <summary>
	/// Tap callback registered by Jump; it only sets the flag that _Jump checks on landing.
	/// </summary>
	private void JumpTap() {
		tapJumping = true;
	}

	/// <summary>
	/// True once the current jump has been tapped; reset at the start of each Jump or JumpCustomer.
	/// </summary>
	private bool tapJumping;

	/// <summary>
	/// Takeoff, a fixed-speed flight along a curve, and a landing that is either normal or a
	/// tumble. The facing direction is set once from the jump vector and reapplied before each
	/// animation.
	/// </summary>
	private IEnumerator _Jump( Vector3 target, float height, bool tumble = true, bool normalizePosition = true ) {
		Transform charaTransform = character.transform;

		// NormalizeはJumpで
		if( normalizePosition ) target = NormalizePosition( target );
		Vector3 fromPosition = charaTransform.localPosition;
		Character.DIRECTION direction = character.GetDirectionByVector( target - fromPosition );

		// Uses the child named Shadow rather than animeManager.shadow. Its world path is shifted
		// by the jump displacement and its local offset is restored on landing.
		Transform shadow = character.transform.FindChild( "Shadow" );
		Vector3 shadowLocalPosition = shadow.localPosition;
		Vector3 shadowBeginPositon = character.transform.position + shadowLocalPosition;
		Vector3 shadowEndPosition = character.transform.position + ( target - fromPosition ) + shadow.localPosition;

		// The curve's control point is the midpoint raised by height along Character.JumpVector.
		Bezier2 bezier = new Bezier2( fromPosition, ( fromPosition + target ) * 0.5f + Character.JumpVector * height, target );
		character.Direction = direction;
		PlayAnimeAsync( CharaAnime.Jump1, true );
		yield return null;

		character.Direction = direction;
		animeManager.PlayLoop( CharaAnime.Jump2 );
		// The flight speed is a fixed value here, independent of DEFAULT_JUMP_SPEED used by the
		// motion helpers.
		float speed =             9.748491f;
		// The test uses <=, so a frame landing exactly on `time` still draws the end point. The
		// target itself is set after the loop in any case.
		for( float time = bezier.GetLength() / speed, t = 0f; t <= time; t += Time.deltaTime ) {
			float a = Mathf.Clamp01( t / time );
			charaTransform.localPosition = bezier.GetPointAtTime( a );
			shadow.position = Vector3.Lerp( shadowBeginPositon, shadowEndPosition, a );
			yield return null;
		}
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;

		// A requested tumble happens only with probability TumbleAfterJump percent. Example: 30
		// gives a 30% chance.
		tumble &= ( UnityEngine.Random.Range( 0, 100 ) < Param.TumbleAfterJump );
		character.Direction = direction;
		// A tap during the flight forces the tumble, whatever the roll.
		if( !tumble && !tapJumping ) {
			PlayAnimeAsync( CharaAnime.Jump3, true );
			yield return null;
		} else {
			PlayAnimeAsync( CharaAnime.Tumble, true );
			yield return null;
			// Only a tapped jump can end angry, with probability AngryAfterTapTumble percent.
			if( tapJumping && UnityEngine.Random.Range( 0, 100 ) < Param.AngryAfterTapTumble ) {
				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;
			}
		}
	}

	/// <summary>
	/// Customer jump: same flight as _Jump, but it always lands with Jump3 and never tumbles.
	/// </summary>
	private IEnumerator _JumpCustomer( Vector3 target, float height, bool normalizePosition = true ) {
		Transform charaTransform = character.transform;

		// NormalizeはJumpで
		if( normalizePosition ) target = NormalizePosition( target );
		Vector3 fromPosition = charaTransform.localPosition;
		Character.DIRECTION direction = character.GetDirectionByVector( target - fromPosition );

		Transform shadow = character.transform.FindChild( "Shadow" );
		Vector3 shadowLocalPosition = shadow.localPosition;
		Vector3 shadowBeginPositon = character.transform.position + shadowLocalPosition;
		Vector3 shadowEndPosition = character.transform.position + ( target - fromPosition ) + shadow.localPosition;

		Bezier2 bezier = new Bezier2( fromPosition, ( fromPosition + target ) * 0.5f + Character.JumpVector * height, target );
		character.Direction = direction;
		PlayAnimeAsync( CharaAnime.Jump1, true );
		yield return null;

		character.Direction = direction;
		animeManager.PlayLoop( CharaAnime.Jump2 );
		float speed = 9.748491f;
		for( float time = bezier.GetLength() / speed, t = 0f; t <= time; t += Time.deltaTime ) {
			float a = Mathf.Clamp01( t / time );
			charaTransform.localPosition = bezier.GetPointAtTime( a );
			shadow.position = Vector3.Lerp( shadowBeginPositon, shadowEndPosition, a );
			yield return null;
		}
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;

		character.Direction = direction;
		PlayAnimeAsync( CharaAnime.Jump3, true );
		yield return null;
	}

	/// <summary>
	/// Candidate offsets grouped in rings of growing distance: the cell itself and its 8
	/// neighbours, then the 4 straight cells 2 away, then 8 knight-move cells, then the 4 diagonal
	/// cells 2 away.
	/// </summary>
	private static readonly Vector2Int[]						moveProposed = new Vector2Int[] {
		new Vector2Int( 0, 0 ),
		new Vector2Int( 1, 0 ),
		new Vector2Int( 0, 1 ),
		new Vector2Int( -1, 0 ),
		new Vector2Int( 0, -1 ),
		new Vector2Int( 1, 1 ),
		new Vector2Int( 1, -1 ),
		new Vector2Int( -1, -1 ),
		new Vector2Int( -1, 1 ),
		new Vector2Int( -2, 0 ),
		new Vector2Int( 2, 0 ),
		new Vector2Int( 0, 2 ),
		new Vector2Int( 0, -2 ),
		new Vector2Int( -2, 1 ),
		new Vector2Int( 2, -1 ),
		new Vector2Int( 1, 2 ),
		new Vector2Int( -1, -2 ),
		new Vector2Int( -2, -1 ),
		new Vector2Int( 2, 1 ),
		new Vector2Int( -1, 2 ),
		new Vector2Int( 1, -2 ),
		new Vector2Int( -2, -2 ),
		new Vector2Int( 2, -2 ),
		new Vector2Int( -2, 2 ),
		new Vector2Int( 2, 2 ),
	};
	/// <summary>
	/// Sizes of the rings in moveProposed, in order. They add up to 25, the length of that table.
	/// </summary>
	private static readonly int[]								groupCount = new int[] { 9, 4, 8, 4 };
	/// <summary>
	/// Four cells meeting at one corner point, listed in a cycle so that consecutive entries, with
	/// the last wrapping to the first, are neighbours.
	/// </summary>
	public static readonly Vector2Int[]							adjustGrids = new Vector2Int[] {
		new Vector2Int( 0, 0 ),
		new Vector2Int( 0, -1 ),
		new Vector2Int( -1, -1 ),
		new Vector2Int( -1, 0 ),
	};

	/// <summary>
	/// Jumps to the nearest passable cell in the first ring of moveProposed that has one, and
	/// returns true. Returns false when no ring has a candidate inside the map.
	/// </summary>
	protected bool JumpToSpace() {
		Vector3 position = GetPosition();
		Vector2Int baseGrid = MapController.sInstance.Position2NearCoord( position );

		int radius = 0;
		int index = 0;
		for( ; radius < groupCount.Length; ++radius ) {
			float distance = float.MaxValue;
			Vector3 target = position;
			for( int i = 0, n = groupCount[ radius ]; i < n; ++i ) {
				// index runs on across rings, so each ring reads its own slice of moveProposed.
				Vector2Int p = baseGrid + moveProposed[ index++ ];
				if( !MapController.sInstance.Inside( p ) ) continue;
				{
					bool through, temp;
					for( int offsetIndex = 0; offsetIndex < adjustGrids.Length; ++offsetIndex ) {
						MapGridController f = MapController.sInstance.GetGrid( p + adjustGrids[ offsetIndex ] );
						// Pairs 0–1, 1–2, 2–3 and 3–0 around the candidate; one passable pair is
						// enough to accept it.
						MapGridController w = MapController.sInstance.GetGrid( p + adjustGrids[ ( offsetIndex + 1 ) % adjustGrids.Length ] );
						if( !MapController.sInstance.IsThroughObject( f, w, out through, out temp ) ) continue;
						Vector3 go = GetPositionByCoord( p );
						float delta = ( position - go ).sqrMagnitude;
						// Keeps the candidate closest to the current position by squared distance
						// within this ring.
						if( distance <= delta ) continue;
						distance = delta;
						target = go;
					}
				}
			}
			// No candidate in this ring; move on to a farther one.
			if( distance == float.MaxValue ) continue;

			// The jump is pushed, and ResetMove sets resetMoved, which the linear movers and
			// object-goto loops check so that they stop.
			Jump( target );
			ResetMove();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Every Goto entry point clears the move flags first, then pushes its routine together with
	/// the matching tap reaction.
	/// </summary>
	protected void GotoRunning( Vector2Int grid, bool disableTapReaction = false, Vector3? offset = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _Goto( grid, character.RunningSpeed, false, offset ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// Same as GotoRunning, but the linear steps speed up while the character is off screen.
	/// </summary>
	protected void GotoRunningWithWarpOnInvisible( Vector2Int grid, bool disableTapReaction = false ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _Goto( grid, character.RunningSpeed, true ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// The customer tap reaction is off by default (disable = true).
	/// </summary>
	protected void GotoCustomerWalk(Vector2Int grid, bool disable = true) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_GotoCustomer(grid, character.WalkSpeed), _GetCustomerWalkTapReaction( disable ));
	}
	protected void GotoCustomerWalkLiner(Vector3 target, bool disable = true) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(target, character.WalkSpeed), _GetCustomerWalkTapReaction( disable ));
	}

	protected void GotoCustomerRunning( Vector2Int grid, bool disable = true, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoCustomer( grid, character.RunningSpeed ), _GetCustomerRunningTapReaction( disable ) );
	}
	protected void GotoCustomerRunningLiner( Vector3 target, bool disable = true, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(target, character.RunningSpeed, normalizePosition), _GetCustomerRunningTapReaction( disable ));
	}

	/// <summary>
	/// Walks along a grid path. A tap reaction is attached only if the caller passes one.
	/// </summary>
	protected void GotoWalk( Vector2Int grid, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _Goto( grid, character.WalkSpeed ), tapReaction );
	}

	/// <summary>
	/// Walks around the square of cells at grid instead of cutting across it; see _GotoNoShortCut.
	/// </summary>
	protected void GotoRunningNoShortCut( Vector2Int grid, int sideDiamond, Vector3 pos3, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoNoShortCut( grid, character.RunningSpeed,  sideDiamond,  pos3 ), tapReaction );
	}

	/// <summary>
	/// Walks to the nearest cell among obj.m_Coord plus each offset, retrying whenever the object
	/// moves.
	/// </summary>
	protected void GotoWalk( ObjectManager obj, Vector2Int[] offsets, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoObject( obj, offsets, character.WalkSpeed ), tapReaction );
	}

	protected void GotoWalkLiner( Vector3 target, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( target, character.WalkSpeed ), tapReaction );
	}

	/// <summary>
	/// Straight run with no pathfinding; the target is depth-normalized unless told otherwise.
	/// </summary>
	protected void GotoRunningLiner( Vector3 target, bool disableTapReaction = false, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( target, character.RunningSpeed, normalizePosition ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// Same straight run, but the character keeps its current facing instead of turning toward the
	/// target.
	/// </summary>
	protected void GotoRunningLinerNoDirection( Vector3 target, bool disableTapReaction = false, bool normalizePosition = true, bool noDirection = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( target , character.RunningSpeed, normalizePosition, false, noDirection ), _GetRunningTapReaction( disableTapReaction ) );
	}

	protected void GotoRunningLinerNoDirection( Vector3[] targets, bool disableTapReaction = false, bool normalizePosition = true, bool noDirection = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( targets , character.RunningSpeed, normalizePosition ,false, noDirection), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// Converts the list to an array and calls the array version.
	/// </summary>
	protected void GotoRunningLinerNoDirection( List < Vector3 > targets, bool disableTapReaction = false, bool normalizePosition = true, bool noDirection = true ) {
		GotoRunningLinerNoDirection( targets.ToArray(), disableTapReaction, normalizePosition, noDirection );
	}

	protected void GotoWalkLiner( Vector3[] targets, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( targets, character.WalkSpeed ), tapReaction );
	}

	protected void GotoRunningLiner( Vector3[] targets, bool disableTapReaction = false, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( targets, character.RunningSpeed, normalizePosition ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// speedCoff scales WalkSpeed. Example: 0.5 walks at half pace. The target is used as given,
	/// without depth normalization.
	/// </summary>
	protected void GotoWalkLinerNoNormalize( Vector3 target, TapReactionContext tapReaction = null, float speedCoff = 1f) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(target, character.WalkSpeed * speedCoff, false), tapReaction);
	}

	protected void GotoWalkLinerNoNormalize( Vector3[] targets, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(targets, character.WalkSpeed, false), tapReaction);
	}

	protected void GotoWalkLinerNoNormalize( List < Vector3 > targets, TapReactionContext tapReaction = null ) {
		GotoWalkLinerNoNormalize( targets.ToArray(), tapReaction );
	}

	/// <summary>
	/// Same as GotoWalkLinerNoNormalize, but with a speed factor for the array form.
	/// </summary>
	protected void GotoWalkLinerNoNormalize2( Vector3[] targets, TapReactionContext tapReaction = null, float speedCoff = 1f ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(targets, character.WalkSpeed * speedCoff, false), tapReaction);
	}

	protected void GotoWalkLinerNoNormalize2( Vector3 targets, TapReactionContext tapReaction = null, float speedCoff = 1f ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLiner( targets, character.WalkSpeed * speedCoff, false ), tapReaction );
	}

	/// <summary>
	/// Wraps a single target in an array and calls the array version.
	/// </summary>
	protected void GotoRunningLinerNoNormalize(Vector3 target, bool disableTapReaction = false, float speedCoff = 1f, bool isRippleEnable = false) {
		GotoRunningLinerNoNormalize( new Vector3[] { target }, disableTapReaction, speedCoff, isRippleEnable);
	}

	protected void GotoRunningLinerNoNormalize(List<Vector3> targets, bool disableTapReaction = false, float speedCoff = 1f, bool isRippleEnable = false ) {
		GotoRunningLinerNoNormalize( targets.ToArray(), disableTapReaction, speedCoff, isRippleEnable );
	}

	/// <summary>
	/// The only entry point that enables ripple particles during the move.
	/// </summary>
	protected void GotoRunningLinerNoNormalize(Vector3[] targets, bool disableTapReaction = false, float speedCoff = 1f, bool isRippleEnable = false) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLiner(targets, character.RunningSpeed * speedCoff, false, false, false, null, isRippleEnable ), _GetRunningTapReaction(disableTapReaction));
	}

	/// <summary>
	/// A curved jump to toPosition using PlayJumpMotionAsync; it does not reset the move flags.
	/// </summary>
	protected void GotoJumpLinerNoNormalize( Vector3 toPosition, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT, System.Action _onTread = null ) {
		PlayJumpMotionAsync( toPosition, moveSpeed, jumpHeight, _onTread );
	}

	protected void GotoTumbleLiner( Vector3 target, bool normalizePosition = true ) {
		GotoTumbleLiner( new Vector3[] { target }, normalizePosition );
	}

	/// <summary>
	/// Hop and slide along each target with the tumble animations, at running speed.
	/// </summary>
	protected void GotoTumbleLiner( Vector3[] target, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLinerZusaa( target, character.RunningSpeed, normalizePosition ) );
	}

	/// <summary>
	/// Uses CrawlBack when the target is higher, otherwise CrawlFront. speed is a factor on
	/// RunningSpeed; with a running speed of 3, the default 0.1 crawls at 0.3 units per second.
	/// </summary>
	protected void GotoCrawalLinerNoNomalize( Vector3 target, float speed = CRAWL_SPEED ) {
		if( GetPosition().y < target.y ) {
			GotoSpecifyAnimeLiner( target, CharaAnime.CrawlBack, false, speed );
		} else {
			GotoSpecifyAnimeLiner( target, CharaAnime.CrawlFront, false, speed );
		}
	}

	/// <summary>
	/// Straight move with one looping animation chosen by the caller, at RunningSpeed times
	/// speedCoff.
	/// </summary>
	protected void GotoSpecifyAnimeLiner( Vector3 target, CharaAnime specifyAnime, bool normalizePosition = true, float speedCoff = 1f ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLinerSpecifyAnime( new Vector3[] { target }, specifyAnime, character.RunningSpeed * speedCoff, normalizePosition ) );
	}

	protected void GotoWalkReflectionLiner( Vector3 target, bool front = false, bool normalizePosition = true ) {
		GoToWalkReflectionLiner( new Vector3[] { target }, front, normalizePosition );
	}

	/// <summary>
	/// Walks while playing a reflection animation: the back variant by default, the front one when
	/// front is true.
	/// </summary>
	protected void GoToWalkReflectionLiner( Vector3[] target, bool front = false, bool normalizePosition = true ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _MoveLinerWithReflection( target, character.WalkSpeed, front, normalizePosition, false ) );
	}

	// アニメーション指定して座標を移動する
	protected void GotoLinerAssignedCharaAnime(Vector3 target, CharaAnime anime = CharaAnime.None, bool normalizePosition = true, bool noDirection = false, TapReactionContext tapReaction = null) {
		_ResetMoveState();
		// Walk speed is used. CharaAnime.None leaves whatever animation is already playing.
		RunAsyncAndBlockedResume(_MoveLinerWithAssignedAnime(target, character.WalkSpeed, anime, normalizePosition, false, noDirection), tapReaction);
	}

	// アニメーション指定して座標を移動する
	protected void GotoLinerAssignedCharaAnime(Vector3 target, float speed, CharaAnime anime = CharaAnime.None, bool normalizePosition = true, bool noDirection = false, TapReactionContext tapReaction = null) {
		_ResetMoveState();
		RunAsyncAndBlockedResume(_MoveLinerWithAssignedAnime(target, speed, anime, normalizePosition, false, noDirection), tapReaction);
	}

	/// <summary>
	/// Runs toward obj with grid offsets; the running tap reaction is attached unless disabled.
	/// </summary>
	protected void GotoRunning( ObjectManager obj, Vector2Int[] offsets, bool disableTapReaction = false ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoObject( obj, offsets, character.RunningSpeed ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// A single world-space offset from the object's local position, wrapped into an array.
	/// </summary>
	protected void GotoRunning( ObjectManager obj, Vector3 offset = default(Vector3), bool disableTapReaction = false ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoObject( obj, new Vector3[] { offset }, character.RunningSpeed ), _GetRunningTapReaction( disableTapReaction ) );
	}

	protected void GotoRunning( ObjectManager obj, Vector3[] offsets, bool disableTapReaction = false ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoObject( obj, offsets, character.RunningSpeed ), _GetRunningTapReaction( disableTapReaction ) );
	}

	protected void GotoWalk( ObjectManager obj, Vector3[] offsets, TapReactionContext tapReaction = null ) {
		_ResetMoveState();
		RunAsyncAndBlockedResume( _GotoObject( obj, offsets, character.WalkSpeed ), tapReaction );
	}

	/// <summary>
	/// Loops the Wait animation for maxTime seconds, plus one more frame.
	/// </summary>
	protected void GotoWait( float maxTime ) {
		RunAsyncAndBlockedResume( _GotoWait( maxTime ) );
	}

	private IEnumerator _GotoWait(float maxTime) {
		float nowTime = 0.0f;

		PlayLoop(CharaAnime.Wait);

		while(nowTime < maxTime) {
			nowTime += Time.deltaTime;
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Returns null when disabled, so no tap reaction is attached to the move.
	/// </summary>
	private TapReactionContext _GetRunningTapReaction( bool disable ) {
		return ( disable == false ) ? TapReactionContext.CreateRoutine( RunningTapReaction ) : null;
	}
	/// <summary>
	/// No tap reaction for a character without a Customer component, for a customer whose order was
	/// cancelled, or when disabled.
	/// </summary>
	private TapReactionContext _GetCustomerRunningTapReaction( bool disable ) {
		if( character == null ) return null;
		Customer customer = character.GetComponent<Customer>();
		if( customer == null ) return null;
		if( customer.OrderCancelFlag ) return null;
		return ( disable == false ) ? TapReactionContext.CreateRoutine( CustomerRunningTapReaction ) : null;
	}
	private TapReactionContext _GetCustomerWalkTapReaction( bool disable ) {
		if( character == null ) return null;
		Customer customer = character.GetComponent<Customer>();
		if( customer == null ) return null;
		if( customer.OrderCancelFlag ) return null;
		return ( disable == false ) ? TapReactionContext.CreateRoutine( CustomerWalkTapReaction ) : null;
	}

	/// <summary>
	/// Walks or runs along an A* path from the nearest grid cell to targetGrid, using jumps and
	/// slopes where the path needs them.
	/// </summary>
	private IEnumerator _Goto( Vector2Int targetGrid, float speed, bool warpOnInvisible = false, Vector3? offset = null ) {
		Vector2Int currentGrid = MapController.sInstance.Position2NearCoord( GetPosition() );
		// Already in the target cell: only a straight move to the cell's exact position, skipped
		// if the character is already there.
		if( targetGrid == currentGrid ) {
			Vector3 toPosition = GetPositionByCoord( targetGrid );
			if( toPosition != GetPosition() ) {
				RunAsyncAndBlockedResume( _MoveLiner( toPosition, speed, true, false, false, offset ) );
				yield return null;
			}
			yield break;
		}
		// Fills paths; the loop below consumes it.
		CalculatePath( currentGrid, targetGrid );
		// Walk or run is picked from the speed; see _GetMoveAnime.
		CharaAnime anime = _GetMoveAnime( speed );
		while( currentGrid != targetGrid ) {
			// Played again on every step because jumps and slopes switch to their own animations.
			animeManager.PlayLoop( anime );
			Vector3 targetPosition;
			// May skip several path cells when a straight line to a later one is clear.
			PATH next = _GetNextMovePosition( out targetPosition );
			if( !next.slope ) {
				_Move( targetPosition, speed, next.jump, warpOnInvisible, offset );
				yield return null;
			} else {
				_MoveSlope( targetPosition );
				yield return null;
			}
			currentGrid = next.coord;
		}
	}

	/// <summary>
	/// Moves around the outline of a square of cells anchored at baseGrid, through its four corners
	/// and four edge midpoints, until it reaches the edge that holds pos3, then goes straight to
	/// pos3.
	/// </summary>
	private IEnumerator _GotoNoShortCut( Vector2Int baseGrid, float speed, int sideDiamond, Vector3 pos3, bool warpOnInvisible = false, Vector3? offset = null ) {
		Vector3 pos = Vector3.zero;
		Vector3 now = GetPosition();
		Vector2Int[] cornerOffsets = new Vector2Int[ 4 ];
		Vector2Int move2 = baseGrid;
		// Only outline points closer to the character than pos3 is can be chosen as the starting
		// point.
		float dis = Vector3.Distance( now, pos3 );
		bool foundNearer = false;
		int index = -1;
		int offsetIndex = 0;

		Vector2Int currentGrid = MapController.sInstance.Position2NearCoord( GetPosition() );

		CharaAnime anime = _GetMoveAnime( speed );

		// Side lengths given as cell counts 1, 4, 9 or 16 are turned into sides of 1 to 4; other
		// values are used as the side directly.
		if( sideDiamond == 1 ) {
			sideDiamond = 1;
		}

		if( sideDiamond == 4 ) {
			sideDiamond = 2;
		}

		if( sideDiamond == 9 ) {
			sideDiamond = 3;
		}
		if( sideDiamond == 16 ) {
			sideDiamond = 4;
		}

		// Corner offsets for side s start at x = -(s - 1). Example: s = 2 gives (-1, 0), (1, 0),
		// (1, 2) and (-1, 2).
		offsetIndex = -( sideDiamond - 1 );
		cornerOffsets[ 0 ] = new Vector2Int( offsetIndex, 0 );
		cornerOffsets[ 1 ] = new Vector2Int( offsetIndex + sideDiamond, 0 );
		cornerOffsets[ 2 ] = new Vector2Int( offsetIndex + sideDiamond, sideDiamond );
		cornerOffsets[ 3 ] = new Vector2Int( offsetIndex, sideDiamond );

		// Even indices hold the corners and odd indices the midpoints between them, so walking the
		// indices in order traces the outline.
		Vector3[] temPos = new Vector3[ 8 ];
		temPos[ 0 ] = MapController.sInstance.GetCharaWalkPositionByCoord( baseGrid + cornerOffsets[ 0 ] );
		temPos[ 2 ] = MapController.sInstance.GetCharaWalkPositionByCoord( baseGrid + cornerOffsets[ 1 ] );
		temPos[ 4 ] = MapController.sInstance.GetCharaWalkPositionByCoord( baseGrid + cornerOffsets[ 2 ] );
		temPos[ 6 ] = MapController.sInstance.GetCharaWalkPositionByCoord( baseGrid + cornerOffsets[ 3 ] );
		temPos[ 1 ] = NormalizePosition( Vector2.Lerp( temPos[ 0 ], temPos[ 2 ], 0.5f ) );
		temPos[ 3 ] = NormalizePosition( Vector2.Lerp( temPos[ 2 ], temPos[ 4 ], 0.5f ) );
		temPos[ 5 ] = NormalizePosition( Vector2.Lerp( temPos[ 4 ], temPos[ 6 ], 0.5f ) );
		temPos[ 7 ] = NormalizePosition( Vector2.Lerp( temPos[ 6 ], temPos[ 0 ], 0.5f ) );

		// Takes the outline point nearest the character.
		for( int i = 0; i < temPos.Length; ++i ) {
			pos = temPos[ i ];
			float tempDis = Vector2.Distance( pos, now );
			if( dis > tempDis ) {
				index = i;
				dis = tempDis;
				foundNearer = true;
			}
		}

		// Nothing nearer than pos3, so the routine ends without moving.
		if( !foundNearer || index == -1 ) {
			yield break;
		}

		bool dirFlag = false;
		// 51 of the 100 possible rolls choose the reverse direction.
		if( UnityEngine.Random.Range( 0, 100 ) <= 50 ) {
			dirFlag = true;
		}

		for( int i = 0; i < temPos.Length; ++i ) {
			int nowIndex = ( index + i ) % temPos.Length;
			int nextIndex = ( index + i + 1 ) % temPos.Length;
			if( dirFlag ) {
				// C# % keeps the sign of the left operand, so negative results are wrapped by
				// adding 8.
				nowIndex = ( index - i ) % temPos.Length;
				nextIndex = ( index - i - 1 ) % temPos.Length;
				if( nowIndex < 0 ) {
					nowIndex = temPos.Length + nowIndex;
				}
				if( nextIndex < 0 ) {
					nextIndex = temPos.Length + nextIndex;
				}
			} else {
				nowIndex = ( index + i ) % temPos.Length;
				nextIndex = ( index + i + 1 ) % temPos.Length;
			}

			float disNormalize = Vector2.Distance( temPos[ nowIndex ], temPos[ nextIndex ] );
			float distance1 = Vector2.Distance( pos3, temPos[ nowIndex ] );
			float distance2 = Vector2.Distance( pos3, temPos[ nextIndex ] );
			float distance3 = distance1 + distance2;
			// pos3 counts as being on this edge when it is no farther than the edge length from
			// either end, and its two distances add up to at most 110% of the edge length.
			if( distance1 <= disNormalize && distance2 <= disNormalize && distance3 <= disNormalize * 1.1f ) {
				RunAsyncAndBlockedResume( _MoveLiner( pos3, speed, true, false, false, offset ) );
				yield return null;
				break;
			} else {
				// Otherwise it moves on to the next outline point; after 8 edges the loop ends.
				RunAsyncAndBlockedResume( _MoveLiner( temPos[ nextIndex ], speed, true, false, false, offset ) );
				yield return null;
			}

		}
	}

	/// <summary>
	/// Same as _Goto, but jump steps use JumpCustomer, so customers never tumble or react to taps
	/// mid-jump.
	/// </summary>
	private IEnumerator _GotoCustomer( Vector2Int targetGrid, float speed, bool warpOnInvisible = false, Vector3? offset = null ) {
		Vector2Int currentGrid = MapController.sInstance.Position2NearCoord( GetPosition() );
		if( targetGrid == currentGrid ) {
			Vector3 toPosition = GetPositionByCoord( targetGrid );
			if( toPosition != GetPosition() ) {
				RunAsyncAndBlockedResume( _MoveLiner( toPosition, speed, true, false, false, offset ) );
				yield return null;
			}
			yield break;
		}
		CalculatePath( currentGrid, targetGrid );
		CharaAnime anime = _GetMoveAnime( speed );
		while( currentGrid != targetGrid ) {
			animeManager.PlayLoop( anime );
			Vector3 targetPosition;
			PATH next = _GetNextMovePosition( out targetPosition );
			if( !next.slope ) {
				_MoveCustomer( targetPosition, speed, next.jump, warpOnInvisible, offset );
				yield return null;
			} else {
				_MoveSlope( targetPosition );
				yield return null;
			}
			currentGrid = next.coord;
		}
	}

	/// <summary>
	/// Goes to the nearest in-map point among the object's local position plus each offset. It
	/// recomputes the route whenever the object moves, and ends on arrival, destruction or a reset.
	/// </summary>
	private IEnumerator _GotoObject( ObjectManager obj, Vector3[] offsets, float speed ) {
		ResetObjectMoved();
		// An object that is not ready ends the routine at once. A null object skips the loop
		// below, with the same result.
		if( obj != null && !obj.IsReady() ) {
			yield break;
		}
		while( obj != null ) {
			Vector3 currentPosition = GetPosition();
			Vector3 objPosition = obj.transform.localPosition;

			Vector3 lastTargetPosition = currentPosition;
			float nearDistance = float.MaxValue;
			// Offset points outside the map are ignored. If all of them are outside, the target
			// stays at the current position.
			foreach( Vector3 off in offsets ) {
				Vector3 p = off + objPosition;
				if( !MapController.sInstance.Inside( (Vector2)p ) ) continue;
				float distance = ( currentPosition - p ).sqrMagnitude;
				if( nearDistance <= distance ) continue;
				nearDistance = distance;
				lastTargetPosition = p;
			}

			// gotoで行く場所は補正しましょう
			lastTargetPosition = NormalizePosition( lastTargetPosition );

			// Grid endpoints for the path search, derived from the current and the normalized
			// target positions.
			Vector2Int currentGrid = MapController.sInstance.Position2NearCoord( currentPosition );
			Vector2Int lastTargetGrid = MapController.sInstance.Position2NearCoord( lastTargetPosition );
			CalculatePath( currentGrid, lastTargetGrid );

			CharaAnime anime = _GetMoveAnime( speed );

			// Clears moved (unless the object is still moving) and the move flags before this leg
			// starts.
			ResetObjectMoved();
			while( GetPosition() != lastTargetPosition && !IsObjectMoved() ) {
				if( IsObjectDestroyed() || IsResetMoved() ) {
					yield break;
				}

				animeManager.PlayLoop( anime );
				currentPosition = GetPosition();
				Vector3 targetPosition;
				Vector2Int nextGrid;
				bool jump;
				bool slope;

				// Once the path is used up, or the target can be reached in a straight line, the
				// rest of the path is dropped and the character heads straight there.
				if( PathEmpty() || IsLinearMovable( currentPosition, lastTargetPosition ) ) {
					PathClear();
					targetPosition = lastTargetPosition;
					nextGrid = lastTargetGrid;
					jump = false;
					slope = false;
					MoveOnLastLinear = true;
				} else {
					PATH path = _GetNextMovePosition( out targetPosition );
					nextGrid = path.coord;
					jump = path.jump;
					slope = path.slope;
				}
				if( !slope ) {
					_Move( targetPosition, speed, jump, false );
					yield return null;
				} else {
					_MoveSlope( targetPosition );
					yield return null;
				}
				currentGrid = nextGrid;
			}
			// On arrival it stops. If the object moved, the outer loop plans again from the new
			// position.
			if( GetPosition() == lastTargetPosition && !IsObjectMoved() ) {
				yield break;
			}
		}
	}

	/// <summary>
	/// A plain step becomes a normalized straight move; a jump step becomes Jump, with its
	/// automatic fence height and tumble chance.
	/// </summary>
	private void _Move( Vector3 position, float speed, bool jump, bool warpOnInvisible_, Vector3? offset = null ) {
		if( !jump ) {
			RunAsyncAndBlockedResume( _MoveLiner( position, speed, true , warpOnInvisible_, false, offset ) );
		} else {
			Jump( position );
		}
	}

	/// <summary>
	/// Customer form of _Move, using JumpCustomer for jump steps.
	/// </summary>
	private void _MoveCustomer( Vector3 position, float speed, bool jump, bool warpOnInvisible_, Vector3? offset = null) {
		if( !jump ) {
			RunAsyncAndBlockedResume( _MoveLiner( position, speed, true, warpOnInvisible_, false, offset ) );
		} else {
			JumpCustomer( position );
		}
	}

	/// <summary>
	/// True while the current step is the last one toward the target, so states can react to the
	/// final approach.
	/// </summary>
	protected bool MoveOnLastLinear { get; private set; }

	// 移動に関する状況をまとめて初期化
	private void _ResetMoveState() {
		// Clearing inMoveLinear makes RunningTapReaction tumble in place until a linear mover sets
		// it again.
		MoveOnLastLinear = false;
		inMoveLinear = false;
		resetMoved = false;
		continueMoved = false;
	}

	/// <summary>
	/// Grid-offset form of the object goto. It picks the offset cell nearest by the larger of the x
	/// and y differences, and mirrors the offsets when the object has turned.
	/// </summary>
	private IEnumerator _GotoObject( ObjectManager obj, Vector2Int[] offsets, float speed ) {
		ResetObjectMoved();
		while( obj != null ) {
			// Negates x in the offsets array itself, so the caller's array is changed as well.
			if( IsTurn() ) {
				for( int i = 0; i < offsets.Length; ++i ) {
					offsets[ i ].x = -offsets[ i ].x;
				}
			}
			Vector2Int currentCoord = MapController.sInstance.Position2NearCoord( GetPosition() );
			Vector2Int basePosition = obj.m_Coord;

			Vector2Int targetGrid = currentCoord;
			int nearDistance = int.MaxValue;
			foreach( Vector2Int offset in offsets ) {
				Vector2Int p = basePosition + offset;
				if( !MapController.sInstance.Inside( p ) ) continue;
				Vector2Int d = p - currentCoord;
				// Distance is the larger axis difference. Example: a difference of (3, -1) counts
				// as 3, the same as a diagonal (3, 3).
				int distance = Mathf.Max( Mathf.Abs( d.x ), Mathf.Abs( d.y ) );
				if( nearDistance <= distance ) continue;

				nearDistance = distance;
				targetGrid = p;
			}
			// No offset cell lies inside the map, so the character waits one frame and tries
			// again.
			if( nearDistance == int.MaxValue ) {
				animeManager.PlayLoop( CharaAnime.Wait );
				yield return null;
				continue;
			}

			// Already standing on the target cell's position, so there is nothing to do.
			Vector3 lastPosition = GetPositionByCoord( targetGrid );
			if( GetPosition() == lastPosition ) {
				yield break;
			}
			CalculatePath( currentCoord, targetGrid );

			CharaAnime anime = _GetMoveAnime( speed );

			ResetObjectMoved();
			while( !IsObjectMoved() ) {
				if( IsObjectDestroyed() || IsResetMoved() ) {
					yield break;
				}
				animeManager.PlayLoop( anime );
				Vector3 nextPosition;
				PATH next = _GetNextMovePosition( out nextPosition );
				// Lets states know when the step in progress ends on the target cell.
				MoveOnLastLinear = next.coord == targetGrid;
				if( !next.slope ) {
					_Move( nextPosition, speed, next.jump, false );
					yield return null;
				} else {
					_MoveSlope( nextPosition );
					yield return null;
				}
				if( GetPosition() == lastPosition ) {
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Walk when the speed is at or below the midpoint of walk and run speeds, otherwise Run.
	/// Example: walk 1 and run 3 give a midpoint of 2, so 2.5 plays Run.
	/// </summary>
	public virtual CharaAnime _GetMoveAnime( float speed ) {
		return ( speed <= ( character.WalkSpeed + character.RunningSpeed ) * 0.5f ) ? CharaAnime.Walk : CharaAnime.Run;
	}

	private IEnumerator _MoveLiner( Vector3 target, float speed, bool normalizePosition = true, bool warpOnInvisible = false, bool noDirection = false, Vector3? offset = null ) {
		return _MoveLiner( new Vector3[] { target }, speed, normalizePosition, warpOnInvisible, noDirection, offset );
	}
	private IEnumerator _MoveLinerWithAssignedAnime(Vector3 target, float speed, CharaAnime anime, bool normalizePosition = true, bool warpOnInvisible = false, bool noDirection = false) {
		return _MoveLinerWithAssignedAnime(new Vector3[] { target }, speed, anime, normalizePosition, warpOnInvisible, noDirection);
	}
	/// <summary>
	/// resetMoved is set by ResetMove and stops the linear movers and object-goto loops on their
	/// next check.
	/// </summary>
	protected bool IsResetMoved() {
		return resetMoved;
	}
	protected void ResetMove() {
		resetMoved = true;
	}
	/// <summary>
	/// Makes a running linear mover start its current segment again from the character's present
	/// position.
	/// </summary>
	protected void SetContinueMoved() {
		continueMoved = true;
	}

	/// <summary>
	/// Main straight-line mover. It lerps through each target in turn at `speed`, depth-normalizing
	/// if asked, and records segment progress in the moveLinear fields for RunningTapReaction.
	/// </summary>
	private IEnumerator _MoveLiner( Vector3[] targets, float speed, bool normalizePosition = true, bool warpOnInvisible = false , bool noDirection = false, Vector3? offset = null, bool isRippleEnable = false ) {
		// Clears flags left from earlier moves so this move is not stopped or restarted on its
		// first frame.
		continueMoved = false;
		resetMoved = false;
		Transform charaTransform = character.transform;
		inMoveLinear = true;
		moveLinearParsent = 0;
		moveLinearSpeed = speed;
		m_MoveDeltaTimeRipple = 0f;

		Renderer renderer = null;
		Camera camera = null;
		// Off-screen speed-up is only prepared when asked for; renderer stays null otherwise,
		// which turns that branch off.
		if( warpOnInvisible ) {
			renderer = character.GetComponent<Renderer>();
			camera = GameCamera.Get();
		}
		for( int targetIndex = 0; targetIndex < targets.Length; ) {
			Vector3 target = targets[ targetIndex ];
			if( normalizePosition ) {
				target = NormalizePosition( target );
			}
			// The offset is added after normalization, so its z shifts the depth as well.
			if( offset != null ) {
				target += offset.Value;
			}
		jumpMove:
			Vector3 fromPosition = charaTransform.localPosition;
			// Start of the segment. It is taken again when continueMoved restarts the segment
			// after a tap slide.
			moveLinearFromPosition = fromPosition;

			Vector3 move = target - fromPosition;

			Character.DIRECTION nextDirection;
			// noDirection keeps the current facing, for example while backing away.
			if( noDirection ) {
				nextDirection = character.Direction;
			} else {
				nextDirection = character.GetDirectionByVector( move );
			}

			// Segment length uses x and y only, so a z difference alone does not count as
			// movement.
			moveLinearLength = ( (Vector2)move ).magnitude;
			// Segments shorter than 0.0001 skip the loop and just snap to the target.
			if( moveLinearLength > 0.0001f ) {
				moveLinearToPosition = target;

				float time = moveLinearLength / speed;
				float rtime = 1f / time;
				float t = 0f;
				// Chosen once per segment from the speed; walk versus run follows _GetMoveAnime.
				CharaAnime anime = _GetMoveAnime( speed );
				while( true ) {
					// These checks stop the move mid-segment; the character stays where it is and
					// the remaining targets are dropped.
					if( IsObjectMoved() || IsResetMoved() || IsObjectDestroyed() ) {
						yield break;
					}
					// Restarts the segment from the present position with a fresh timer; used
					// after the tap slide in RunningTapReaction.
					if( continueMoved ) {
						continueMoved = false;
						goto jumpMove;
					}

					float dt = Time.deltaTime;

					if( isRippleEnable ) {
						m_MoveDeltaTimeRipple += Time.deltaTime;
					}

					// プレイヤーが見切れる場所にいたらちょっとSpeedを上げる
					if( renderer != null && !renderer.isVisible ) {
						// Example: at 60 fps a 1/60 s step becomes 32/60 s, then is halved to
						// 16/60, 8/60 and so on, while the resulting point would still be on
						// screen.
						dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

						// ぺこぺこと微調整を繰り返して画面外でわざとらしいところで止まらないように補正
						int retry = 0;
						// At most four halvings, so the step is never less than twice real time
						// while off screen.
						while( retry < 4 ) {
							Vector3 next = Vector3.Lerp( fromPosition, target, Mathf.Clamp01( ( t + dt ) * rtime ) );
							Vector3 view = camera.WorldToViewportPoint( next );
							float x = view.x;
							float y = view.y;
							if( x < 0f || 1f < x || y < 0f || 1f < y ) {
								break;
							}
							dt *= 0.5f;
							++retry;
						}
					}

					t += dt;
					// Leaving here, rather than drawing the frame, hands the exact target to the
					// snap after the loop.
					if( t >= time ) {
						break;
					}

					Character.DIRECTION beforeDirection = character.Direction;
					character.Direction = nextDirection;
					animeManager.PlayLoop( anime );

					// Refreshes the sprite only when the facing changes.
					if( nextDirection != beforeDirection ) {
						animeManager.UpdateImage();
					}

					float parsent = Mathf.Clamp01( t * rtime );
					moveLinearParsent = parsent;
					Vector3 current = Vector3.Lerp( fromPosition, target, parsent );
					// Keeps the depth matched to height on every frame of the move.
					if( normalizePosition ) current = NormalizePosition( current );
					charaTransform.localPosition = current;
					if(isRippleEnable) {
						// Walk ripples need more than 0.5 s since the last one, run ripples more
						// than 0.25 s.
						if(anime == CharaAnime.Walk && 0.5f < m_MoveDeltaTimeRipple || anime == CharaAnime.Run && 0.25f < m_MoveDeltaTimeRipple) {
							m_MoveDeltaTimeRipple = 0f;
							PlayRippleEffectParticle();
						}
					}
					yield return null;
				}
			}
		//liner move end
			fromPosition = target;
			// Snaps exactly onto the target before moving on to the next one.
			charaTransform.localPosition = target;
			++targetIndex;
		}
	}

	/// <summary>
	/// Tumble move. For each target more than 0.1 away, it hops and then slides all the way to the
	/// target and gets up. Shorter segments just snap.
	/// </summary>
	private IEnumerator _MoveLinerZusaa( Vector3[] targets, float speed, bool isEnableNormalizePosition = true) {
		continueMoved = false;
		resetMoved = false;
		Transform charaTransform = character.transform;
		inMoveLinear = true;
		moveLinearParsent = 0;
		moveLinearSpeed = speed;
		foreach( Vector3 target in targets ) {

			Vector3 fromPosition = charaTransform.localPosition;
			moveLinearFromPosition = fromPosition;

			Vector3 move = target - fromPosition;

			moveLinearLength = move.magnitude;
			if( moveLinearLength > 0.0001f ) {
				moveLinearToPosition = target;

				float remainLength = moveLinearLength;
				// The hop and slide distances are scaled down just as in RunningTapReaction when
				// the segment is shorter than both together.
				if( remainLength > CRAWL_SPEED ) {
					float airLength = moveLinearSpeed * character.slipAirParam2;
					float slipLength = moveLinearSpeed * character.slipParam1;
					float length = airLength + slipLength;
					float height = character.slipAirParam1;
					float d = length > remainLength ? remainLength / length : 1f;

					airLength *= d;
					slipLength *= d;
					length *= d;
					height *= d;


					Vector3 dp = ( moveLinearToPosition - moveLinearFromPosition ) / moveLinearLength;
					Vector3 first = GetPosition();
					Vector3 middle = first + dp * airLength;
					// Unlike the tap slide, the slide always ends on the target itself.
					Vector3 last = target;

					animeManager.Play( CharaAnime.Tumble1 );

					Bezier2 bezier = new Bezier2( first, ( first + middle ) * 0.5f + Character.JumpVector * height, middle );
					{
						float time = airLength / moveLinearSpeed;
						for( float t = 0f; t < time; ) {
							float dt = Time.deltaTime;
							t += dt;
							float ratio = Mathf.Clamp01( t / time );

							if( isEnableNormalizePosition ) {
								SetPosition( NormalizePosition( (bezier.GetPointAtTime(ratio)) ) );
							} else {
								SetPosition( ( bezier.GetPointAtTime(ratio) ));
							}

							yield return null;
						}
					}
					if( isEnableNormalizePosition) {
						SetPosition(NormalizePosition(middle));
					} else {
						SetPosition(middle);
					}

					{
						float time = character.slipParam1;
						for( float t = 0f; t < time; ) {
							float dt = Time.deltaTime;
							t += dt;
							float ratio = Mathf.Clamp01( t / time );
							if( ratio > 0.5f ) ratio = ( -ratio - ratio ) * ( ratio - 2.0f ) - 1.0f;

							if(isEnableNormalizePosition) {
								SetPosition(NormalizePosition(Vector3.Lerp(middle, last, ratio)));
							} else {
								SetPosition(Vector3.Lerp(middle, last, ratio));
							}
							yield return null;
						}
					}
					if(isEnableNormalizePosition) {
						SetPosition(NormalizePosition(last));
					} else {
						SetPosition(last);
					}

					WaitAsync( UnityEngine.Random.Range( character.slipMinDownTime, character.slipMaxDownTime ) );
					yield return null;

					PlayAnimeAsync( CharaAnime.Tumble2 );
					yield return null;

					// Sets continueMoved, just as RunningTapReaction does after its slide.
					SetContinueMoved();

				

				}
			}
			fromPosition = target;
			charaTransform.localPosition = target;
		}
	}


	/// <summary>
	/// Same as _MoveLiner, but with a caller-chosen looping animation, no offset and no ripples.
	/// </summary>
	private IEnumerator _MoveLinerSpecifyAnime( Vector3[] targets, CharaAnime specifyAnime, float speed, bool normalizePosition = true, bool warpOnInvisible = false, bool noDirection = false ) {
		continueMoved = false;
		resetMoved = false;
		Transform charaTransform = character.transform;
		inMoveLinear = true;
		moveLinearParsent = 0;
		moveLinearSpeed = speed;
		Renderer renderer = null;
		Camera camera = null;
		if( warpOnInvisible ) {
			renderer = character.GetComponent<Renderer>();
			camera = GameCamera.Get();
		}
		for( int targetIndex = 0; targetIndex < targets.Length; ) {
			Vector3 target = targets[ targetIndex ];
			if( normalizePosition ) target = NormalizePosition( target );
		jumpMove:
			Vector3 fromPosition = charaTransform.localPosition;
			moveLinearFromPosition = fromPosition;

			Vector3 move = target - fromPosition;

			Character.DIRECTION direction;
			if( noDirection ) {
				direction = character.Direction;
			} else {
				direction = character.GetDirectionByVector( move );
			}

			moveLinearLength = ( (Vector2)move ).magnitude;
			if( moveLinearLength > 0.0001f ) {
				moveLinearToPosition = target;

				float time = moveLinearLength / speed;
				float rtime = 1f / time;
				float t = 0f;
				// The animation is fixed for the whole move rather than derived from the speed.
				CharaAnime anime = specifyAnime;
				while( true ) {
					if( IsObjectMoved() || IsResetMoved() || IsObjectDestroyed() ) {
						yield break;
					}
					if( continueMoved ) {
						continueMoved = false;
						goto jumpMove;
					}

					float dt = Time.deltaTime;

					// プレイヤーが見切れる場所にいたらちょっとSpeedを上げる
					if( renderer != null && !renderer.isVisible ) {
						dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

						// ぺこぺこと微調整を繰り返して画面外でわざとらしいところで止まらないように補正
						int retry = 0;
						while( retry < 4 ) {
							Vector3 next = Vector3.Lerp( fromPosition, target, Mathf.Clamp01( ( t + dt ) * rtime ) );
							Vector3 view = camera.WorldToViewportPoint( next );
							float x = view.x;
							float y = view.y;
							if( x < 0f || 1f < x || y < 0f || 1f < y ) {
								break;
							}
							dt *= 0.5f;
							++retry;
						}
					}

					t += dt;
					if( t >= time ) {
						break;
					}


					Character.DIRECTION beforeDirection = character.Direction;
					character.Direction = direction;
					animeManager.PlayLoop( anime );
					if( character.Direction != beforeDirection ) {
						animeManager.UpdateImage();
					}


					float parsent = Mathf.Clamp01( t * rtime );
					moveLinearParsent = parsent;
					Vector3 current = Vector3.Lerp( fromPosition, target, parsent );
					if( normalizePosition ) current = NormalizePosition( current );
					charaTransform.localPosition = current;
					yield return null;
				}
			}
		//liner move end
			fromPosition = target;
			charaTransform.localPosition = target;
			++targetIndex;
		}
	}

	// 振り返りながら移動できちゃう機能
	private IEnumerator _MoveLinerWithReflection( Vector3[] targets, float speed, bool front = false, bool normalizePosition = true, bool warpOnInvisible = false ) {
		// Straight walk that plays a reflection animation, back or front. Facing is set each frame
		// without an image refresh, and warp is off when called from GoToWalkReflectionLiner.
		continueMoved = false;
		resetMoved = false;

		Transform charaTransform = character.transform;
		inMoveLinear = true;
		moveLinearParsent = 0;
		moveLinearSpeed = speed;

		Renderer renderer = null;
		Camera camera = null;
		if( warpOnInvisible ) {
			renderer = character.GetComponent<Renderer>();
			camera = GameCamera.Get();
		}
		for( int targetIndex = 0; targetIndex < targets.Length; ) {
			Vector3 target = targets[ targetIndex ];
			if( normalizePosition ) {
				target = NormalizePosition( target );
			}
		jumpMove:
			Vector3 fromPosition = charaTransform.localPosition;
			moveLinearFromPosition = fromPosition;

			Vector3 move = target - fromPosition;

			Character.DIRECTION direction = character.GetDirectionByVector( move );

			moveLinearLength = ( (Vector2)move ).magnitude;
			if( moveLinearLength > 0.0001f ) {

				moveLinearToPosition = target;

				float time = moveLinearLength / speed;
				float rtime = 1f / time;
				float t = 0f;
				// front = false plays ReflectionWalkBack, and true plays ReflectionWalkFront.
				CharaAnime anime = !front ? CharaAnime.ReflectionWalkBack : CharaAnime.ReflectionWalkFront;
				while( true ) {
					if( IsObjectMoved() || IsResetMoved() || IsObjectDestroyed() ) {
						yield break;
					}
					if( continueMoved ) {
						continueMoved = false;
						goto jumpMove;
					}


					float dt = Time.deltaTime;

					// プレイヤーが見切れる場所にいたらちょっとSpeedを上げる
					if( renderer != null && !renderer.isVisible ) {
						dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

						// ぺこぺこと微調整を繰り返して画面外でわざとらしいところで止まらないように補正
						int retry = 0;
						while( retry < 4 ) {
							Vector3 next = Vector3.Lerp( fromPosition, target, Mathf.Clamp01( ( t + dt ) * rtime ) );
							Vector3 view = camera.WorldToViewportPoint( next );
							float x = view.x;
							float y = view.y;
							if( x < 0f || 1f < x || y < 0f || 1f < y ) {
								break;
							}
							dt *= 0.5f;
							++retry;
						}
					}

					t += dt;
					if( t >= time ) {
						break;
					}

					character.Direction = direction;
					animeManager.PlayLoop( anime );


					float parsent = Mathf.Clamp01( t * rtime );
					moveLinearParsent = parsent;
					Vector3 current = Vector3.Lerp( fromPosition, target, parsent );
					if( normalizePosition ) current = NormalizePosition( current );
					charaTransform.localPosition = current;
					yield return null;
				}
			}
		//liner move end
			fromPosition = target;
			charaTransform.localPosition = target;
			++targetIndex;
		}
	}

	// 逐次アニメ変更
	private IEnumerator _MoveLinerWithAssignedAnime(Vector3[] targets, float speed, CharaAnime anime = CharaAnime.None, bool normalizePosition = true, bool warpOnInvisible = false, bool noDirection = false) {
		// Straight move that sets the facing every frame and loops the given animation only when
		// one is given. None leaves the current animation playing.
		continueMoved = false;
		resetMoved = false;

		Transform charaTransform = character.transform;
		inMoveLinear = true;
		moveLinearParsent = 0;
		moveLinearSpeed = speed;

		Renderer renderer = null;
		Camera camera = null;
		if (warpOnInvisible) {
			renderer = character.GetComponent<Renderer>();
			camera = GameCamera.Get();
		}
		for (int targetIndex = 0; targetIndex < targets.Length;) {
			Vector3 target = targets[targetIndex];
			if (normalizePosition) {
				target = NormalizePosition(target);
			}
		jumpMove:
			Vector3 fromPosition = charaTransform.localPosition;
			moveLinearFromPosition = fromPosition;

			Vector3 move = target - fromPosition;

			Character.DIRECTION direction;
			if (noDirection) {
				direction = character.Direction;
			} else {
				direction = character.GetDirectionByVector(move);
			}

			moveLinearLength = ((Vector2)move).magnitude;
			if (moveLinearLength > 0.0001f) {

				moveLinearToPosition = target;

				float time = moveLinearLength / speed;
				float rtime = 1f / time;
				float t = 0f;
				while (true) {
					if (IsObjectMoved() || IsResetMoved() || IsObjectDestroyed()) {
						yield break;
					}
					if (continueMoved) {
						continueMoved = false;
						goto jumpMove;
					}


					float dt = Time.deltaTime;

					// プレイヤーが見切れる場所にいたらちょっとSpeedを上げる
					if (renderer != null && !renderer.isVisible) {
						dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

						// ぺこぺこと微調整を繰り返して画面外でわざとらしいところで止まらないように補正
						int retry = 0;
						while (retry < 4) {
							Vector3 next = Vector3.Lerp(fromPosition, target, Mathf.Clamp01((t + dt) * rtime));
							Vector3 view = camera.WorldToViewportPoint(next);
							float x = view.x;
							float y = view.y;
							if (x < 0f || 1f < x || y < 0f || 1f < y) {
								break;
							}
							dt *= 0.5f;
							++retry;
						}
					}

					t += dt;
					if (t >= time) {
						break;
					}

					character.Direction = direction;
					if (anime != CharaAnime.None) {
						animeManager.PlayLoop(anime);
					}

					float parsent = Mathf.Clamp01(t * rtime);
					moveLinearParsent = parsent;
					Vector3 current = Vector3.Lerp(fromPosition, target, parsent);
					if (normalizePosition) current = NormalizePosition(current);
					charaTransform.localPosition = current;
					yield return null;
				}
			}
		//liner move end
			fromPosition = target;
			charaTransform.localPosition = target;
			++targetIndex;
		}
	}

	/// <summary>
	/// Set by _WaitFixedObject while a registered target moves, and cleared again by
	/// ResetObjectMoved or (Un)RegisterMoveTarget.
	/// </summary>
	protected bool IsObjectMoved() {
		return moved;
	}
	/// <summary>
	/// Only meaningful after a target was registered. The == null test also matches a destroyed
	/// Unity object.
	/// </summary>
	protected bool IsObjectDestroyed() {
		if( !setMoveTargetObject ) return false;
		return moveTargetObjectManager == null;
	}
	/// <summary>
	/// Keeps moved set while the target is still moving, so a move restarted during that time still
	/// stops. It also takes a snapshot of HasTurned for IsTurn.
	/// </summary>
	protected void ResetObjectMoved() {
		if( !_IsMoving() ) {
			moved = false;
		}
		if( moveTargetObjectManager != null ) {
			turn = moveTargetObjectManager.HasTurned;
		}
		_ResetMoveState();
	}
	/// <summary>
	/// True when the object's HasTurned differs from the snapshot taken in ResetObjectMoved.
	/// </summary>
	private bool IsTurn() {
		if( moveTargetObjectManager == null ) return false;
		return turn != moveTargetObjectManager.HasTurned;
	}
	/// <summary>
	/// The target counts as moving while it is not fixed or is fixed on a different cell from the
	/// one recorded.
	/// </summary>
	private bool _IsMoving() {
		if( moveTargetObjectManager == null ) return false;
		return moveTargetObjectManager.IsFixed() == false || moveTargetCoord != moveTargetObjectManager.m_Coord;
	}

	/// <summary>
	/// Tracks obj: records its cell and registers an interrupt that fires _WaitFixedObject whenever
	/// the object leaves that cell or is lifted.
	/// </summary>
	protected void RegisterMoveTarget( ObjectManager obj ) {
		moveTargetObjectManager = obj;
		moveTargetCoord = obj.m_Coord;
		interruptHandle = RegisterInterrupt( _IsMoving, _WaitFixedObject );
		moved = false;
		if( obj != null ) setMoveTargetObject = true;
	}
	/// <summary>
	/// Removes the interrupt and forgets the target, so moves and IsObjectDestroyed stop reacting
	/// to it.
	/// </summary>
	protected void UnregisterMoveTarget() {
		if( interruptHandle != null ) {
			UnregisterInterrupt( interruptHandle );
			interruptHandle = null;
		}
		moved = false;
		moveTargetObjectManager = null;
		setMoveTargetObject = false;
	}

	/// <summary>
	/// Interrupt routine. Setting moved makes the running move stop; the character then faces front
	/// and waits until the object is fixed, then records the new cell so _IsMoving turns false.
	/// </summary>
	private IEnumerator _WaitFixedObject() {
		if( moveTargetObjectManager == null ) yield break;
		moved = true;
		character.SetFront();
		animeManager.PlayLoop( CharaAnime.Wait );
		while( !moveTargetObjectManager.IsFixed() ) {
			yield return null;
		}
		moveTargetCoord = moveTargetObjectManager.m_Coord;
		yield break;
	}

	/// <summary>
	/// Handle from RegisterInterrupt, kept so UnregisterMoveTarget can remove exactly that entry.
	/// </summary>
	private object interruptHandle;
	private bool moved = false;
	private bool resetMoved;
	private bool continueMoved;
	private bool turn = false;
	private bool setMoveTargetObject = false;
	/// <summary>
	/// True from the start of a linear mover until the next _ResetMoveState; RunningTapReaction
	/// slides only while it is set.
	/// </summary>
	private bool inMoveLinear;
	/// <summary>
	/// Current segment's end points, progress (0–1), speed and x/y length, written by the linear
	/// movers and read by the tap slide.
	/// </summary>
	private Vector3 moveLinearToPosition;
	private Vector3 moveLinearFromPosition;
	private float moveLinearParsent;
	private float moveLinearSpeed;
	private float moveLinearLength;
	private float m_MoveDeltaTimeRipple;
	private ObjectManager moveTargetObjectManager;
	/// <summary>
	/// Cell where the target was last seen fixed; starts at the ignorePos sentinel.
	/// </summary>
	private Vector2Int moveTargetCoord = ignorePos;

	/// <summary>
	/// One step of a computed path: the cell to reach, and whether that step is a jump or a slope
	/// transfer.
	/// </summary>
	public struct PATH {
		public Vector2Int coord;
		public bool jump;
		public bool slope;
		public PATH( Vector2Int grid_, bool jump_, bool slope_ ) { coord = grid_; jump = jump_; slope = slope_; }
	}

	/// <summary>
	/// Pops the next step. Plain steps are merged forward while a straight line from the current
	/// position reaches the following plain step. Example: for plain steps A, B, C, D with a clear
	/// line to C but not to D, the target becomes C and D stays queued.
	/// </summary>
	private PATH _GetNextMovePosition( out Vector3 outPosition ) {
		Vector3 current = GetPosition();
		PATH next = PathPop();
		Vector3 nextPosition = GetPositionByCoord( next.coord );
		// Jump and slope steps are never merged, because they need their own movement routines.
		if( next.jump || next.slope ) {
			outPosition = nextPosition;
			return next;
		}
		while( !PathEmpty() ) {
			PATH peeked = PathPeek();
			if( peeked.jump || peeked.slope ) break;
			Vector3 peekedPosition = GetPositionByCoord( peeked.coord );
			if( !IsLinearMovable( current, peekedPosition ) ) break;
			nextPosition = peekedPosition;
			next = peeked;
			PathPop();
		}
		outPosition = nextPosition;
		return next;
	}

	/// <summary>
	/// Tests whether a straight x/y move is clear. It trims 0.1 from each end and samples two lines
	/// offset 0.1 to either side, every 0.5 units.
	/// </summary>
	private static bool IsLinearMovable( Vector2 fromPosition, Vector2 toPosition ) {
		Vector2 move = toPosition - fromPosition;
		float l = move.magnitude;
		// A zero-length move only checks the spot itself.
		if( l < 0.0001f ) return IsMovable( fromPosition );
		Vector2 dir = move / l;
		Vector2 up = dir * CRAWL_SPEED;
		fromPosition += up;
		toPosition -= up;
		Vector2 crawlDiff = new Vector2( -dir.y, dir.x ) * CRAWL_SPEED;
		var gridA = MapController.sInstance.GetGrid( ( toPosition + crawlDiff ) );
		var gridB = MapController.sInstance.GetGrid( ( toPosition - crawlDiff ) );
		// The pair of cells at the trimmed end must be passable before any sampling.
		if( !MapController.sInstance.IsThroughObject( gridA, gridB ) ) return false;

		Vector2[] currents = new Vector2[ 2 ] {
			fromPosition + crawlDiff,
			fromPosition - crawlDiff,
		};
		MapGridController[] current = new MapGridController[2];
		MapGridController[] last = new MapGridController[2];

		// Sampling step of 0.5 units. Example: a length of 2 samples at 0, 0.5 and 1 unit from the
		// trimmed start, because the loop runs while the remaining length is above 0.5.
		dir *= 0.5f;
		while( l > 0.5f ) {
			l -= 0.5f;
			int sameCount = 0;
			for( int i = 0; i < 2; ++i ) {
				MapGridController grid = MapController.sInstance.GetGrid( currents[ i ] );
				current[ i ] = grid;
				currents[ i ] += dir;

				if( current[ i ] == last[ i ] ) ++sameCount;
				last[ i ] = current[ i ];
			}
			// Both side samples are still in the same cells as last time, so that pair was already
			// checked.
			if( sameCount == 2 ) continue;
			bool shaggy, flooring;
			// Rough (shaggy) ground also blocks a straight line, even when it can be passed.
			if( !MapController.sInstance.IsThroughObject( current[ 0 ], current[ 1 ], out shaggy, out flooring ) || shaggy ) return false;
		}
		return true;
	}

	/// <summary>
	/// paths is read from pathIndex onward; popping only advances the index, and PathClear resets
	/// both.
	/// </summary>
	private bool PathEmpty() {
		return paths.Count <= pathIndex;
	}
	private void PathClear() {
		paths.Clear();
		pathIndex = 0;
	}
	private PATH PathPeek() {
		return paths[ pathIndex ];
	}
	private void PathAdd( PATH path ) {
		paths.Add( path );
	}
	private PATH PathPop() {
		return paths[ pathIndex++ ];
	}

	/// <summary>
	/// Empties the shared search pools and containers for all instances.
	/// </summary>
	public static void ClearParams() {
		nodePool.Clear();
		visitedPool.Clear();
		nodes.Clear();
		visitedList.Clear();
	}

	/// <summary>
	/// Reuses a pooled node and overwrites every field, including clearing its chain link.
	/// </summary>
	private static NODE _AcquireNode( Vector2Int pos, int cost, int corner, int fromDirection ) {
		NODE node = nodePool.Acquire();
		node.pos = pos;
		node.cost = cost;
		node.corner = corner;
		node.fromDirection = fromDirection;
		node.next = null;
		return node;
	}
	private static void _ReleaseNode( NODE node ) {
		nodePool.Release( node );
	}
	private static VISITED _AcquireVisited( int cost, Vector2Int prevPos, int corner, bool jump, bool slope ) {
		VISITED visited = visitedPool.Acquire();
		visited.cost = cost;
		visited.prevPos = prevPos;
		visited.corner = corner;
		visited.jump = jump;
		visited.slope = slope;
		return visited;
	}
	private static void _ReleaseVisited( VISITED visited ) {
		visitedPool.Release( visited );
	}

	/// <summary>
	/// Removes and returns the entry with the smallest key, since a SortedDictionary enumerates in
	/// ascending key order. On an empty int-keyed dictionary it returns the default pair and
	/// removes nothing.
	/// </summary>
	public static KeyValuePair < Key, Value > Dequeue < Key, Value >( SortedDictionary < Key, Value > list ) {
		KeyValuePair < Key, Value > info = new KeyValuePair < Key, Value >();
		foreach( var temp in list ) {
			info = temp;
			break;
		}
		list.Remove( info.Key );
		return info;
	}

	/// <summary>
	/// Squared straight-line distance. Example: from (0, 0) to (3, 4) gives 25.
	/// </summary>
	public static int CalculateHCost( Vector2Int a, Vector2Int b ) {
		Vector2Int d = a - b;
		return d.x * d.x + d.y * d.y;
	}

	/// <summary>
	/// Open-set entry: cell, cost so far, number of direction changes, and the direction index it
	/// came in by. next chains nodes that share one priority key.
	/// </summary>
	public class NODE {
		public Vector2Int	pos;
		public int			cost;
		public int			corner;
		public int			fromDirection;
		public NODE			next;
		public NODE() {
			pos = ignorePos;
			cost = int.MaxValue;
			corner = int.MaxValue;
			fromDirection = -1;
			next = null;
		}
		public NODE( Vector2Int pos, int cost, int corner, int fromDirection ) {
			this.pos = pos;
			this.cost = cost;
			this.corner = corner;
			this.fromDirection = fromDirection;
			next = null;
		}
	};
	/// <summary>
	/// Best route found so far to a cell: its cost, corner count, previous cell, and whether the
	/// final step there is a jump or a slope.
	/// </summary>
	public class VISITED {
		public int			cost;
		public Vector2Int	prevPos;
		public int			corner;
		public bool			jump;
		public bool			slope;
		public VISITED() {
			cost = int.MaxValue / 2;
			prevPos = ignorePos;
			corner = 0;
		}
		public VISITED( int cost, Vector2Int prevPos, int corner ) {
			this.cost = cost;
			this.prevPos = prevPos;
			this.corner = corner;
		}
	};
	/// <summary>
	/// Open set keyed by cost plus heuristic. Nodes with equal keys hang off the head through
	/// NODE.next.
	/// </summary>
	private static SortedDictionary < int, NODE >				nodes = new SortedDictionary < int, NODE >();
	/// <summary>
	/// Closed and best-known records per cell; they are also used to walk back from the target.
	/// </summary>
	private static Dictionary < Vector2Int, VISITED >			visitedList = new Dictionary < Vector2Int, VISITED >();
	private static ObjectCacheManager < NODE > 					nodePool = new ObjectCacheManager < NODE >();
	private static ObjectCacheManager < VISITED > 				visitedPool = new ObjectCacheManager < VISITED >();
	/// <summary>
	/// Sentinel for "no cell", used as the previous cell of the start and as the initial tracked
	/// target cell.
	/// </summary>
	public static readonly Vector2Int							ignorePos = new Vector2Int( int.MinValue, int.MinValue );
	/// <summary>
	/// Up, right, down and left grid steps, in that index order.
	/// </summary>
	public static readonly Vector2Int[]							DirectionGridOffset4 = new Vector2Int[ 4 ] {
		new Vector2Int( 0, -1 ),
		new Vector2Int( 1, 0 ),
		new Vector2Int( 0, 1 ),
		new Vector2Int( -1, 0 ),
	};
	/// <summary>
	/// The four straight steps followed by the four diagonals. CalculatePath's direction indices
	/// and MoveCostTable follow this order.
	/// </summary>
	public static readonly Vector2Int[]							DirectionGridOffset8 = new Vector2Int[ 8 ] {
		new Vector2Int( 0, -1 ),
		new Vector2Int( 1, 0 ),
		new Vector2Int( 0, 1 ),
		new Vector2Int( -1, 0 ),
		new Vector2Int( 1, -1 ),
		new Vector2Int( 1, 1 ),
		new Vector2Int( -1, 1 ),
		new Vector2Int( -1, -1 ),
	};
	/// <summary>
	/// Index of the reverse step: 0 (0, -1) ↔ 2 (0, 1), 1 ↔ 3, 4 (1, -1) ↔ 6 (-1, 1), and 5 (1, 1)
	/// ↔ 7 (-1, -1).
	/// </summary>
	public static readonly int[]								OppsiteDirectionIndex = new int[ 8 ] {
		2, 3, 0, 1, 6, 7, 4, 5,
	};
	/// <summary>
	/// Squared length of each step: 1 for the four straight steps and 2 for the four diagonals.
	/// </summary>
	public static readonly int[]								MoveCostTable = System.Array.ConvertAll( DirectionGridOffset8, gridOffset => gridOffset.x * gridOffset.x + gridOffset.y * gridOffset.y );
	public static readonly SlopeDef[]							Slopes;
	/// <summary>
	/// Builds the slope table from cell pairs; a character can pass directly between the two cells
	/// of a pair.
	/// </summary>
	static CharacterStateBase() {
		Vector2Int[][] slopeGrids = new Vector2Int[][] {
			new Vector2Int[] { new Vector2Int( 15, 29 ), new Vector2Int( 14, 32 ) },
		};
		List < SlopeDef > tempSlopes = new List < SlopeDef >();
		foreach( Vector2Int[] grids in slopeGrids ) {
			SlopeDef slopeDef = new SlopeDef();
			slopeDef.grids = grids;
			Vector2Int gridOffset = grids[ 0 ] - grids[ 1 ];
			// Cost is the squared distance between the pair's cells. For the single pair here, the
			// difference (1, -3) gives 1 + 9 = 10.
			slopeDef.cost =( gridOffset.x * gridOffset.x + gridOffset.y * gridOffset.y );
			tempSlopes.Add( slopeDef );
		}
		Slopes = tempSlopes.ToArray();
	}

	public class SlopeDef {
		public Vector2Int[] grids;
		public int cost;
		public SlopeDef() {
		}
	}

	/// <summary>
	/// Fills paths with the cheapest route from current to target, then reverses it so popping goes
	/// from near to far. Example from (0, 0) to (1, 1): the step to (1, 0) gets key 1 + 1 = 2 and
	/// becomes the head, and the diagonal to (1, 1) also gets key 2 + 0 = 2 and is linked right
	/// after it. The head is expanded first; its own route to (1, 1) ties on cost but has more
	/// corners and is skipped. The chain then reaches (1, 1), so the path is that single diagonal
	/// step.
	/// </summary>
	private void CalculatePath( Vector2Int current, Vector2Int target ) {
		Vector2Int[] offsets = DirectionGridOffset8;

		// The start is recorded with cost 0, so any later route back to it is skipped.
		visitedList.Add( current, _AcquireVisited( 0, ignorePos, 0, false, false ) );
		nodes.Add( 0, _AcquireNode( current, 0, 0, -1 ) );
		PathClear();
		while( nodes.Count > 0 ) {
			// Takes the head with the smallest key; the inner loop then walks the whole chain
			// under that key.
			NODE	node = Dequeue( nodes ).Value;
			Vector2Int currentCoord;
			while( true ) {
				currentCoord = node.pos;
				// Reached the target: the previous cells are followed back to the start, adding
				// steps from target to start.
				if( currentCoord == target ) {
					_ReleaseNode( node );
					while( currentCoord != current ) {
						VISITED v = visitedList[ currentCoord ];
						PathAdd( new PATH( currentCoord, v.jump, v.slope ) );
						currentCoord = v.prevPos;
					}
					goto end;
				}
				SlopeDef slope = null;
				// Index 8 is one extra round for a slope that starts at this cell.
				for( int i = 0; i <= offsets.Length; ++i ) {
					Vector2Int nextCoord = default( Vector2Int );
					bool slopeFlag = i == offsets.Length;
					if( !slopeFlag ) {
						nextCoord = currentCoord + offsets[ i ];
					} else {
						foreach( SlopeDef def in Slopes ) {
							for( int k = 0; k < 2; ++k ) {
								if( def.grids[ k ] == currentCoord ) {
									slope = def;
									nextCoord = slope.grids[ 1 - k ];
									goto break_slope;
								}
							}
						}
						// No slope starts here, so the neighbour loop ends.
						break;
						break_slope:;
					}
					bool jump;
					bool flooring;
					if( !slopeFlag ) {
						// MapController decides whether the step is possible and whether it is a
						// jump or crosses flooring.
						if( !MapController.sInstance.IsMovable( currentCoord, nextCoord, out jump, out flooring ) ) continue;
					} else {
						jump = false;
						flooring = false;
					}
					int cost, corner;
					if( i < offsets.Length) {
						// Flooring makes a step 10,000 times more expensive, so a route crosses it
						// only when nothing else is reachable. Example: a straight floor step
						// costs 10,000 instead of 1.
						if( flooring ) cost = node.cost + MoveCostTable[i] * 10000; else cost = node.cost + MoveCostTable[i];
						// Each change of direction adds a corner, and corners break ties between
						// routes of equal cost.
						corner = node.corner + ( ( node.fromDirection == i ) ? 0 : 1 );
					} else {
						cost = node.cost + slope.cost;
						corner = node.corner + 1;
					}
					VISITED visitedNode;
					if( visitedList.TryGetValue( nextCoord, out visitedNode ) ) {
						// A route is skipped when it is worse in cost, or equal in cost with more
						// corners. An exact tie replaces the record and is pushed again.
						if( visitedNode.cost < cost || ( visitedNode.cost == cost && visitedNode.corner < corner ) ) continue;
						visitedNode.cost = cost;
						visitedNode.corner = corner;
						visitedNode.prevPos = currentCoord;
						visitedNode.jump = jump;
						visitedNode.slope = slopeFlag;
					} else {
						visitedNode = _AcquireVisited( cost, currentCoord, corner, jump, slopeFlag );
						visitedList.Add( nextCoord, visitedNode );
					}

					NODE nextNode = _AcquireNode( nextCoord, cost, corner, i );
					// Priority is cost plus the squared distance to the target.
					int key = cost + CalculateHCost( nextCoord, target );
					NODE head;
					// Nodes with an existing key are inserted right after the head, so they are
					// expanded before older nodes with that key.
					if( nodes.TryGetValue( key, out head ) ) {
						nextNode.next = head.next;
						head.next = nextNode;
					} else {
						nodes.Add( key, nextNode );
					}
				}
				NODE releaseNode = node;
				// Moves on along the chain, returning each expanded node to the pool.
				node = node.next;
				_ReleaseNode( releaseNode );
				if( node == null ) break;
			}
		}
		end:;
		// Returns everything still in the open set and all visited records to the pools, so the
		// next call starts empty.
		foreach( NODE n in nodes.Values ) {
			NODE p;
			for( NODE q = n; q != null; q = p ) {
				p = q.next;
				_ReleaseNode( q );
			}
		}
		foreach( VISITED visited in visitedList.Values ) {
			_ReleaseVisited( visited );
		}
		nodes.Clear();
		visitedList.Clear();
		// An unreachable target, or a start equal to the target, yields a single step to the
		// target.
		if( PathEmpty() ) PathAdd( new PATH( target, false, false ) );
		// The walk-back added steps from target to start; reversing puts the first step at
		// pathIndex.
		paths.Reverse();
	}

	/// <summary>
	/// Route for this instance, consumed by PathPop through pathIndex.
	/// </summary>
	private List < PATH >					paths = new List < PATH >();
	private int pathIndex = 0;

	/// <summary>
	/// Reads and clears the tap reaction that the character records; ForceUpdateLastTapReaction
	/// asks the character to refresh it.
	/// </summary>
	protected TapReactionContext GetLastTapReaction() {
		return character.lastTapReaction;
	}

	protected void ClearLastTapReaction() {
		character.lastTapReaction = null;
	}

	protected void ForceUpdateLastTapReaction() {
		character.ForceUpdateTapReaction();
	}

	/// <summary>
	/// Plays the animation once and blocks until its completion callback fires.
	/// </summary>
	protected void PlayAnimeAsync( CharaAnime anime, bool force = false ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWait( anime, 1, force ) );
	}

	protected void PlayAnimeAsync( CharaAnime anime, CharacterAnimeManager.CALLBACK_INFO[] callbacks, bool force = false ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWait( anime, 1, callbacks, force ) );
	}

	/// <summary>
	/// Wraps one frame callback in an array for the callback-aware player.
	/// </summary>
	protected void PlayAnimeAsync( CharaAnime anime, int callbackFrame, System.Action callback, bool force = false ) {
		CharacterAnimeManager.CALLBACK_INFO[] callbacks = new CharacterAnimeManager.CALLBACK_INFO[] { new CharacterAnimeManager.CALLBACK_INFO( callbackFrame, callback ) };

		RunAsyncAndBlockedResume( _PlayAnimeAndWait( anime, 1, callbacks, force ) );
	}

	protected void PlayAnimeAsync( CharaAnime anime, int repeat, bool force = false ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWait( anime, repeat, force ) );
	}

	/// <summary>
	/// Waits for the completion callback. If Play reports failure, the routine ends at once without
	/// waiting.
	/// </summary>
	private IEnumerator _PlayAnimeAndWait( CharaAnime anime, int repeat, bool force ) {
		bool completed = false;
		System.Action onCompleted = () => { completed = true; };
		if( animeManager.Play( anime, repeat, onCompleted, force ) ) {
			while( !completed ) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Plays the animation and waits exactly its length in frame time, rather than for a completion
	/// callback.
	/// </summary>
	protected void PlayAnimeAndWaitTime( CharaAnime anime, bool force = false, System.Action< float > onUpdate = null ) {
		float limit = animeManager.GetAnimeLength( anime );
		RunAsyncAndBlockedResume( _PlayAnimeAndWaitTime( anime, limit, force, onUpdate ) );
	}

	protected void PlayAnimeAndWaitTime( CharaAnime anime, float time, bool force = false, System.Action< float > onUpdate = null ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWaitTime( anime, time, force, onUpdate ) );
	}

	/// <summary>
	/// onUpdate receives progress t / limit, from 0 up to just below 1, once per frame.
	/// </summary>
	private IEnumerator _PlayAnimeAndWaitTime( CharaAnime anime, float limit, bool force, System.Action< float > onUpdate ) {
		if( animeManager.Play( anime, null, force ) ) {
			for( float t = 0f; t < limit; ) {
				if( onUpdate != null ) onUpdate( t / limit );
				t += Time.deltaTime;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Like _PlayAnimeAndWait, but frame callbacks fire during playback. The repeat count is not
	/// passed on here.
	/// </summary>
	private IEnumerator _PlayAnimeAndWait( CharaAnime anime, int repeat, CharacterAnimeManager.CALLBACK_INFO[] infos, bool force ) {
		bool completed = false;
		System.Action onCompleted = () => { completed = true; };
		if( animeManager.PlayWithCallbacks( anime, onCompleted, infos, force ) ) {
			while( !completed ) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Plays the animation once while moving to toPosition over `time` seconds; -1 means the
	/// animation's length.
	/// </summary>
	protected void PlayAnimeAndMoveAsync( CharaAnime anime, Vector3 toPosition, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndTransformAsync( anime, toPosition, 0f, time ) );
	}

	/// <summary>
	/// Same as PlayAnimeAndMoveAsync, but with the animation looping.
	/// </summary>
	protected void PlayLoopAnimeAndMoveAsync( CharaAnime anime, Vector3 toPosition, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayLoopAnimeAndTransformAsync( anime, toPosition, 0f, time ) );
	}

	protected void PlayAnimeAndTransformAsync( CharaAnime anime, Vector3 toPosition, float toRotate, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndTransformAsync( anime, toPosition, toRotate, time ) );
	}

	protected void PlayLoopAnimeAndTransformAsync( CharaAnime anime, Vector3 toPosition, float toRotate, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayLoopAnimeAndTransformAsync( anime, toPosition, toRotate, time ) );
	}

	/// <summary>
	/// Also attaches the running tap reaction, which reacts only if the Run loop happens to be
	/// current.
	/// </summary>
	protected void PlayLoopAnimeAndTransformAsyncWithTapReaction( CharaAnime anime, Vector3 toPosition, float toRotate, float time = -1f, bool disableTapReaction = false ) {
		RunAsyncAndBlockedResume( _PlayLoopAnimeAndTransformAsync( anime, toPosition, toRotate, time ), _GetRunningTapReaction( disableTapReaction ) );
	}

	/// <summary>
	/// Lerps the position and turns the rotation together, then snaps to the target.
	/// </summary>
	private IEnumerator _PlayAnimeAndTransformAsync( CharaAnime anime, Vector3 toPosition, float toRotate, float time ) {
		// -1 is the sentinel for "as long as the animation".
		if( time == -1f ) time = animeManager.GetAnimeLength( anime );

		Vector3 fromPosition = GetPosition();
		float fromRotate = GetRotate();

		animeManager.Play( anime );

		// The time is advanced before the ratio is computed, so the last frame can pass 1.
		// Vector3.Lerp and Mathf.LerpAngle clamp it, and the position is snapped afterwards
		// anyway.
		for( float t = 0f; t < time; ) {
			t += Time.deltaTime;
			float ratio = t / time;
			SetPosition( Vector3.Lerp( fromPosition, toPosition, ratio ) );
			SetRotate( Mathf.LerpAngle( fromRotate, toRotate, ratio ) );
			yield return null;
		}
		SetPosition( toPosition );
	}
	/// <summary>
	/// Looping-animation twin of the routine above.
	/// </summary>
	private IEnumerator _PlayLoopAnimeAndTransformAsync( CharaAnime anime, Vector3 toPosition, float toRotate, float time ) {
		if( time == -1f ) time = animeManager.GetAnimeLength( anime );

		Vector3 fromPosition = GetPosition();
		float fromRotate = GetRotate();

		animeManager.PlayLoop( anime );

		for( float t = 0f; t < time; ) {
			t += Time.deltaTime;
			float ratio = t / time;
			SetPosition( Vector3.Lerp( fromPosition, toPosition, ratio ) );
			SetRotate( Mathf.LerpAngle( fromRotate, toRotate, ratio ) );
			yield return null;
		}
		SetPosition( toPosition );
	}

	/// <summary>
	/// Plays Situp once and waits its length in frame time.
	/// </summary>
	protected void PlaySitupAnimeAsync() {
		RunAsyncAndBlockedResume( _PlaySitupAnimeAsync() );
	}
	private IEnumerator _PlaySitupAnimeAsync() {
		float t = 0.0f;
		float time = animeManager.GetAnimeLength( CharaAnime.Situp );
		animeManager.Play( CharaAnime.Situp );
		while( t < time ) {
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Moves toward an offset from a base that may be moving, with a linear blend.
	/// </summary>
	protected void PlayAnimeAndMoveAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndTransformAsync( anime, getBasePosition, toOffset, 0f, time ) );
	}

	/// <summary>
	/// Same move, shaped by an iTween ease type.
	/// </summary>
	protected void PlayAnimeAndMoveAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, iTween.EaseType easeType, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndTransformAsync( anime, getBasePosition, toOffset, 0f, time, easeType ) );
	}

	protected void PlayAnimeAndTransformAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time = -1f ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndTransformAsync( anime, getBasePosition, toOffset, toRotate, time ) );
	}

	private IEnumerator _PlayAnimeAndTransformAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time ) {
		if( time == -1f ) time = animeManager.GetAnimeLength( anime );

		// The start is stored relative to the base, so the blend runs in the base's frame and
		// follows it.
		Vector3 fromPosition = GetPosition() - getBasePosition();
		float fromRotate = GetRotate();

		animeManager.Play( anime );

		for( float t = 0f; t < time; ) {
			t += Time.deltaTime;
			float ratio = t / time;
			SetPosition( getBasePosition() + Vector3.Lerp( fromPosition, toOffset, ratio ) );
			SetRotate( Mathf.LerpAngle( fromRotate, toRotate, ratio ) );
			yield return null;
		}
		SetPosition( getBasePosition() + toOffset );
	}

	private IEnumerator _PlayAnimeAndTransformAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time, iTween.EaseType easeType ) {
		if( time == -1f ) time = animeManager.GetAnimeLength( anime );

		Vector3 fromPosition = GetPosition() - getBasePosition();
		float fromRotate = GetRotate();

		animeManager.Play( anime );

		// The ease function replaces the linear blend for position only; rotation stays linear.
		Tween.EasingFunctionVector3 ease = Tween.GetEasingFunctionVector3( easeType );

		for( float t = 0f; t < time; ) {
			t += Time.deltaTime;
			float ratio = t / time;
			SetPosition( getBasePosition() + ease( fromPosition, toOffset, ratio ) );
			SetRotate( Mathf.LerpAngle( fromRotate, toRotate, ratio ) );
			yield return null;
		}
		SetPosition( getBasePosition() + toOffset );
	}

	/// <summary>
	/// Plays an animation while keeping the character at a fixed offset from a moving base.
	/// </summary>
	protected void PlayAnimeDynamicAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, bool force = false ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWaitDynamic( anime, getBasePosition, 1, force ) );
	}

	protected void PlayAnimeDynamicAsync( CharaAnime anime, GetBasePositionDelegate getBasePosition, int repeat, bool force = false ) {
		RunAsyncAndBlockedResume( _PlayAnimeAndWaitDynamic( anime, getBasePosition, repeat, force ) );
	}

	private IEnumerator _PlayAnimeAndWaitDynamic( CharaAnime anime, GetBasePositionDelegate getBasePosition, int repeat, bool force ) {
		bool completed = false;
		System.Action onCompleted = () => { completed = true; };
		// The offset from the base is recorded at the start and reapplied every frame and once
		// more at the end.
		Vector3 offset = GetPosition() - getBasePosition();
		if( animeManager.Play( anime, repeat, onCompleted, force ) ) {
			while( !completed ) {
				SetPosition( getBasePosition() + offset );
				yield return null;
			}
			SetPosition( getBasePosition() + offset );
		}
	}

	protected void PlayLoop( CharaAnime anime ) {
		animeManager.PlayLoop( anime );
	}

	/// <summary>
	/// Starts the looping animation and blocks for one loop's length; the loop keeps playing
	/// afterwards.
	/// </summary>
	protected void PlayLoopOnlyOnce( CharaAnime anime ) {
		RunAsyncAndBlockedResume( OnPLayLoopOnlyOnce( anime ) );
	}

	private IEnumerator OnPLayLoopOnlyOnce( CharaAnime anime ) {
		
		float t = 0.0f;
		float time = animeManager.GetAnimeLength( anime );
		animeManager.PlayLoop( anime );

		while( t < time ) {
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Slope steps cannot be interrupted by escape, auto walk or suspend.
	/// </summary>
	private void _MoveSlope( Vector3 target, bool normalizePosition = true ) {
		Character.ROUTINE_TRAITS traits = Character.ROUTINE_TRAITS.DisableEscape | Character.ROUTINE_TRAITS.DisableAutoWalk | Character.ROUTINE_TRAITS.DisableSuspend;
		RunAsyncAndBlockedResume( _MoveSlopeRoutine( target, normalizePosition ), traits );
	}

	/// <summary>
	/// Fixed-speed run across a slope pair. Unlike the linear movers, it never checks the abort or
	/// moved flags, so it always completes.
	/// </summary>
	private IEnumerator _MoveSlopeRoutine( Vector3 toPosition, bool normalizePosition ) {
		Transform charaTransform = character.transform;
		Vector3 fromPosition = charaTransform.localPosition;
		if( normalizePosition ) toPosition = NormalizePosition( toPosition );

		Vector3 move = toPosition - fromPosition;
		Character.DIRECTION direction = character.GetDirectionByVector( move );

		// Always runs at RunningSpeed, whatever speed the path was started with.
		CharaAnime anime = CharaAnime.Run;
		float speed = character.RunningSpeed;

		float length = ( (Vector2)move ).magnitude;
		if( length > 0.0001f ) {
			float time = length / speed;
			float rtime = 1f / time;
			float t = 0f;
			animeManager.PlayLoop( anime );
			while( true ) {
				float dt = Time.deltaTime;
				t += dt;
				if( t >= time ) {
					break;
				}

				character.Direction = direction;
				float parsent = Mathf.Clamp01( t * rtime );
				moveLinearParsent = parsent;
				Vector3 current = Vector3.Lerp( fromPosition, toPosition, parsent );
				if( normalizePosition ) current = NormalizePosition( current );
				charaTransform.localPosition = current;
				yield return null;
			}
		}
		charaTransform.localPosition = toPosition;
	}

	/// <summary>
	/// Applies position and rotation. The facing changes only when the transform carries one.
	/// </summary>
	protected void SetTransform( CharaTransform trans ) {
		SetPosition( trans.position );
		SetRotate( trans.rotate );
		if( trans.direction.HasValue ) {
			character.Direction = trans.direction.Value;
		}
	}

	// マップの1グリッド位置を世界座標に変換
	public static Vector3 GetPositionByCoord( Vector2Int p ) {
		return GetPositionByCoord( p.x, p.y );
	}
	/// <summary>
	/// Converts a cell through MapController, shifts it 2 units left in x, and depth-normalizes the
	/// result.
	/// </summary>
	public static Vector3 GetPositionByCoord( int x, int y ) {
		return NormalizePosition( MapController.sInstance.GetPositionByCoord( x, y ) + new Vector3( -2f, 0f, 0f ) );
	}

	/// <summary>
	/// z follows y. Example: (1, 3, 7) becomes (1, 3, 2.99).
	/// </summary>
	public static Vector3 NormalizePosition( Vector3 p ) {
		p.z = p.y + NORMALIZE_POSITION_REVISION;
		return p;
	}
	/// <summary>
	/// Recomputes depth for the present position.
	/// </summary>
	public void SetNormalizePosition() {
		SetPosition( NormalizePosition( GetPosition() ) );
	}
	public static Vector3 NormalizePosition( float x, float y ) {
		return new Vector3( x, y, y + NORMALIZE_POSITION_REVISION );
	}

	// 座標が移動可能か判定
	public static bool IsMovable( Vector3 p ) {
		// s_Coords is one static list shared by every call, filled again by GetAdjustCoord each
		// time.
		var mapController = MapController.sInstance;
		var coords = s_Coords;
		bool areaOutside;
		mapController.GetAdjustCoord( p, coords, out areaOutside );
		int length = coords.Count;
		for( int i = 0; i < length; ++i ) {
			var grid = mapController.GetMapGrid( coords[ i ] );
			// A single passable cell is enough. Outside the area, a cell also counts when it is
			// passable against an empty partner.
			if( mapController.IsThroughObject( grid ) ) return true;
			if( areaOutside && mapController.IsThroughObject( grid, null ) ) return true;
		}
		// Otherwise any passable pair of the nearby cells is enough.
		for( int i = 0; i < length - 1; ++i ) {
			var gridA = mapController.GetMapGrid( coords[ i ] );
			for( int k = i + 1; k < length; ++k ) {
				var gridB = mapController.GetMapGrid( coords[ k ] );
				if( mapController.IsThroughObject( gridA, gridB ) ) return true;
			}
		}
		return false;
	}

	public bool IsMovable() {
		return IsMovable( GetPosition() );
	}
	public bool IsNotMovable() {
		return !IsMovable();
	}
	/// <summary>
	/// Does the full check only on one frame in eight, staggered by character Id. Example: Id 3
	/// checks on frames where frameCount % 8 is 5.
	/// </summary>
	public bool IsNotMovableLight() {
		return ( ( Time.frameCount + character.Id ) % 8 == 0 ) && !IsMovable();
	}
	/// <summary>
	/// Scratch list reused by IsMovable to avoid allocating on every call.
	/// </summary>
	private static List < Vector2Int >		s_Coords = new List<Vector2Int>();

	/// <summary>
	/// Faces front, then plays either a wait and a glad loop, or farm care, depending on a roll
	/// against WipeAfterDestroy.
	/// </summary>
	protected IEnumerator GladOrFarmCare() {
		character.SetFront();
		if( UnityEngine.Random.Range( 0, 100 ) > Param.WipeAfterDestroy ) {
			PlayAnimeAsync( CharaAnime.Wait );
			yield return null;
			// The integer Range excludes its upper bound, so this yields 2 repeats.
			PlayAnimeAsync( CharaAnime.Glad, UnityEngine.Random.Range( 2, 3 ) );
			yield return null;
		} else {
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}
	}

	/// <summary>
	/// Leaves the state either way; without an abort request the character also returns to default
	/// walking.
	/// </summary>
	protected void QuitCurrentState() {
		if( RequestingAbort() ) {
			Exit();
		} else {
			Exit();
			character.DefaultWalk();
		}
	}

	public delegate bool SleepAbortConditionDelegate();
	/// <summary>
	/// Loops the Sleeping animation until the time runs out, an abort is requested, or
	/// abortCondition returns true.
	/// </summary>
	protected void PlaySleepingAnimeWithRequestingAbort( float time, SleepAbortConditionDelegate abortCondition = null ) {
		RunAsyncAndBlockedResume( _PlaySleepingAnimeWithRequestingAbort( time, abortCondition ) );
	}
	private IEnumerator _PlaySleepingAnimeWithRequestingAbort( float time, SleepAbortConditionDelegate abortCondition ) {
		animeManager.PlayLoop( CharaAnime.Sleeping );
		while( time > 0f && !RequestingAbort() && ( abortCondition == null || !( abortCondition() ) ) ) {
			time -= Time.deltaTime;
			yield return null;
		}
	}


	/// <summary>
	/// Tries JumpToSpace; if no nearby cell is usable, the character is moved to the shop position
	/// instead.
	/// </summary>
	protected IEnumerator JumpToSpaceRoutine() {
		if( JumpToSpace() ) {
			yield return null;
		} else {
			// どこにも行けなかったらお店の位置へ移す
			SetPosition( CatController.GetShopPosition() );
			yield return null;
		}
	}

	/// <summary>
	/// Sample points above, left and right of the character, half a unit away.
	/// </summary>
	private static readonly Vector3[]							sleepAreaOffset = new Vector3[] {
		new Vector3( 0, 0.5f ),
		new Vector3( -0.5f, 0 ),
		new Vector3( 0.5f, 0 ),
	};
	/// <summary>
	/// Sleeping is allowed only if every distinct cell under the sample points is passable and
	/// holds no floor object. Sample points without a cell are ignored.
	/// </summary>
	public bool DoesPossiableSleep() {
		foreach( Vector2Int? p in MapController.sInstance.GetUniqueCoord( GetPosition(), sleepAreaOffset ) ) {
			if( !p.HasValue ) continue;
			var mapGrid = MapController.sInstance.GetMapGrid( p.Value );
			if( mapGrid.m_ObjectType == -1002 || mapGrid.m_ObjectType == -1003 ) return false;	// オブジェクトとして床があるとNG
			if( !MapController.sInstance.IsThroughObject( mapGrid ) ) return false;
		}
		return true;
	}

	private static readonly Vector3[]							m_AccessoryPoseAreaOffset = new Vector3[] {
		new Vector3( 0, 0.5f ),
		new Vector3( -0.5f, 0 ),
		new Vector3( 0.5f, 0 ),
	};
	/// <summary>
	/// Same test as DoesPossiableSleep, with its own copy of the sample points.
	/// </summary>
	public bool DoesPossiableAccessoryPose() {
		foreach( Vector2Int? p in MapController.sInstance.GetUniqueCoord( GetPosition(), m_AccessoryPoseAreaOffset ) ) {
			if( !p.HasValue ) continue;
			var mapGrid = MapController.sInstance.GetMapGrid( p.Value );
			if( mapGrid.m_ObjectType == -1002 || mapGrid.m_ObjectType == -1003 ) return false;	// オブジェクトとして床があるとNG
			if( !MapController.sInstance.IsThroughObject( mapGrid ) ) return false;
		}
		return true;
	}

	/// <summary>
	/// Zeroing the last-use time lets the next TryUseDecoparts pass its interval check, assuming
	/// GetDiffTime measures from it.
	/// </summary>
	protected void ResetUseDecoparsTime() {
		character.LastUseDecopartsTime = 0;
	}

	/// <summary>
	/// True within 0.05 units in x and y, since 0.0025 is 0.05 squared.
	/// </summary>
	public bool IsAdjusted( Vector2 p ) {
		return ( (Vector2)GetPosition() - p ).sqrMagnitude < 0.0025f;
	}

	/// <summary>
	/// Runs the path's points one after another; each point is a separate pushed move.
	/// </summary>
	public void MovePathAsync( MovePath path, float speedCoff = 1f ) {
		RunAsyncAndBlockedResume( _MovePath( path, speedCoff ) );
	}
	private IEnumerator _MovePath( MovePath path, float speedCoff ) {
		foreach( MovePath.Point point in path.points ) {
			MovePointAsync( point.position, point.type, speedCoff );
			yield return null;
		}
	}
	public void MovePointAsync( Vector3 p, MovePath.Type type, float speedCoff = 1f ) {
		RunAsyncAndBlockedResume( _MovePoint( p, type, speedCoff ) );
	}
	/// <summary>
	/// Walk and Running go straight to the point without depth normalization, and Jump faces the
	/// point first. Any other type does nothing.
	/// </summary>
	private IEnumerator _MovePoint( Vector3 p, MovePath.Type type, float speedCoff ) {
		switch( type ) {
		case MovePath.Type.Walk:
			GotoWalkLinerNoNormalize( p, null, speedCoff );
			yield return null;
			break;
		case MovePath.Type.Running:
			GotoRunningLinerNoNormalize( p, false, speedCoff );
			yield return null;
			break;
		case MovePath.Type.Jump:
			SetLookDirection( p );
			PlayJumpMotionAsync( p);
			yield return null;
			break;
		}
	}
}
