/*
 * Drives a character through a visit to a decoration building, choosing one of two paths from the
 * routine parameter. A DecoHouseWithChimney parameter in stay mode makes the character jump in
 * along a curve, sit at a table for a random time and jump back out. Any other parameter is
 * treated as a ZooElephantHouse visit: the character runs in through the door, plays stay
 * animations a random number of times and runs back out. DecopartsRoutine stores the parameter and
 * the shadow sprite in fields. OnFinished and OnDecopartsMoving later read them to finish or reset
 * the matching building and to restore the shadow.
 */
using UnityEngine;
using System.Collections;
using System;


public class CharacterState_Decoparts_ZooElephantHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Position captured when an elephant house visit starts, and where OnDecopartsMoving puts the
	/// character back; it stays Vector3.zero if only the chimney path has run.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// Routine parameter kept by DecopartsRoutine; its runtime type picks the building branch in
	/// OnFinished and OnDecopartsMoving.
	/// </summary>
	private object m_Param;
	/// <summary>
	/// Shadow sprite found under the character; the chimney stay path makes it transparent and
	/// OnFinished sets its alpha back to 1.
	/// </summary>
	private exSprite m_Shadow;

    /// <summary>
    /// The param and resume arguments are not stored here; the parameter reaches this state only
    /// through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_ZooElephantHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ZooElephantHouse)
	{
	}

	/// <summary>
	/// Releases the building after the base finish: a chimney parameter finishes the house at its
	/// sitIndex, a clock tower gets its own Finish, and any other building is cast to
	/// ZooElephantHouse.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if(this.decoparts != null)
		{
			if((this.m_Param != null) && (this.m_Param is DecoHouseWithChimney.RoutineParam))
			{
				DecoHouseWithChimney.RoutineParam routineParam = (DecoHouseWithChimney.RoutineParam)this.m_Param;
				if(routineParam != null)
				{
					(this.decoparts as DecoHouseWithChimney).Finish(routineParam.sitIndex);
				}
			}
			else if(this.decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)(this.decoparts)).Finish();
			}
			else
			{
				((ZooElephantHouse)(this.decoparts)).Finish();
			}
		}
		
		if(this.m_Shadow != null)
		{
			// Full alpha undoes the transparency set at the start of the chimney stay path.
			this.m_Shadow.color = new Color(1, 1, 1, 1);
		}
	}

	/// <summary>
	/// Puts the character back at defaultPosition and resets the building's scale to one and its
	/// rotation to zero before the building-specific reset and the base routine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.SetPosition(this.defaultPosition);
		
		if(this.decoparts != null)
		{
			this.decoparts.gameObject.transform.localScale = Vector3.one;
			this.decoparts.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
		if(this.decoparts != null)
		{
			if(this.decoparts is DecoHouseWithChimney)
			{
				(this.decoparts as DecoHouseWithChimney).ResetDoor();
				
				// For a chimney visit the character is placed at the entry point, an offset from
				// the building's local position, overriding the defaultPosition set above.
				if(this.m_Param != null && this.m_Param is DecoHouseWithChimney.RoutineParam)
				{
					Vector3 basePosition = this.decoparts.gameObject.transform.localPosition;
					
					this.SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)this.m_Param).entryPoint);
				}
			}
			else if(this.decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)(this.decoparts)).DecoPartsMove();
			}
			else
			{
				((ZooElephantHouse)(this.decoparts)).ResetDoor();
			}
		}
		
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Param = param_;
		this.m_Shadow = this.character.transform.Find("Shadow").GetComponent<exSprite>();
		
		// Stay mode needs both the chimney parameter type and its isStayMode flag; a chimney
		// parameter without the flag falls through to the elephant house branch.
		if(param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			this.m_Shadow.color = new Color(1, 1, 1, 0);
			
			this.RunAsyncAndBlockedResume(this._WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_), null);
			yield return null;
		}
		else
		{
			// This branch requires param_ to be a ZooElephantHouse.RoutineParam and decoparts to
			// be a ZooElephantHouse; any other type makes the cast throw InvalidCastException.
			ZooElephantHouse.RoutineParam param = (ZooElephantHouse.RoutineParam)param_;
			ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
			this.defaultPosition = this.GetPosition();
			
			// All three points are offsets from the building's local position, so the route
			// follows the building wherever it is placed.
			Vector3 entryPosition = this.decoparts.gameObject.transform.localPosition + param.entryPoint;       /*! 入り口座標 */
			Vector3 thresholdPosition = this.decoparts.gameObject.transform.localPosition + param.thresholdPoint;/*! 敷居座標 */
			Vector3 stayPosition = this.decoparts.gameObject.transform.localPosition + param.stayPoint;          /*! 滞在座標 */
			
			//キャラクターの表示区分を入室用に切り替える
			this.UpdateCharacterDivision(true);
			
			this.PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);		//カメラが寄ってくるまで待機
			
			/* モード開始（象の家に入る）
			 */
			while(decoHouse.IsAnimating() == true) {
				yield return null;
			}
			
			// The door opens only after the wait above sees the house no longer animating.
			decoHouse.OpenDoor();
			decoHouse.RequestLockAnimation(true);
			
			//キャラクターが外から入り口までやってくる
			this.animeManager.Play(CharaAnime.Run);
			
			// Each frame adds deltaTime and lerps by now/limit. The last step overshoots 1, which
			// Vector3.Lerp clamps, so the character lands exactly on thresholdPosition. For
			// example, limit 1.0 with frames of 0.3 gives t 0.3, 0.6, 0.9, then 1.2 clamped to 1.
			// A limit of 0 skips the loop entirely.
			for(float now = 0, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
				
				this.SetPosition(position);
				
				yield return null;
			}
			
			yield return null;
			
			//キャラクターが入り口から滞在場所までやってくる
			this.animeManager.Play(CharaAnime.Run);
			
			for(float now = 0, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
				
				this.SetPosition(position);
				
				yield return null;
			}
			
			yield return null;
			
			//キャラクターをしゃがませる
			decoHouse.CloseDoor(true);
			this.playing = true;
			this.animeManager.Play(CharaAnime.Sit);
			
			Vector3 sitDownPosition = this.character.transform.localPosition;
			// The 0.1 forward shift while seated is cancelled by the 0.1 back step at stand-up.
			sitDownPosition += Vector3.forward * 0.1f;
			this.SetPosition(sitDownPosition);
			
			//キャラクターの表示区分を元に戻す
			this.UpdateCharacterDivision(false);
			
			// The first stay plays the house's tap animation once; the loop below then repeats the
			// ordinary stay animation.
			this.RunAsyncAndBlockedResume(this._FirstStayAnimation(param.stayAnimTime), null);
			yield return null;
			
			/* 滞在開始
			 */
			for(int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !this.RequestingAbort(); --stayCount)
			{
				// The integer Random.Range excludes its maximum, so minStayCount 2 and
				// maxStayCount 5 give 2, 3 or 4 runs, and equal bounds give minStayCount.
				// RequestingAbort ends the loop early.
				this.RunAsyncAndBlockedResume(this._StayAnimation(param.stayAnimTime), null);
				yield return null;
			}
			
			decoHouse.RequestLockAnimation(true);
			
			// Leaving waits until the house has stopped animating and CanExitRoom also allows it.
			while(decoHouse.IsAnimating() == true || decoHouse.CanExitRoom() == false) {
				yield return null;
			}
			
			//キャラクターを立たせる
			Vector3 sitUpPosition = this.character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			this.SetPosition(sitUpPosition);
			
			// playing is true only for the seated span that began at sitting down.
			this.playing = false;
			decoHouse.OpenDoor();
			decoHouse.RequestLockAnimation(false);
			
			//キャラクターが滞在場所から敷居まで戻る
			this.animeManager.Play(CharaAnime.Run);
			
			for(float now = 0, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
				
				this.SetPosition(position);
				
				yield return null;
			}
			
			yield return null;
			
			//キャラクターを正常位置に復帰させる
			this.SetNormalizePosition();
			
			//キャラクターが敷居から入り口まで戻る
			this.animeManager.Play(CharaAnime.Run);
			
			for(float now = 0, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
				
				this.SetPosition(position);
				
				yield return null;
			}
			
			/* 退室終了
			 */
			this.CatVoice();
			this.PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			
			this.PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			
			this.PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			
			// The door is closed and the lock released only after the character is back at the
			// entry point.
			decoHouse.CloseDoor(false);
			decoHouse.RequestLockAnimation(false);
			
			// Range(0, 4) returns 0 to 3; value 3 has no case, so about one visit in four ends
			// with no extra animation.
			switch(UnityEngine.Random.Range(0, 4))
			{
			case 0:
				this.PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
				
			case 1:
				this.PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
				
			case 2:
				this.PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				this.PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
		}
	}

	/// <summary>
	/// Plays the house's tap animation, waits animTime seconds by summing deltaTime, then calls
	/// WaitForSecondWithRequestingAbort with 1 second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
		
		float now = 0;
		float limit = animTime;
		
		decoHouse.PlayTapAnimation();
		
		while(now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		
		this.WaitForSecondWithRequestingAbort(1);
		
		yield return null;
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
		
		float now = 0;
		float limit = animTime;
		
		decoHouse.PlayAnimation();
		
		while(now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		
		// The float Random.Range includes both ends, so each stay ends with a 0.1 to 0.5 second
		// pause.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering shows the character's back and sets its side from objManager.HasTurned. Leaving
	/// shows the front with the opposite side, so turned and unturned objects get mirrored facings.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom == true)
		{
			this.character.SetBack();
			
			if(this.objManager.HasTurned == true)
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
			this.character.SetFront();
			
			if(this.objManager.HasTurned == true)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
	
	/// <summary>
	/// Range(0, 80) yields 0 to 79, so the thresholds split it 21, 20, 20 and 19 ways, making
	/// CatVoice1 slightly the most likely.
	/// </summary>
	private void CatVoice()
	{
		int randomValue = UnityEngine.Random.Range(0, 80);
		
		if(randomValue <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if(randomValue <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if(randomValue <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
	
	/// <summary>
	/// The parameter named m_Param hides the field of the same name inside this method.
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		//ポイントと放物線を構築
		Vector3 basePosition = this.decoparts.gameObject.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;       /*! 入り口座標 */
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;     /*! しゃがみ着地座標 */
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;   /*! 向き変え座標 */
		Vector3 sitPosition = basePosition + m_Param.sitPoint;         /*! しゃがみ座標 */
		
		// The middle control point lies halfway between the entry and landing points, raised by
		// twice Character.JumpVector, so the path arcs above the straight line.
		Bezier2 enterBezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2, sitLandPosition);
		
		//キャラクターが入り口から空中を飛んで着地する
		this.character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x)?(int)Character.DIRECTION.Right:(int)Character.DIRECTION.Left) | (int)Character.DIRECTION.Front);
		this.PlayAnimeAsync(CharaAnime.Jump1);
		
		yield return null;
		
		//ジャンプ中に移動させる
		this.character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x)?(int)Character.DIRECTION.Right:(int)Character.DIRECTION.Left) | (int)Character.DIRECTION.Front);
		this.animeManager.Play(CharaAnime.Jump2);
		{
			float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			
			// Time spans the Jump2 animation length, so the arc and the animation end together;
			// the loop stops short of t = 1, hence the explicit snap after it.
			for(float time = 0; time < limit; time += Time.deltaTime)
			{
				this.SetPosition(enterBezier.GetPointAtTime(time / limit));
				yield return null;
			}
		}
		
		this.SetPosition(enterBezier.GetPointAtTime(1));
		
		//犬座りを挟んで、テーブルの椅子にキャラクターが着地する
		this.animeManager.PlayLoop(CharaAnime.HalfSitting);
		
		yield return null;
		this.WaitForSecond(0.2f);
		yield return null;
		
		this.character.SetFront();
		this.animeManager.PlayLoop(CharaAnime.HalfSitting);
		
		yield return null;
		this.WaitForSecond(0.2f);
		yield return null;
		
		// The turn toward the seat uses Back plus the side of sitPosition relative to the landing
		// point, then moves straight to the rotate point.
		this.character.Direction = (Character.DIRECTION)(((sitLandPosition.x < sitPosition.x)?(int)Character.DIRECTION.Right:(int)Character.DIRECTION.Left) | (int)Character.DIRECTION.Back);
		this.SetPosition(sitRotatePosition);
		
		this.WaitForSecond(0.4f);
		yield return null;
		
		//キャラクターがテーブルの椅子に着席する
		this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
		
		yield return null;
		
		// After this loop starts, the sit lasts a random float time between minSitTime and
		// maxSitTime, waited with abort checks.
		this.animeManager.PlayLoop(CharaAnime.Sit);
		
		//着席したまま待機する
		this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;
		
		//席を立ち、着地点に移動する
		this.PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp));
		
		yield return null;
		
		//放物線とポイントを取得する
		Bezier2 exitBezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
		
		//席から下りて着地する
		this.character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x)?(int)Character.DIRECTION.Left:(int)Character.DIRECTION.Right) | (int)Character.DIRECTION.Back);
		// The way out reverses the entry arc; the facing flips side and uses Back for the jump
		// down.
		this.PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		
		//降りている最中に座標をジャンプさせる
		this.character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x)?(int)Character.DIRECTION.Left:(int)Character.DIRECTION.Right) | (int)Character.DIRECTION.Back);
		this.character.SetFront();
		this.animeManager.Play(CharaAnime.Jump2);
		
		{
			float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			
			for(float time = 0; time < limit; time += Time.deltaTime)
			{
				this.SetPosition(exitBezier.GetPointAtTime(time / limit));
				yield return null;
			}
		}
		
		//入り口に戻るポイントをぴったりにしたもの
		this.SetPosition(entryPosition);
		
		// Jump3 plays after the snap to entryPosition, because the loop above ends short of t = 1.
		this.PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
