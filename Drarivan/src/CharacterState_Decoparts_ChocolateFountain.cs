/*
 * Drives a character at a chocolate fountain. It walks to the entry point, then the middle point,
 * and slides between the middle and action points with Lerp while a sit-down or stand-up animation
 * plays. SitAround sits in a loop for a random time; every other action type hides the shadow and
 * plays up to ten random side-sitting or hand-shaking rounds. playing is true from reaching the
 * entry point until the character is back at the middle point. OnFinished calls the fountain's
 * Finish with the stored useFlag after the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ChocolateFountain : CharacterState_DecopartsBase {
	private ChocolateFountain ChocolateFountain;
	private ChocolateFountain.RoutineParam routineParam; // 引き継がれたルーチンパラメーターを復元させる

	public CharacterState_Decoparts_ChocolateFountain( Character chara, CharacterAnimeManager anime, object param, bool resume )
			: base( chara, anime, CharacterState.Decoparts_ChocolateFountain )
	{ }

	/// <summary>
	/// The fountain is only told to finish once DecopartsRoutine has set routineParam.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();

		if( decoparts != null && routineParam != null ) {
			((ChocolateFountain)decoparts).Finish( routineParam.useFlag );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(decoparts != null)
		{
			// そのままでは不自然な動きになる可能性があるので初期化処理
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// ブロック処理
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ChocolateFountain.RoutineParam)param_;
		this.ChocolateFountain = decoparts.GetComponent<ChocolateFountain>();
		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		KeepGotoNoNormalize( fromPosition );
		yield return null;
		playing = true;

		if( routineParam.actionType == ChocolateFountain.ActionType.SitAround ) {

			// 中継地点へ移動
			KeepGotoNoNormalize( middlePosition );
			yield return null;

			// x and y are picked separately and combined as flags: a target right of the entry
			// gives Right, otherwise Left, and a target above the entry minus 0.3 adds Back,
			// otherwise Front.
			Character.DIRECTION sitDirection =
				( fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left )
			|	( fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.Back : Character.DIRECTION.Front );
			character.Direction = sitDirection;

			// アクション地点へ近づく
			animeManager.Play( CharaAnime.Sitdown2 );
			// t/time passes 1 on the last frame; Vector3.Lerp clamps it, and the following
			// SetPosition snaps exactly onto toPosition. This also covers an actionTime of zero,
			// where the loop never runs.
			for( float t = 0.0f, time = routineParam.actionTime; t < time; ) {

				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}

			// アクション地点で座る
			animeManager.PlayLoop( CharaAnime.Sit2 );
			SetPosition( toPosition );
			WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );
			yield return null;

			// 中継地点へ戻る
			SetLookDirection( fromPosition );
			animeManager.Play( CharaAnime.Situp2 );
			// The way back uses actionStartTiming as its duration, not actionTime.
			for( float t = 0.0f, time = routineParam.actionStartTiming; t < time; ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
				yield return null;
			}
			SetPosition( middlePosition );
			playing = false;

			// 入口へ戻る
			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;

		} else {

			// 中継地点へ移動
			KeepGotoNoNormalize( middlePosition );
			yield return null;
			HideShadow();

			// E.g. entry (0, 0) and action point (1, -0.2): 0 < 1 gives Right, and 0 < -0.2 + 0.3
			// = 0.1 gives Back, so the character sits facing Right | Back.
			Character.DIRECTION sitDirection =
				( fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left )
			|	( fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.Back : Character.DIRECTION.Front );
			character.Direction = sitDirection;

			// アクション地点へ近づく
			animeManager.Play( CharaAnime.Sitdown2 );
			for( float t = 0.0f, time = routineParam.actionTime; t < time; ) {

				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
			// アクション地点で座る
			SetPosition( toPosition );
			// RequestingAbort is checked only between rounds, so an abort waits for the current
			// 2.5 s loop or hand shake to end; ten side-sitting rounds alone last 25 s.
			for( int count = 0, limitCount = 10; count < limitCount; ++count ) {
				if( RequestingAbort() ) {
					break;
				}
				if( UnityEngine.Random.value < 0.6f ) {
					animeManager.PlayLoop( CharaAnime.SitSide );
					for( float nowTime = 0.0f, endTime = 2.5f; nowTime < endTime; nowTime += Time.deltaTime ) {
						yield return null;
					}
				} else {
					PlayAnimeAsync(CharaAnime.SitSide_ShakeHand);
					yield return null;
				}
			}

			// 中継地点へ戻る
			SetLookDirection( fromPosition );
			animeManager.Play( CharaAnime.Situp2 );
			for( float t = 0.0f, time = routineParam.actionStartTiming; t < time; ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
				yield return null;
			}
			SetPosition( middlePosition );
			RestoreShadow();
			playing = false;

			// 入口へ戻る
			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;
		}
	}

	/// <summary>
	/// Creates two copies of the effect under the decoration, 0.5 to the left and right of the
	/// given position, and plays the ripple sound once.
	/// </summary>
	private void InstantiateRippleBesideNyanko( GameObject rippleeffect, Vector3 nyankoPosition )
	{
		var ripple1 = MonoBehaviour.Instantiate( rippleeffect );
		var ripple2 = MonoBehaviour.Instantiate( rippleeffect );
		ripple1.SetParent( decoparts.transform );
		ripple2.SetParent( decoparts.transform );
		ripple1.transform.position = nyankoPosition + new Vector3( -0.5f, 0.0f, 0.0f );
		ripple2.transform.position = nyankoPosition + new Vector3( 0.5f, 0.0f, 0.0f );
		SoundManager.GetInstance().Play( SoundManager.SE.Ripple ); // 音を流す
	}
}
