/*
 * Runs a character's visit to a decoration part as a coroutine, choosing one of three routes by
 * the runtime type of the routine parameter. A chimney house in stay mode has the character jump
 * on, sit and jump off. A Halloween clock tower and a plain house have it walk in through a door,
 * sit for a random number of stays and walk back out. DecopartsRoutine stores the parameter and
 * the shadow sprite in fields, and OnDecopartsMoving and OnFinished later read them to reset the
 * part and the character. All waypoints are offsets from the part's local position, and each door
 * entry and exit is bracketed by RequestLockAnimation calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DecoHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Start position for a house or clock tower visit, captured by those routes and restored when
	/// the part is moved. The chimney route never sets it, so there it stays Vector3.zero.
	/// </summary>
	private Vector3         defaultPosition =  Vector3.zero;
	/// <summary>
	/// Routine parameter kept from DecopartsRoutine; its runtime type picks the branch in
	/// OnDecopartsMoving and OnFinished.
	/// </summary>
	private System.Object   m_Param;
	/// <summary>
	/// Shadow sprite of the character, looked up in DecopartsRoutine; chimney stay mode makes it
	/// transparent and OnFinished makes it opaque again.
	/// </summary>
	private exSprite m_Shadow;

	/// <summary>
	/// The param and resume arguments are not passed on or stored; the parameter reaches this state
	/// through DecopartsRoutine, which fills m_Param.
	/// </summary>
	public CharacterState_Decoparts_DecoHouse(
		Character	                chara,
		CharacterAnimeManager		anime,
		System.Object               param,
		Boolean                     resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse) {}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null) {
			// A chimney parameter is tested before the part's own type, and only this case passes
			// an index (sitIndex) to Finish.
			if (m_Param is DecoHouseWithChimney.RoutineParam) {


				DecoHouseWithChimney.RoutineParam param = ((DecoHouseWithChimney.RoutineParam)m_Param);
				if (param != null) {
					((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
				}

			} else if (decoparts is Halloween15ClockTower) {
				((Halloween15ClockTower)decoparts).Finish();
			} else {
				((DecoHouse)decoparts).Finish();

			}
		}
		// Restores full alpha after stay mode hid the shadow; the field stays null if
		// DecopartsRoutine never ran, so nothing is touched then.
		if (m_Shadow != null) {
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Puts the character back at the stored start, then resets the part's scale and rotation
		// before the type-specific reset below.
		SetPosition(defaultPosition);
        
		if (decoparts != null)
		{
			decoparts.transform.localScale    = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		if (decoparts != null) {
			if (decoparts is DecoHouseWithChimney) {
				((DecoHouseWithChimney)decoparts).ResetDoor();
				// For a chimney visit this second SetPosition replaces the default position with
				// the entry point, measured from the part's current local position.
				if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam) {
					DecoHouseWithChimney.RoutineParam param = ((DecoHouseWithChimney.RoutineParam)m_Param);
					Vector3 basePosition = decoparts.transform.localPosition;
					SetPosition(basePosition + param.entryPoint);
				}
			}else if (decoparts is Halloween15ClockTower){
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			} else {
				((DecoHouse)decoparts).ResetDoor();
			}
		}
		// The base moving routine runs only after this state's resets are done.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
	}


	protected override IEnumerator DecopartsRoutine(System.Object param_, Boolean resumed)
	{
		m_Param = param_;
		// Requires a child named Shadow carrying an exSprite; Transform.Find returns null
		// otherwise and GetComponent would then throw.
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		// Only a chimney parameter with isStayMode set takes this branch; the shadow is made fully
		// transparent for the whole chimney routine.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode) {
			m_Shadow.color = new Color(1f, 1f, 1f, 0);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		} else if (param_ is Halloween15ClockTower.RoutineParam) {
			RunAsyncAndBlockedResume(_HalloweenCloclTowerRoute((Halloween15ClockTower.RoutineParam)param_));
		} else {
			DecoHouse.RoutineParam param = (DecoHouse.RoutineParam)param_;
			DecoHouse decoHouse = (DecoHouse)decoparts;
			// 初期位置
			defaultPosition = GetPosition();

			// The three waypoints are read once from the house's local position; only the in-house
			// legs re-read its z each frame.
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;

			// はじめに最入り口に移動
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;


			// キャラクターの動く方向を自動化する
			bool isAutoDirection = param.isAutoDirection;
			UpdateCharacterDivision(true);
			{   // 進行方向を調べる
				// Auto direction overrides the horizontal facing by the sign of the first leg:
				// entry x 2 and threshold x 0.5 give -1.5, so the character faces left.
				if(isAutoDirection){
					float distToOut  = ((thresholdPosition - entryPosition).x);
					if ( distToOut < 0 ) {
						character.SetLeft();
					} else {
						character.SetRight();
					}
				}
			}

			// 開始から進入し終わるまで
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(0.5f);

			yield return null;

			// Locking, then waiting until IsAnimating is false, lets a running house animation end
			// before the door opens.
			decoHouse.RequestLockAnimation(true);

			while(decoHouse.IsAnimating()){
				yield return null;
			}

			decoHouse.OpenDoor();

			// 走り始め（ドアの前へ）
			animeManager.Play(CharaAnime.Run);
			{
				float now = 0f;
				float limit = param.thresholdPointReachTime;

				// Vector3.Lerp clamps t to 1, so the last frame lands exactly on the threshold:
				// limit 1.0 at 0.3 s per frame gives t 0.3, 0.6, 0.9, then 1.2 clamped to 1. A
				// limit of zero or less skips the loop and sets no position.
				while ( now < limit ) {
					now += Time.deltaTime;

					Vector3 position =
						Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
					SetPosition(position);

					yield return null;
				}
			}

			yield return null;

			animeManager.Play(CharaAnime.Run);
			{
				float now = 0f;
				float limit = param.stayPointReachTime;

				while ( now < limit ) {
					now += Time.deltaTime;

					Vector3 position =
						Vector3.Lerp(thresholdPosition, stayPosition, now / limit);

					// 部屋の中に重なったときのレイヤー重なりを考慮して、部屋のz + 0.09fに強制的に差し替える
					Vector3 v = decoparts.transform.localPosition;
					position.z = v.z + 0.09f;
					SetPosition(position);

					yield return null;
				}
			}

			yield return null;
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			// playing is true only while the character is seated inside; it is cleared again just
			// before the door reopens.
			playing = true;

			animeManager.Play(CharaAnime.Sit);

			Vector3 sitDownPosition = character.transform.localPosition;

			// Vector3.forward is +z, so the seated character moves from house z + 0.09 to house z
			// + 0.19; the sit-up step subtracts the same 0.1.
			sitDownPosition += Vector3.forward * 0.1f;


			SetPosition(sitDownPosition);
			UpdateCharacterDivision(false);

			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));

			yield return null;

			// The integer Random.Range excludes its maximum: min 2 and max 5 give 2, 3 or 4 stays,
			// and equal bounds give exactly min. An abort request ends the loop before the next
			// stay.
			for (
				int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount);
				stayCount > 0 && !RequestingAbort();
				stayCount--)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));

				yield return null;
			}

			decoHouse.RequestLockAnimation(true);

			// The character leaves only when the house is idle and CanExitRoom allows it, checked
			// each frame.
			while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()){
				yield return null;
			}

			Vector3 sitUpPosition = character.transform.localPosition;

			sitUpPosition += Vector3.back * 0.1f;

			SetPosition(sitUpPosition);

			if(isAutoDirection){
				// 退出する時も方向を更新する
				float distToOut  = ((thresholdPosition - stayPosition).x);
				if ( distToOut < 0 ) {
					character.SetLeft();
				} else {
					character.SetRight();
				}
			}

			playing = false;

			decoHouse.OpenDoor();

			animeManager.Play(CharaAnime.Run);
			{
				float now = 0f;
				float limit = param.stayPointReachTime;

				while ( now < limit ) {
					now += Time.deltaTime;

					Vector3 position =
						Vector3.Lerp(stayPosition, thresholdPosition, now / limit);

					// 部屋の中に重なったときのレイヤー重なりを考慮して、部屋のz + 0.09fに強制的に差し替える
					position.z = decoparts.transform.localPosition.z + 0.09f;

					SetPosition(position);

					yield return null;
				}
			}

			yield return null;

			// SetNormalizePosition runs before the outside leg, which, unlike the inner legs, does
			// not force z.
			SetNormalizePosition();

			animeManager.Play(CharaAnime.Run);
			{
				float now = 0f;
				float limit = param.thresholdPointReachTime;

				while ( now < limit ) {
					now += Time.deltaTime;

					Vector3 position =
						Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
					SetPosition(position);

					yield return null;
				}
			}

			yield return null;
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			// Range(0, 4) returns 0 to 3; 3 falls to default with no reaction, so each of the four
			// outcomes has a one-in-four chance.
			switch (UnityEngine.Random.Range(0, 4)){
			case 0: 
				{
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
				}
				break;
			case 1:
				{
					PlayAnimeAsync(CharaAnime.FarmCare);
					yield return null;
				}
				break;
			case 2:
				{
					PlayAnimeAsync(CharaAnime.Tumble);
					yield return null;

					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
				}
				break;
			default:break;
			}
		}
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		// Plays the house's tap animation, waits animTime seconds of accumulated frame time, then
		// one more second.
		DecoHouse decoHouse = (DecoHouse)decoparts;
		float now=0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while(now < limit){
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecond(1.0f);
		yield return null;
	}

	//立ち去るまでループさせる
	protected IEnumerator _StayAnimation(float animTime)
	{
		// Same timing as _FirstStayAnimation, but with the house's regular animation and a random
		// 0.1 to 0.5 second pause after it.
		DecoHouse decoHouse = (DecoHouse)decoparts;
		float now=0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while(now < limit){
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecond(UnityEngine.Random.Range(0.1f, 0.5f));
		yield return null;
	}
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{

		// Entering shows the back view and leaving the front view; the horizontal side comes from
		// objManager.HasTurned and is mirrored between the two.
		if(IsEnteringRoom){
			character.SetBack();
			if(objManager.HasTurned){
				character.SetLeft();
			}else{
				character.SetRight();
			}
		}else{
			character.SetFront();
			if(objManager.HasTurned){
				character.SetRight();
			}else{
				character.SetLeft();
			}
		}
	}
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		// Base position is read once; the landing, rotate and sit points are all offsets from it.
		Vector3 basePosition = decoparts.transform.localPosition;

		// はじめに最入り口に移動
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;

		{
			// 着地
			Bezier2 bezier = new Bezier2(entryPosition,
				(entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2.0f,
				sitLandPosition);
			// 向き先安定のため分岐
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| Character.DIRECTION.Back
				// 座っているはずのキャラがジャンプしてるのはおかしいのでバックビューで固定
				;

			// 跳んでる体を作る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			// 次にどっち方向を向いてたらおかしいのかを判定するための判定
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| Character.DIRECTION.Back
				// 座っているはずのキャラがジャンプしてるのはおかしいのでバックビューで固定
				;

			// The direction was set again after the Jump1 step, so Jump2 plays with the same
			// horizontal facing and Back view.
			animeManager.Play(CharaAnime.Jump2);

			{
				// The flight is a Bezier2 from entry to landing whose middle control point is two
				// JumpVectors above their midpoint. It is sampled by elapsed time over the Jump2
				// clip length.
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float time = 0.0f;

				while ( time < limit ) {
					SetPosition(bezier.GetPointAtTime(time / limit));
					time += Time.deltaTime;
					yield return null;
				}
			}

			// The loop samples before advancing time, so its last sample stays below 1; this
			// places the character exactly on sitLandPosition.
			SetPosition(bezier.GetPointAtTime(1.0f));
		}

		// 半分座った状態を作る
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		WaitForSecond(0.2f);

		// 座る少し前の姿勢を作る
		yield return null;
		// Between the two half-sitting poses the view switches to front, ahead of the turn toward
		// the seat.
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
		// 煙突の真横に重なった際の正面のアニメーションに対して
		// 背後配置にならないように向きと立ち位置を調整する
		if ( sitLandPosition.x < sitPosition.x )
		{
			// Faces right when the seat is to the right of the landing point, otherwise left,
			// always with the front view.
			character.Direction =
					Character.DIRECTION.Front | Character.DIRECTION.Right;
		}
		else
		{
			character.Direction =
					Character.DIRECTION.Front | Character.DIRECTION.Left;
		}

		// 座る前に回転ポジションで、正しく回転してもらう
		SetPosition(sitRotatePosition);

		WaitForSecond(0.4f);
		yield return null;

		// 座る
		PlayAnimeAndMoveAsync(
				CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit);
		// Float Random.Range includes both ends, so the character sits between minSitTime and
		// maxSitTime seconds. This wait uses the RequestingAbort variant, not plain WaitForSecond.
		WaitForSecondWithRequestingAbort(
			UnityEngine.Random.Range(
					m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;

		// 立つ
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition,
					animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		{
			// 退場
			Bezier2 bezier = new Bezier2(sitLandPosition,
				(sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f,
				entryPosition);

			// On the way back the horizontal facing is the mirror of the jump in, with the front
			// view.
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| Character.DIRECTION.Front;

			// 跳んでる体を作る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			// 次にどっち方向を向いてたらおかしいのかを判定するための判定
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| Character.DIRECTION.Front;
			// 座っているはずのキャラがジャンプしてるのはおかしいのでフロントビューにしておく
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			{
				// As on the way in, this loop never samples t = 1, so the explicit SetPosition to
				// entryPosition after it finishes the jump.
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float time = 0.0f;

				while ( time < limit ) {
					SetPosition(bezier.GetPointAtTime(time / limit));
					time += Time.deltaTime;
					yield return null;
				}
			}
		}

		// 入り口に戻る
		SetPosition(entryPosition);

		// 最後にジャンプしてる体にしておくことで、角度ズレした向きのままでなくなる
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
	private IEnumerator _HalloweenCloclTowerRoute(Halloween15ClockTower.RoutineParam param_)
	{

		// Follows the house route against Halloween15ClockTower, with differences. It has no auto
		// direction, passes false to CloseDoor on entry and true on exit, and writes the stay
		// animations inline. The pause after the tap animation uses
		// WaitForSecondWithRequestingAbort.
		Halloween15ClockTower.RoutineParam param = param_;
		Halloween15ClockTower decoHouse = (Halloween15ClockTower)decoparts;
		// 初期位置
		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;

		// はじめに最入り口に移動
		Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;


		// Facing here comes only from objManager.HasTurned; no auto-direction override follows.
		UpdateCharacterDivision(true);

		// 開始から進入し終わるまで
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(0.5f);

		yield return null;

		decoHouse.RequestLockAnimation(true);

		while(decoHouse.IsAnimating()){
			yield return null;
		}

		decoHouse.OpenDoor();

		// 走り始め（ドアの前へ）
		animeManager.Play(CharaAnime.Run);
		{
			float now = 0f;
			float limit = param.thresholdPointReachTime;

			while ( now < limit ) {
				now += Time.deltaTime;

				Vector3 position =
					Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		animeManager.Play(CharaAnime.Run);
		{
			float now = 0f;
			float limit = param.stayPointReachTime;

			while ( now < limit ) {
				now += Time.deltaTime;

				Vector3 position =
					Vector3.Lerp(thresholdPosition, stayPosition, now / limit);

				// 部屋の中に重なったときのレイヤー重なりを考慮して、部屋のz + 0.09fに強制的に差し替える
				Vector3 v = decoparts.transform.localPosition;
				position.z = v.z + 0.09f;
				SetPosition(position);

				yield return null;
			}
		}

		yield return null;
		// The entry close passes false, the exit close at the end passes true.
		decoHouse.CloseDoor(false);
		decoHouse.RequestLockAnimation(false);
		playing = true;

		animeManager.Play(CharaAnime.Sit);

		Vector3 sitDownPosition = character.transform.localPosition;

		sitDownPosition += Vector3.forward * 0.1f;


		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);

		// 最初の待機アニメーション
		{
			float now=0f;
			float limit = param.stayAnimTime;
			decoHouse.PlayTapAnimation();
			while(now < limit){
				now += Time.deltaTime;
				yield return null;
			}
		}
		WaitForSecondWithRequestingAbort(1f);

		yield return null;

		// Same stay count rule as the house route: the maximum is excluded and an abort request
		// stops further stays.
		for (
			int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount);
			stayCount > 0 && !RequestingAbort();
			stayCount--)
		{
			float now=0f;
			float limit = param.stayAnimTime;
			decoHouse.PlayAnimation();
			while(now < limit){
				now += Time.deltaTime;
				yield return null;
			}
			WaitForSecond(UnityEngine.Random.Range(0.1f, 0.5f));
			yield return null;
			// Each stay pass here ends with two yields, one more than _StayAnimation.
			yield return null;
		}

		decoHouse.RequestLockAnimation(true);

		while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()){
			yield return null;
		}

		// Sit-up undoes the 0.1 forward shift made when sitting down.
		Vector3 sitUpPosition = character.transform.localPosition;

		sitUpPosition += Vector3.back * 0.1f;

		SetPosition(sitUpPosition);
//**************退出*****************
		playing = false;

		decoHouse.OpenDoor();

		animeManager.Play(CharaAnime.Run);
		{
			float now = 0f;
			float limit = param.stayPointReachTime;

			while ( now < limit ) {
				now += Time.deltaTime;

				Vector3 position =
					Vector3.Lerp(stayPosition, thresholdPosition, now / limit);

				// 部屋の中に重なったときのレイヤー重なりを考慮して、部屋のz + 0.09fに強制的に差し替える
				position.z = decoparts.transform.localPosition.z + 0.09f;

				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		SetNormalizePosition();

		animeManager.Play(CharaAnime.Run);
		{
			float now = 0f;
			float limit = param.thresholdPointReachTime;

			while ( now < limit ) {
				now += Time.deltaTime;

				Vector3 position =
					Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
				SetPosition(position);

				yield return null;
			}
		}

		yield return null;
		decoHouse.CloseDoor(true);
		decoHouse.RequestLockAnimation(false);
		// As in the house route, 3 falls to default, so one outcome in four plays no reaction.
		switch (UnityEngine.Random.Range(0, 4)){
		case 0: 
			{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}
			break;
		case 1:
			{
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}
			break;
		case 2:
			{
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;

				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			}
			break;
		default:break;
		}
		yield return null;
	}
}
