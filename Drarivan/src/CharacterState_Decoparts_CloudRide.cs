/*
 * Drives a character through one ride on a bouncing cloud decoration. DecopartsRoutine first
 * caches the cloud, its parameters and the entry, step and sit positions, and finds the
 * character's shadow. It then runs _JumpTo, _MainRoutine and _JumpFrom in order, and the character
 * walks back to the entry point. Those three coroutines read the cached fields, so they only work
 * after DecopartsRoutine has filled them. The shadow is hidden while riding. OnDecopartsMoving and
 * OnFinished turn it back on and restore it if the ride is cut short.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_CloudRide : CharacterState_DecopartsBase 
{

	/// <summary> 乗り物本体 </summary>
	private	CloudRide				m_Deco		= null;
	/// <summary> ルーチンパラメータ </summary>
	private CloudRide.RoutineParam	m_Param		= null;
	
	/// <summary> 基本位置 </summary>
	private	Vector3	m_BasePos;
	/// <summary> 乗り込み位置 </summary>
	private	Vector3	m_EntryPos;
	/// <summary> 作業位置 </summary>
	private	Vector3	m_ActionPos;
	/// <summary> 座る位置 </summary>
	private	Vector3	m_SitPos;

	/// <summary> 影の初期位置 </summary>
	private	Vector3		shadowLocalPosition;
	/// <summary> 影 </summary>
	private	Transform	shadow;
	/// <summary> 跳ねる速度 </summary>
	private	float		velocity;
	/// <summary> 跳ねる高さ </summary>
	private	float		positionY;


	public CharacterState_Decoparts_CloudRide( Character chara, CharacterAnimeManager anime, object param, bool resume )
	 : base( chara, anime, CharacterState.Decoparts_CloudRide )
	{
	}

	
	protected override IEnumerator OnDecopartsMoving()
	{
		// Lets the base handle the decoration being moved. Only after that is the state marked not
		// playing and the shadow re-enabled and restored.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		
		playing = false;
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		if ( m_Deco != null ) {
			// Ends the cloud's own ride handling if a ride was started; m_Deco stays null until
			// DecopartsRoutine runs.
			m_Deco.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Deco			= decoparts as CloudRide;
		m_Param			= param_ as CloudRide.RoutineParam;
		// Every target is an offset from the cloud's current local position. For example, base
		// (3,1,0) with entryPoint (-1,0,0) gives an entry position of (2,1,0).
		m_BasePos		= decoparts.transform.localPosition;
		m_EntryPos		= m_BasePos + m_Param.entryPoint;
		m_ActionPos		= m_BasePos + m_Param.stepPoint;
		m_SitPos		= m_BasePos + m_Param.sitPoint;
		
		// The shadow is found by the child name "Shadow". Its starting local position is kept so
		// _Jump can shift the shadow against the bounce and keep it in place.
		shadow			= character.transform.Find("Shadow");
		shadowLocalPosition = shadow.localPosition;
		
		SetDirection( false );
		animeManager.PlayLoop( CharaAnime.Wait );

		yield return null;
		
		animeManager.SetActiveShadow( false );
		playing = true;
		
		// The three phases run one after another. Each call blocks until its coroutine ends, and a
		// frame is yielded between them.
		RunAsyncAndBlockedResume( _JumpTo() );		yield return null;
		RunAsyncAndBlockedResume( _MainRoutine() );		yield return null;
		RunAsyncAndBlockedResume( _JumpFrom() );		yield return null;
		
		playing = false;
		animeManager.SetActiveShadow( true );
		
		GotoWalkLinerNoNormalize( m_EntryPos );
		
		yield return null;
	}
	
	
	private IEnumerator _MainRoutine()
	{
		// The integer Random.Range excludes its upper bound, so the character sits and bounces 1
		// or 2 times.
		int count = Random.Range( 1, 3 );
		while ( count > 0 && RequestingAbort() == false ) {
			PlayLoop( CharaAnime.Wait );
				yield return null;

			WaitForSecondWithRequestingAbort( 1.0f );
				yield return null;
			
			SetDirection( true );
			// The sitting facing is always Front; left or right comes from where the entry lies.
			// With entry x 2 and step x 1 the result is Right|Front.
			Character.DIRECTION	sitDirection =
				(	m_EntryPos.x >= m_ActionPos.x
				?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | Character.DIRECTION.Front
			;
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, m_SitPos );
			WaitForSecond( m_Param.stayAnimTime );				yield return null;

			// Each sitting round bounces 3 or 4 times, and abort is checked between bounces.
			int jumpCount = Random.Range( 3, 5 );
			while ( jumpCount > 0 && RequestingAbort() == false ) {
				RunAsyncAndBlockedResume( _Jump() );			yield return null;
					jumpCount --;
			}
			
			PlayAnimeAndMoveAsync( CharaAnime.Situp, m_ActionPos );
				yield return null;
			
				count --;
		}
	}

	
	private IEnumerator _JumpTo()
	{
		// Plays the cloud's tap animation and waits stayAnimTime before the character starts to
		// jump.
		RunAsyncAndBlockedResume( _FirstStayAnimation( m_Param.stayAnimTime ) );	yield return null;
		
		// Quadratic curve from the entry to the step position. The control point sits at the
		// midpoint raised by twice Character.JumpVector, which gives the arc its height.
		Bezier2	bezier = new Bezier2(
				m_EntryPos
			,	( m_EntryPos + m_ActionPos ) * 0.5f + Character.JumpVector * 2
			,	m_ActionPos
		);
		
		// If the cloud is not turned, facing uses >= for both parts. If it is turned, left/right
		// uses a strict > and front/back is reversed.
		if ( m_Deco.IsTurned() == false ) {
			character.Direction =
					(	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Front
						:	Character.DIRECTION.Back
				)
			;
		}
		else {
			character.Direction =
					(	m_EntryPos.x > m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Front
						:	Character.DIRECTION.Back
				)
			;
		}
		PlayAnimeAsync( CharaAnime.Jump1 );			yield return null;
		// The same facing is set again after Jump1 has played and before Jump2 starts.
		if ( m_Deco.IsTurned() == false ) {
			character.Direction =
					(	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Front
						:	Character.DIRECTION.Back
				)
			;
		}
		else {
			character.Direction =
					(	m_EntryPos.x > m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Front
						:	Character.DIRECTION.Back
				)
			;
		}
		animeManager.Play( CharaAnime.Jump2 );
		// The arc takes exactly the length of the Jump2 animation. The curve parameter is
		// now/limit, ranging from 0 up to just under 1.
		float	limit = animeManager.GetAnimeLength( CharaAnime.Jump2 ),
				now = 0;
		while ( now < limit ) {
			SetPosition( bezier.GetPointAtTime( now / limit ) )	;
			now += Time.deltaTime;
			yield return null;
		}
			// The loop stops before reaching t = 1, so the end point is set here. With limit 0.5
			// and frames of 0.2 s, t goes 0, 0.4, 0.8 and then snaps to 1.
			SetPosition( bezier.GetPointAtTime( 1 ) );
			m_Deco.PlayAnimationByCharacter();
			WaitForSecond( m_Param.stayAnimTime ); 		 yield return null;
		
		animeManager.PlayLoop( CharaAnime.HalfSitting );		yield return null;
	}

	
	private IEnumerator _JumpFrom()
	{
		// Snaps back to the step position, because _Jump may have left the character offset, then
		// builds the reverse arc toward the entry.
		SetPosition( m_ActionPos );
		Bezier2	bezier = new Bezier2(
				m_ActionPos
			,	( m_ActionPos + m_EntryPos ) * 0.5f + Character.JumpVector * 2
			,	m_EntryPos
		);
		
		if ( m_Deco.IsTurned() == false ) {
			// The facing is the reverse of the facing used in _JumpTo, so the character looks back
			// toward the entry.
			character.Direction =
					(	m_EntryPos.x < m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Back
						:	Character.DIRECTION.Front
				)
			;
		}
		else {
			character.Direction =
					(	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Back
						:	Character.DIRECTION.Front
				)
			;
		}
		PlayAnimeAsync( CharaAnime.Jump1 );
			m_Deco.PlayAnimationByCharacter();
			WaitForSecond( m_Param.stayAnimTime );	yield return null;
		if ( m_Deco.IsTurned() == false ) {
			character.Direction =
					(	m_EntryPos.x < m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x >= m_ActionPos.x
					?	Character.DIRECTION.Back
						:	Character.DIRECTION.Front
				)
			;
		}
		else {
			character.Direction =
					(	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Right
					:	Character.DIRECTION.Left
				) | (	m_EntryPos.x <= m_ActionPos.x
					?	Character.DIRECTION.Back
						:	Character.DIRECTION.Front
				)
			;
		}
        animeManager.Play( CharaAnime.Jump2, null );
		
		float	limit = animeManager.GetAnimeLength( CharaAnime.Jump2 ),
				now = 0;
		while ( now < limit ) {
			SetPosition( bezier.GetPointAtTime( now / limit ) )	;
			now += Time.deltaTime;
			yield return null;
		}
		// Lands exactly on the entry position for the same reason as the final SetPosition in
		// _JumpTo.
		SetPosition( m_EntryPos );
		PlayAnimeAsync( CharaAnime.Jump3 );				yield return null;
	}

	
	
	public IEnumerator _Jump()
	{
		// A single bounce that uses the cloud's Param2 and Param3 as the up and down factors.
		RunAsyncAndBlockedResume( _Jump( m_Deco.Param2, m_Deco.Param3 ) );		yield return null;
	}

	
	/// <summary>
	/// Simulates one bounce as a spring-like vertical offset positionY, starting at 0 with speed
	/// 2.3. quit1 records that the offset has gone above 0. quit2 records that it has then been at
	/// or below 0 while rising. The coroutine ends at the first sub-step after that in which the
	/// offset is above 0 again.
	/// </summary>
	public IEnumerator _Jump( float upParam, float downParam )
	{
		bool	quit1 = false;
		bool	quit2 = false;
		
		positionY = 0;
		velocity = 2.3f;
		
		float	param1 = m_Deco.Param1;
		float	param4 = m_Deco.Param4;
		float	param5 = m_Deco.Param5;
		float	param6 = m_Deco.Param6;
		
		// Each bounce scales both factors by a random 1.5 to 1.7, so repeated bounces differ
		// slightly.
		float	param2_ = upParam * Random.Range( 1.5f, 1.7f );
		float	param3_ = downParam * Random.Range( 1.5f, 1.7f );
		
		// The frame time is read once. Every later frame advances the simulation by this same
		// step, whatever the real frame time.
		float	dt = Time.deltaTime;
		
		Vector3	defaultPosition = GetPosition();
		
		while ( true ) {
			// Each frame is split into 16 sub-steps to keep the integration stable. A frame of
			// 0.016 s becomes steps of 0.001 s.
			int	partition = 16;
			float	dt_ = dt / partition;
			for ( int i = 0; i < partition; i ++ ) {
				if ( positionY > 0 ) {
					velocity += param1 * dt_;
						quit1 = true;
					if ( quit2 == true) { yield break; }
				}
				else if ( velocity <= 0 ) {
					velocity += ( param1 + positionY * param2_ ) * dt_;
				}
				else {
					velocity += param3_ * dt_;
					if ( quit1 == true ) {
						quit2 = true;
					}
				}
					positionY += velocity * dt_;
			}
			
			Vector3 jump = Character.JumpVector;
				if ( positionY > 0 ) {
					// Above the base the cloud keeps its normal scale. At or below it, the cloud
					// is squashed and the depth offset is dropped.
					decoparts.transform.localScale = Vector3.one;
				}
				else {
					// The squash ratio is capped at param5. If positionY/param4 is 0.3 and param5
					// is 0.25, then r is 0.25 and the scale becomes (1 - 0.25*param6, 0.75, 1).
					float r = Mathf.Min( positionY / param4, param5 );
						decoparts.transform.localScale = new Vector3( 1 - r * param6, 1 - r, 1 );
					jump.z = 0;
				}
			Vector3 pos = jump * positionY;
				SetPosition( pos + defaultPosition );
				// The shadow is shifted by the opposite offset, so it does not follow the
				// character's bounce.
				shadow.localPosition = shadowLocalPosition - pos;
			yield return null;
		}
	}
	
	/// <summary> アニメの手前で乗り物アニメが始まってしまうので、しばらくそのまま待ちます </summary>
	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		CloudRide	decoRide = decoparts as CloudRide;
		float	now = 0;
		float	limit = animTime;
		
		// Starts the cloud's tap animation, then waits animTime seconds plus one extra frame.
		decoRide.PlayTapAnimation();
		
		while ( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}
}
