/*
 * Drives a character through the tower's scripted activities, chosen by the action type carried in
 * the routine parameter. DecopartsRoutine stores the tower component and the parameter in fields,
 * then hands off to one routine per type. Each routine issues a move or animation call and follows
 * it with a yield. Most routines start by running up the tower's elevator path to its elevator
 * point. The fields set here are what OnFinished later uses to hide the balloon, reposition the
 * character and call Finish on the tower.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TokyoTower : CharacterState_DecopartsBase 
{
	/// <summary>
	/// Null until DecopartsRoutine runs, so OnFinished skips the tower cleanup if the state ends
	/// before the routine starts.
	/// </summary>
	TokyoTower m_Decoparts;
	/// <summary>
	/// Holds the action type, path points, index and useMask for the current run; it is read by
	/// every routine and by OnFinished.
	/// </summary>
	TokyoTower.RoutineParam m_Param;
	public CharacterState_Decoparts_TokyoTower(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_TokyoTower)
	{

	}

	public override void OnFinished()
	{
		// After the base cleanup, the balloon that matches the action type is hidden. When the
		// object manager is not fixed, the character is snapped to its coordinate. Only CLIMB_2F,
		// CLIMB_1F and NIGHT_FLY use balloons; the other types go straight to Finish.
		RestoreShadow();
		base.OnFinished();
		if(m_Decoparts != null && m_Param != null)
		{
			if(m_Param.type == TokyoTower.ActionType.CLIMB_2F)
			{
				m_Decoparts.ShowBalloon(m_Param, false);
				if(!objManager.IsFixed())
				{
					character.SetPositionByCoord(objManager.m_Coord);
				}
			}
			if(m_Param.type == TokyoTower.ActionType.CLIMB_1F)
			{
				m_Decoparts.ShowBalloon1F(m_Param, false);
				if(!objManager.IsFixed())
				{
					character.SetPositionByCoord(objManager.m_Coord);
				}
			}
			if(m_Param.type == TokyoTower.ActionType.NIGHT_FLY)
			{
				m_Decoparts.ShowBalloon2F_2(m_Param, false);
				if(!objManager.IsFixed())
				{
					character.SetPositionByCoord(objManager.m_Coord);
				}
			}
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// The base moving routine runs only after the tower's scale has been reset to one and its
		// rotation to identity.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts.GetComponent<TokyoTower>();
		m_Param = (TokyoTower.RoutineParam)param_;

		// An action type not listed in this switch starts no routine; the state just yields once.
		switch(m_Param.type)
		{
		case TokyoTower.ActionType.CLIMB_1F:
			RunAsyncAndBlockedResume(_ClimbAction1F());
			break;

		case TokyoTower.ActionType.CLIMB_2F:
			RunAsyncAndBlockedResume(_ClimbAction2F());
			break;

		case TokyoTower.ActionType.ON_TOWER:
			RunAsyncAndBlockedResume(_OnTowerAction());
			break;

		case TokyoTower.ActionType.GALLERY:
			RunAsyncAndBlockedResume(_GalleryAction());
			break;

		case TokyoTower.ActionType.NIGHT_TOP:
			RunAsyncAndBlockedResume(_NightTopAction());
			break;

		case TokyoTower.ActionType.GUEST_LEFT:
			RunAsyncAndBlockedResume(_GuestAction(true));
			break;

		case TokyoTower.ActionType.GUEST_RIGHT:
			RunAsyncAndBlockedResume(_GuestAction(false));
			break;

		case TokyoTower.ActionType.NIGHT_FLY:
			RunAsyncAndBlockedResume(_NightFlyAction());
			break;
		}
		yield return null;
	}

	/// <summary>
	/// side XOR IsTurned picks the facing: side true on an unturned tower gives BackRight, and side
	/// false gives Back; a turned tower swaps the two.
	/// </summary>
	IEnumerator _GuestAction(bool side)
	{
		SetPosition(m_Param.path[0]);
		PlayLoop(CharaAnime.Wait);
		if(side == false)
		{
			if(!m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}else{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}else{
			if(!m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.BackRight;
			}else{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		yield return null;

		// The guest idles for a 10 second budget. Random.Range(0, 100) returns 0 to 99, so the
		// check passes on about 1 frame in 100. Each pass plays GladMute2 and removes an extra
		// second from the budget.
		float time = 10.0f;
		while(time > 0)
		{
			time -= Time.deltaTime;
			if(Random.Range(0, 100) <= 0)
			{
				PlayAnimeAsync(CharaAnime.GladMute2, 3);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				time -= 1;
			}
			yield return null;
		}


	}

	/// <summary>
	/// path needs at least 7 entries: 0 to 4 are walked, and 5 and 6 are the balloon jump's middle
	/// and end.
	/// </summary>
	IEnumerator _NightFlyAction()
	{
		GotoRunningLiner(TransformPoint(m_Decoparts.elevatorPath), true, true);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f, false);
		yield return null;

		for(int i = 0; i < 2; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[i], true, 1.0f);
			yield return null;
		}
		// Clearing the top flag after path[1] is what lets a NIGHT_TOP character, which waits on
		// CheckTopFlag, leave the elevator point. In the shown code this is the only call that
		// clears that flag.
		m_Decoparts.SetTopFlag(false);

		for(int i = 2; i < 5; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[i], true, 1.0f);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}else{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		PlayAnimeAsync(CharaAnime.Sing, 3);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;

		RunAsyncAndBlockedResume(_Balloon2F_2Action(m_Param.path[5], m_Param.path[6]));
		yield return null;

	}

	/// <summary>
	/// The character waits at the elevator point while the tower's top flag is set, walks out and
	/// back along path, and then returns down the elevator.
	/// </summary>
	IEnumerator _NightTopAction()
	{
		GotoRunningLiner(TransformPoint(m_Decoparts.elevatorPath), true, true);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f, false);
		yield return null;

		PlayLoop(CharaAnime.Wait);
		while(m_Decoparts.CheckTopFlag())
		{
			yield return null;
		}

		for(int i = 0; i < m_Param.path.Length; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[i], true, 1.0f);
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}else{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		PlayAnimeAsync(CharaAnime.Sing, 3);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;

		// Reverse walk: with path.Length 3 the targets are path[2], path[1] and path[0].
		for(int i = 0; i < m_Param.path.Length; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[m_Param.path.Length - i - 1], true, 1.0f);
			yield return null;
		}

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f, false);
		yield return null;

		// Ends at the last elevatorPath point, which retraces the elevator descent.
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPath[m_Decoparts.elevatorPath.Length - 1]), true, 1.0f, false);
		yield return null;

	}
	/// <summary>
	/// path needs 7 entries. Entry 0 is the foot of the rope and is used without TransformPoint,
	/// unlike the elevator points. Entries 1 to 4 are rope-climb stops, and 5 and 6 feed the
	/// balloon jump.
	/// </summary>
	IEnumerator _ClimbAction1F()
	{
		GotoRunningLiner(m_Param.path[0], true, true);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}else{
			character.Direction = Character.DIRECTION.Back;
		}


		for(int i = 1; i < 4; ++i)
		{
			PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, m_Param.path[i], 2.0f);
			yield return null;
		}

		// The facing is switched for the last climb stop, path[4], before the balloon jump.
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}else{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, m_Param.path[4], 2.0f);
		yield return null;

		PlayLoop(CharaAnime.RopeClimbing);
		// The climb pose is held for 0.2 seconds of frame time before the jump.
		float time = 0.2f;
		while(time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}


		RunAsyncAndBlockedResume(_Balloon1Action(m_Param.path[5], m_Param.path[6]));
		yield return null;
	}

	/// <summary>
	/// path needs 8 entries: 0 to 4 are walked, 5 is the rope-climb target, and 6 and 7 are the
	/// balloon jump's middle and end.
	/// </summary>
	IEnumerator _ClimbAction2F()
	{
		GotoRunningLiner(TransformPoint(m_Decoparts.elevatorPath), true, true);
		yield return null;


		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f);
		yield return null;


		GotoRunningLinerNoNormalize(m_Param.path[0], true, 1.0f);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.path[1], true, 1.0f);
		yield return null;

		// The loop starts at 1, so path[1], just reached above, is targeted again before path[2]
		// to path[4].
		for(int i = 1; i < 5; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[i], true, 1.0f);
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);

		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}else{
			character.Direction = Character.DIRECTION.Back;
		}
		// The rope climb to path[5] is given 10.0, against 2.0 for each stop of the 1F climb.
		PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, m_Param.path[5], 10.0f);

		yield return null;
		PlayLoop(CharaAnime.RopeClimbing);
		float time = 0.4f;
		while(time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		RunAsyncAndBlockedResume(_Balloon2Action(m_Param.path[6], m_Param.path[7]));
		yield return null;
	}

	/// <summary>
	/// After reaching path[0], the character makes three laps over path entries 1 onward in a
	/// direction chosen once at random. It then returns through path[0] and down the elevator.
	/// </summary>
	IEnumerator _OnTowerAction()
	{
		GotoRunningLiner(TransformPoint(m_Decoparts.elevatorPath), true, true);
		yield return null;


		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f);
		yield return null;


		GotoRunningLinerNoNormalize(m_Param.path[0], true, 1.0f);
		yield return null;

		bool moveDir = false;
		// Random.Range(0, 100) yields 0 to 99, so values 0 to 50 (51 of 100) choose the forward
		// direction.
		if(Random.Range(0, 100) <= 50)
		{
			moveDir = true;
		}

		for(int count = 0; count < 3; ++count)
		{
			if(moveDir)
			{
				for(int i = 1; i < m_Param.path.Length; ++i)
				{
					GotoRunningLinerNoNormalize(m_Param.path[i], true, 1.0f);
					yield return null;
				}
			}else{
				// The reverse lap targets Length-1 down to 1. With Length 4 that is path[3],
				// path[2] and path[1], the same points as the forward lap in the opposite order.
				for(int i = 0; i < m_Param.path.Length - 1; ++i)
				{
					GotoRunningLinerNoNormalize(m_Param.path[m_Param.path.Length - i - 1], true, 1.0f);
					yield return null;
				}
			}
		}
		GotoRunningLinerNoNormalize(m_Param.path[0], true, 1.0f);
		yield return null;


		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f, false);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPath[m_Decoparts.elevatorPath.Length - 1]), true, 1.0f, false);
		yield return null;


	}

	IEnumerator _GalleryAction()
	{
		GotoRunningLiner(TransformPoint(m_Decoparts.elevatorPath), true, true);
		yield return null;


		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f);
		yield return null;


		// The whole path array goes to one move call, without TransformPoint; the return walk
		// below visits the same points one at a time in reverse.
		GotoRunningLinerNoNormalize(m_Param.path, true, 1.0f);
		yield return null;

		// Gallery index 1 or 2 faces Right and index 0 or 3 faces Left, swapped on a turned tower.
		// Any other index keeps the facing left over from the walk.
		if(m_Param.index == 1 || m_Param.index == 2)
		{
			if(!m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}else{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		if(m_Param.index == 0 || m_Param.index == 3)
		{
			if(!m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}else{
				character.Direction = Character.DIRECTION.Right;
			}
		}
		PlayLoop(CharaAnime.Wait);
		// The idle budget is a random float from 10 to 15 seconds. Each frame, rand 0 plays Glad
		// and rand 1 plays FishingSuccess, about 1 in 100 each. Either one costs an extra half
		// second of the budget.
		float time = Random.Range(10.0f, 15.0f);
		while(time > 0)
		{
			int rand = Random.Range(0, 100);
			if(rand <= 0)
			{
				PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				time -= 0.5f;
			}else if(rand <= 1)
			{
				PlayAnimeAsync(CharaAnime.FishingSuccess, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				time -= 0.5f;
			}
			time -= Time.deltaTime;
			yield return null;
		}

		for(int i = 0; i < m_Param.path.Length; ++i)
		{
			GotoRunningLinerNoNormalize(m_Param.path[m_Param.path.Length - i - 1], true, 1.0f);
			yield return null;
		}

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPoint), true, 1.0f, false);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.elevatorPath[m_Decoparts.elevatorPath.Length - 1]), true, 1.0f, false);
		yield return null;
	}

	/// <summary>
	/// The balloon jump has two phases. The character first jumps along a curve to middle while
	/// Jump2 plays. It then floats linearly to end over 6 seconds, with the 1F balloon following
	/// its position each frame.
	/// </summary>
	IEnumerator _Balloon1Action(Vector3 middle, Vector3 end)
	{
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}else{
			character.Direction = Character.DIRECTION.Right;
		}

		m_Decoparts.RestorerBalloon1F();
		HideShadow();
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;

		animeManager.Play(CharaAnime.Jump2);
		{
			Vector3 _from = GetPosition();
			Vector3 _to = middle;

			// The middle point passed to Bezier2 is the 2D midpoint raised by 2. For example, from
			// (0,0) to middle (4,2) it is (2,3). The Vector2 math drops z, so z is set from middle
			// on every frame below.
			Bezier2 bezier = new Bezier2(_from, (Vector2.Lerp(_from, middle, 0.5f) + Vector2.up * 2.0f), middle);
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			{
				float t = 0.0f;
				HideShadow();
				Vector3 tempVec = Vector3.zero;
				// The loop is bound to the animation and not to time. The ratio is clamped, so if
				// Jump2 plays longer than its reported length the character holds at middle.
				while(animeManager.IsPlaying())
				{
					float ratio = Mathf.Clamp01(t / time);

					tempVec = bezier.GetPointAtTime(ratio);

					tempVec.z = _to.z;
					SetPosition(tempVec);

					t += Time.deltaTime;

					yield return null;
				}
			}
		}
		const float flyTime = 6.0f;
		float time_ = 0.0f;
		Vector3 _from_ = GetPosition() + Vector3.down * 1.0f;
		{
			Vector3 _to = end + Vector3.down * 1.0f;//バルーンの位置が高さゼロなので無理やり合わせる

			m_Decoparts.ShowBalloon1F(m_Param, true);
			PlayLoop(CharaAnime.Balloon);

			// Both ends are lowered by 1 unit, so at time_ 3 of 6 the character is halfway. time_
			// grows after the yield, so the last frame in the loop is still short of 1. The
			// SetPosition after the loop puts the character exactly on end.
			while(time_ < flyTime)
			{
				SetPosition(Vector3.Lerp(_from_, _to, time_ / flyTime));
				m_Decoparts.SetBalloon1F(m_Param, GetPosition());
				yield return null;
				time_ += Time.deltaTime;
			}
			RestoreShadow();
			SetPosition(_to + Vector3.up * 1.0f);
		}
		m_Decoparts.ShowBalloon1F(m_Param, false);
		PlayAnimeAsync(CharaAnime.Glad, 4, false);
		yield return null;

	}

	/// <summary>
	/// Same jump and float as _Balloon1Action, but it faces the other way, uses the 2F balloon
	/// calls and floats for 12 seconds.
	/// </summary>
	IEnumerator _Balloon2Action(Vector3 middle, Vector3 end)
	{
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}else{
			character.Direction = Character.DIRECTION.Left;
		}

		m_Decoparts.RestorerBalloon();
		HideShadow();
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;

		animeManager.Play(CharaAnime.Jump2);
		{
			Vector3 _from = GetPosition();
			Vector3 _to = middle;

			Bezier2 bezier = new Bezier2(_from, (Vector2.Lerp(_from, middle, 0.5f) + Vector2.up * 2.0f), middle);
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			{
				float t = 0.0f;
				HideShadow();
				Vector3 tempVec = Vector3.zero;
				while(animeManager.IsPlaying())
				{
					float ratio = Mathf.Clamp01(t / time);

					tempVec = bezier.GetPointAtTime(ratio);

					tempVec.z = _to.z;
					SetPosition(tempVec);

					t += Time.deltaTime;

					yield return null;
				}
			}
		}
		const float flyTime = 12.0f;
		float time_ = 0.0f;
		Vector3 _from_ = GetPosition() + Vector3.down * 1.0f;
		{
			Vector3 _to = end + Vector3.down * 1.0f;//バルーンの位置が高さゼロなので無理やり合わせる

			m_Decoparts.ShowBalloon(m_Param, true);
			PlayLoop(CharaAnime.Balloon);

			while(time_ < flyTime)
			{
				SetPosition(Vector3.Lerp(_from_, _to, time_ / flyTime));
				m_Decoparts.SetBalloon(m_Param, GetPosition());
				yield return null;
				time_ += Time.deltaTime;
			}

			RestoreShadow();
			SetPosition(_to + Vector3.up * 1.0f);
		}
		m_Decoparts.ShowBalloon(m_Param, false);
		PlayAnimeAsync(CharaAnime.Glad, 4, false);
		yield return null;

	}

	/// <summary>
	/// Same jump and float as _Balloon2Action, but it uses the 2F_2 balloon calls; NIGHT_FLY
	/// reaches it with path[5] and path[6].
	/// </summary>
	IEnumerator _Balloon2F_2Action(Vector3 middle, Vector3 end)
	{
		if(!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}else{
			character.Direction = Character.DIRECTION.Left;
		}

		m_Decoparts.RestorerBalloon2F_2();
		HideShadow();
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;

		animeManager.Play(CharaAnime.Jump2);
		{
			Vector3 _from = GetPosition();
			Vector3 _to = middle;

			Bezier2 bezier = new Bezier2(_from, (Vector2.Lerp(_from, middle, 0.5f) + Vector2.up * 2.0f), middle);
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			{
				float t = 0.0f;
				HideShadow();
				Vector3 tempVec = Vector3.zero;
				while(animeManager.IsPlaying())
				{
					float ratio = Mathf.Clamp01(t / time);

					tempVec = bezier.GetPointAtTime(ratio);

					tempVec.z = _to.z;
					SetPosition(tempVec);

					t += Time.deltaTime;

					yield return null;
				}
			}
		}
		const float flyTime = 12.0f;
		float time_ = 0.0f;
		Vector3 _from_ = GetPosition() + Vector3.down * 1.0f;
		{
			Vector3 _to = end + Vector3.down * 1.0f;//バルーンの位置が高さゼロなので無理やり合わせる

			m_Decoparts.ShowBalloon2F_2(m_Param, true);
			PlayLoop(CharaAnime.Balloon);

			while(time_ < flyTime)
			{
				SetPosition(Vector3.Lerp(_from_, _to, time_ / flyTime));
				m_Decoparts.SetBalloon2F_2(m_Param, GetPosition());
				yield return null;
				time_ += Time.deltaTime;
			}
			RestoreShadow();
			SetPosition(_to + Vector3.up * 1.0f);
		}
		m_Decoparts.ShowBalloon2F_2(m_Param, false);
		PlayAnimeAsync(CharaAnime.Glad, 4, false);
		yield return null;

	}
}
