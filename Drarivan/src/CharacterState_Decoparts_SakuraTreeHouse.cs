/*
 * Runs a visit to a cherry tree house. The character walks in and waits until the room switch is
 * ready. Entry indices below 4 get a play room or a bath room, and the rest get the roof. The
 * character follows the index's route, acts there, then retraces the path and leaves. Two
 * reference counts on the house are taken together: the touch count is released on arrival, and
 * the room count is released after leaving.
 */
using System.Collections;
using UnityEngine;

// 桜の樹(遊び場・風呂場モード)を利用する
public class CharacterState_Decoparts_SakuraTreeHouse : CharacterState_DecopartsBase
{
	private SakuraTreeHouse decoparts_;
	private SakuraTreeHouse.RoutineParam param;
	/// <summary>
	/// refLock and touchLock record which counts this state holds, so Unlock decrements only those
	/// and only once.
	/// </summary>
	private bool refLock = false;		// 部屋切り替え待ちの参照
	private bool touchLock = false;		// 移動中はタップで部屋を変えさせない

	public CharacterState_Decoparts_SakuraTreeHouse( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_SakuraTreeHouse )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if( decoparts_ != null && param != null )
		{
			Unlock();
			decoparts_.Finish( param.useFlag, character, param.index );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts_ != null ) Unlock();
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/// <summary>
	/// Called from OnFinished and OnDecopartsMoving to drop any counts still held and remove the
	/// character from the house's wait list.
	/// </summary>
	private void Unlock()
	{
		if( refLock ) decoparts_.DecRefLock();
		if( touchLock ) decoparts_.DecRefTouchLock();
		refLock = touchLock = false;
		decoparts_.RemoveCharacterWait( character );
	}

	// 部屋の切り替え中かどうか
	private bool IsChanging()
	{
		// The room counts as switching while a fade-out is flagged or the house is in any state
		// other than READY.
		return decoparts_.CheckFadeOutFlag() || !decoparts_.IsState( SakuraTreeHouse.State.READY );
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		decoparts_ = (SakuraTreeHouse)decoparts;
		param = (SakuraTreeHouse.RoutineParam)param_;

		GotoWalkLinerNoNormalize( param.entryPoint );
		yield return null;

		// 部屋の切り替えが終わるまで待つ
		PlayLoop( CharaAnime.Wait );
		while( IsChanging() && !RequestingAbort() ) yield return null;
		// Aborting here leaves before any count is taken, so Unlock has none to decrement.
		if( RequestingAbort() ) yield break;

		// 入口0-3は部屋、4-7は屋根・テラス
		bool room = param.index < 4;
		// Example: index 2 with the play-room flag false gives BATHROOM, and index 5 gives ROOF.
		param.kind = !room ? SakuraTreeHouse.Kind.ROOF : ( decoparts_.GetPlayRoomFlag() ? SakuraTreeHouse.Kind.PLAYROOM : SakuraTreeHouse.Kind.BATHROOM );
		decoparts_.SetReadyFlag( param.index, param.kind );
		decoparts_.IncRefLock();
		decoparts_.IncRefTouchLock();
		refLock = touchLock = true;

		// The route point and path go through TransformPoint; inPoints, outPoints and entryPoint
		// are used as given.
		SakuraTreeHouse.RouteParam route = decoparts_.GetRouteParam( param.index );
		param.actionType = route.type;
		param.actionPoint = TransformPoint( route.point );
		Vector3[] path = TransformPoint( route.path );

		GotoWalkLinerNoNormalize( param.inPoints );
		yield return null;
		GotoWalkLinerNoNormalize( path );
		yield return null;
		GotoWalkLinerNoNormalize( param.actionPoint );
		yield return null;

		decoparts_.DecRefTouchLock();
		touchLock = false;
		// The character is in the house's wait list only while it acts and is removed right after.
		decoparts_.AddCharacterWait( character );
		playing = true;

		RunAsyncAndBlockedResume( Action( room ) );
		yield return null;

		playing = false;
		decoparts_.RemoveCharacterWait( character );
		RestoreShadow();

		// 来た道を戻る
		System.Array.Reverse( path );
		GotoRunningOrWalkNoNormalizeIfAbort( path );
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort( param.outPoints );
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );
		yield return null;

		// Released here after a full exit; if the visit ends earlier, Unlock in OnFinished
		// releases it instead.
		if( refLock ) decoparts_.DecRefLock();
		refLock = false;
		SetNormalizePosition();
	}

	// 使用位置での行動。部屋が切り替わり始めたら切り上げる
	private IEnumerator Action( bool room )
	{
		// Rest length is 10 to 20 seconds. Room actions also end once a fade-out starts; roof
		// actions ignore it.
		float time = Random.Range( 10f, 20f );
		CharaAnime loop = CharaAnime.Sit;
		Vector3 point = param.actionPoint;

		switch( param.actionType )
		{
			case SakuraTreeHouse.ActionType.PLAYROOM_SHEET:
				PlayAnimeAsync( CharaAnime.SleepBegin );
				yield return null;
				loop = CharaAnime.Sleeping;
				break;
			case SakuraTreeHouse.ActionType.PLAYROOM_POOL:
				HideShadow();
				decoparts_.PlayRippleEffect( character.transform.position );
				PlayAnimeAsync( CharaAnime.SwimStart );
				yield return null;
				loop = CharaAnime.SwimLoop;
				break;
			case SakuraTreeHouse.ActionType.PLAYROOM_RED:
			case SakuraTreeHouse.ActionType.PLAYROOM_GREEN:
				// ブーメランバーにぶら下がる
				Vector3 bar = TransformPoint( param.actionType == SakuraTreeHouse.ActionType.PLAYROOM_RED ? decoparts_.redBarPosition : decoparts_.greenBarPosition );
				GotoJumpLinerNoNormalize( bar );
				yield return null;
				loop = CharaAnime.RopeHangOnFront;
				break;
			case SakuraTreeHouse.ActionType.BATHROOM_WASH1:
			case SakuraTreeHouse.ActionType.BATHROOM_WASH2:
				PlayAnimeAsync( CharaAnime.Sitdown );
				yield return null;
				loop = CharaAnime.SitShake;
				break;
			case SakuraTreeHouse.ActionType.BATHROOM_BATH1:
			case SakuraTreeHouse.ActionType.BATHROOM_BATH2:
			case SakuraTreeHouse.ActionType.BATHROOM_BATH3:
				HideShadow();
				decoparts_.PlayRippleEffect( character.transform.position );
				PlayAnimeAsync( CharaAnime.Sitdown );
				yield return null;
				// Bath types keep the Sit loop and end with PlaySitupAnimeAsync.
				break;
			default:
				// 屋根・テラスでくつろぐ
				if( Random.Range( 0, 2 ) == 0 )
				{
					PlayAnimeAsync( CharaAnime.Sitdown );
					yield return null;
				}
				else
				{
					// The look-around is added on top of the countdown. Example: with time 16, it
					// looks around for 8 s, then sleeps up to 16 s more.
					LookAround( time * 0.5f );
					yield return null;
					PlayAnimeAsync( CharaAnime.SleepBegin );
					yield return null;
					loop = CharaAnime.Sleeping;
				}
				break;
		}

		PlayLoop( loop );
		while( time > 0f && !RequestingAbort() && !( room && decoparts_.CheckFadeOutFlag() ) )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// The ending follows the loop played: Sleeping and SwimLoop get their end animations, the
		// bar jumps back, and Sit or SitShake use the get-up animation.
		switch( loop )
		{
			case CharaAnime.Sleeping:	PlayAnimeAsync( CharaAnime.SleepEnd ); break;
			case CharaAnime.SwimLoop:	PlayAnimeAsync( CharaAnime.SwimEnd ); break;
			case CharaAnime.RopeHangOnFront: GotoJumpLinerNoNormalize( point ); break;
			default:					PlaySitupAnimeAsync(); break;
		}
		yield return null;
	}
}
