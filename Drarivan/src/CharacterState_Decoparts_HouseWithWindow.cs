/*
 * Moves a character through a house-with-window decoration. DecopartsRoutine casts the decoparts
 * and the routine parameter into fields, records the entry point, and starts one of three
 * coroutines according to the action type. The window and entering coroutines lock the house
 * animation and open and close the door around runs to the threshold and stay points. They keep
 * light and smog on while the character is inside, and end with a random closing animation. The
 * ride coroutine hops along landing points on curved paths, rests at a sleep point and jumps back
 * to the entry point. OnDecopartsMoving and OnFinished only act on the house once DecopartsRoutine
 * has filled the fields.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HouseWithWindow : CharacterState_DecopartsBase
{
	/// <summary>
	/// Starts at Vector3.zero, so an OnDecopartsMoving call before DecopartsRoutine snaps the
	/// character to the origin; afterwards it holds the parameter's entryPoint, where every mode
	/// ends.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;
	private HouseWithWindow m_Decoparts;
	private HouseWithWindow.RoutineParam m_Param;

	//-------------------------------------------------------
	public CharacterState_Decoparts_HouseWithWindow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, global::CharacterState.Decoparts_HouseWithWindow)
	{
	}

	//-------------------------------------------------------
	override public void OnFinished()
	{
		// Base cleanup runs first, then the shadow hidden by the ride mode is restored; the house
		// is finished with the parameter's mask flag only when both fields have been set.
		base.OnFinished();

		RestoreShadow();

		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	//-------------------------------------------------------
	override protected IEnumerator OnDecopartsMoving()
	{
		// The character is put back at the entry point, and the house's scale, rotation, door and
		// window are reset, all before the base moving routine starts.
		RestoreShadow();

		SetPosition(m_EntryPos);

		if(m_Decoparts != null)
		{
			m_Decoparts
				.transform
				.localScale = Vector3.one;

			m_Decoparts.
				transform.localRotation = Quaternion.Euler( Vector3.zero );

			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return 0;
	}

	//-------------------------------------------------------
	override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// decoparts must be a HouseWithWindow and param_ a HouseWithWindow.RoutineParam; a wrong
		// type throws InvalidCastException, and a null param_ throws at the entryPoint read.
		m_Decoparts = (HouseWithWindow)decoparts;
		m_Param = (HouseWithWindow.RoutineParam)param_;

		m_EntryPos = m_Param.entryPoint;

		// An action type other than these three starts no coroutine and the routine simply ends.
		switch(m_Param.actionType)
		{
		case HouseWithWindow.ActionType.WINDOW:
			RunAsyncAndBlockedResume(_WindowMode());
			yield return 0;

			break;

		case HouseWithWindow.ActionType.ENTERING:
			RunAsyncAndBlockedResume(_StayMode());
			yield return 0;

			break;

		case HouseWithWindow.ActionType.RIDE:
			RunAsyncAndBlockedResume(_RideMode());
			yield return 0;

			break;
		}
	}

	//-------------------------------------------------------
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// True picks the back layer and faces left when objManager.HasTurned, right otherwise;
		// false picks the front layer with the sides swapped, so HasTurned flips the side in both
		// cases.
		if(IsEnteringRoom)
		{
			// 家の中のレイヤー設定
			character.SetBack();

			if(objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			// 家の外のレイヤー設定
			character.SetFront();

			if( objManager.HasTurned )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	//-------------------------------------------------------
	// 窓から顔出し
	private IEnumerator _WindowMode()
	{
		var param = m_Param.enteringAndWindowParams;
		Vector3 thresholdPosition = param.thresholdPoint;
		Vector3 stayPosition = param.stayPoint;

		// The door opens only after the lock request and after IsAnimating reports false, checked
		// once per frame.
		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);

		// 待ち
		yield return new WaitForSeconds(0.5f);

		// 戸の入り口が見えたら走って近づいてくる
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating()) yield return 0;

		// 戸を開ける
		m_Decoparts.OpenDoor();

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return 0;

		// 家に到着
		GotoRunningLinerNoNormalize(stayPosition);
		yield return 0;

		// 戸を閉める
		m_Decoparts.CloseDoor();

		m_Decoparts.RequestLockAnimation(false);

		// playing stays true until the character stands up again, the same span in which light and
		// smog are on.
		playing = true;

		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		// 座る
		animeManager.Play(CharaAnime.Sit);

		// Sitting nudges the character 0.1 along +z from where the run ended, e.g. a local
		// position of (1, 0, 2) becomes (1, 0, 2.1).
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		// レイヤー設定
		UpdateCharacterDivision(false);

		PlayLoop(CharaAnime.LieProne);
		yield return 0;

		// つまらなそうにゆっくりプレイ
		yield return new WaitForSeconds(2.0f);

		// 窓の位置へ移動、顔出しへ
		SetPosition(param.windowFromPoint);
		yield return 0;

		// 窓を開ける
		m_Decoparts.OpenWindow();
		yield return 0;

		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
		yield return 0;
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);
		yield return 0;

		// 本当に見たいものを見つけた
		PlayLoop(CharaAnime.Lay);
		yield return 0;

		// 見入る
		WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
		yield return 0;

		// また寝転がる
		PlayLoop(CharaAnime.LieProne);
		yield return 0;

		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
		yield return 0;
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);
		yield return 0;

		// 窓を閉める
		m_Decoparts.CloseWindow();
		yield return 0;

		// 彼の定位置に戻る
		SetPosition(param.stayPoint);
		yield return 0;

		// プレイ再開
		yield return new WaitForSeconds(2.0f);

		yield return 0;

		// もうプレイに飽きた
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return 0;

		// 立ち上がる
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;

		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		// 戸を開ける
		m_Decoparts.OpenDoor();

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return 0;

		// 先に進む
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return 0;

		// Normalization is applied only after the last run to the entry point; every earlier run
		// uses the NoNormalize variants.
		SetNormalizePosition();

		// 戸を閉める
		m_Decoparts.CloseDoor();

		m_Decoparts.RequestLockAnimation(false);

		// Integer Random.Range(0, 4) yields 0 to 3; 0, 1 and 2 each play a closing animation,
		// while 3 matches no case and the character leaves without one.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0: PlayAnimeAsync(CharaAnime.Glad); yield return 0; break;
		case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return 0; break;
		// ダメージをくらって後ろにへし、ビビッて立ち上がる
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble); yield return 0;
			PlayAnimeAsync(CharaAnime.Surprise); yield return 0;
			break;
		}
		yield return 0;
	}

	//-------------------------------------------------------
	// 滞在する
	private IEnumerator _StayMode()
	{
		// The entry and exit match the window mode, but the time inside is one random wait between
		// minStaySec and maxStaySec.
		var param = m_Param.enteringParams;
		Vector3 thresholdPosition = param.thresholdPoint;
		Vector3 stayPosition = param.stayPoint;

		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);

		// 待ち
		yield return new WaitForSeconds(0.5f);

		// 戸の入り口が見えたら走って近づいてくる
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating()) yield return 0;

		// 戸を開ける
		m_Decoparts.OpenDoor();

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return 0;

		// 家に到着
		GotoRunningLinerNoNormalize(stayPosition);
		yield return 0;

		// 戸を閉める
		m_Decoparts.CloseDoor();

		m_Decoparts.RequestLockAnimation(false);

		playing = true;

		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		// 座る
		animeManager.Play(CharaAnime.Sit);

		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		// レイヤー設定
		UpdateCharacterDivision(false);

		// プレイ
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minStaySec, param.maxStaySec));
		yield return 0;

		// もう十分この部屋に滞在した. 次の部屋へ
		m_Decoparts.RequestLockAnimation(true);

		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return 0;

		// 立ち上がる
		Vector3 sitUpPosition = character.transform.localPosition;
		// Nothing in this method moves the character between sitting and standing, so this 0.1
		// shift back cancels the earlier 0.1 shift forward.
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;

		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		// 戸を開ける
		m_Decoparts.OpenDoor();

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return 0;

		// 先に進む
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return 0;

		SetNormalizePosition();

		// 戸を閉める
		m_Decoparts.CloseDoor();

		m_Decoparts.RequestLockAnimation(false);

		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0: PlayAnimeAsync(CharaAnime.Glad); yield return 0; break;
		case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return 0; break;
		// ダメージをくらって後ろにへし、ビビッて立ち上がる
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble); yield return 0;
			PlayAnimeAsync(CharaAnime.Surprise); yield return 0;
			break;
		}
	}

	//-------------------------------------------------------
	// 窓の上に乗っている 乗り換え経路と同じ
	private IEnumerator _RideMode()
	{
		// At least one landing point is required, because the return trip indexes
		// landingPositions.Length - 1, which throws on an empty array.
		var param = m_Param.ridingParams;
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = param.landingPoints;
		Vector3 sleepPosition = param.sleepPoint;

		// 影を消す
		HideShadow();

		// 着地準備
		foreach(var landingPosition in landingPositions)
		{
			var basePosition = GetPosition();

			// Each hop runs from the current position to the next landing point, with the middle
			// control point at their midpoint offset by twice Character.JumpVector.
			var bezier = new Bezier2(
				basePosition,
				(basePosition + landingPosition) * 0.5f + Character.JumpVector * 2.0f,
				landingPosition
				);

			// Right is set only when moving toward larger x and Back only toward larger y;
			// otherwise the bit is 0, so a hop toward smaller x and y sets no flag.
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : 0) | ((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : 0);
				
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return 0;
	
			// 飛距離に合わせてアニメーション再生
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : 0) | ((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : 0);
			
			animeManager.Play(CharaAnime.Jump2);
			
			// The curve is sampled by elapsed time over the Jump2 length. For example, a 0.5 s
			// clip at 0.2 s frames samples 0, 0.4 and 0.8, so the point at 1 is set after the
			// loop; a zero length skips the loop entirely.
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0.0f;

			while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;

				yield return 0;
			}

			SetPosition(bezier.GetPointAtTime(1.0f));

			animeManager.PlayLoop(CharaAnime.HalfSitting);
	
			yield return 0;
			yield return new WaitForSeconds(0.2f);
		}
		
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return 0;
		
		animeManager.PlayLoop(CharaAnime.Crouch);
		
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minSleepSec, param.maxSleepSec));
		
		yield return 0;
		
		// The walk back targets the last landing point, so the return jump always starts from the
		// end of the hop chain.
		SetLookDirection(landingPositions[landingPositions.Length - 1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);
		yield return 0;
		
		var lastLandingPosition = landingPositions[landingPositions.Length - 1];
		
		{
		// Unlike the hops, the return jump always sets one flag per axis: Left or Right by x,
		// Front or Back by y.
		var bezier = new Bezier2(
			lastLandingPosition,
			(lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f,
			entryPosition
		        );
		
		// 飛距離に合わせて適切なアニメーションを選択
		character.Direction = ((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return 0;
		character.Direction = ((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0.0f;
		
		while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				
				yield return 0;
			}
		}
		
		// The loop stops before t / limit reaches 1, so the entry point is set directly before
		// Jump3 plays.
		SetPosition(entryPosition);
		
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return 0;
		
		yield return 0;
	}
}
