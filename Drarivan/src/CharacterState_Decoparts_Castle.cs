/// <summary>
/// Moves a character through a castle decoration as a coroutine. It walks to a relay point for its
/// slot, then keeps picking a route from a bitmask of route indices and playing that route's
/// actions: moving, opening and closing doors, timed idle animations and gimmicks. Route picks skip
/// recently visited routes and routes held by another user, and they favour return routes once an
/// abort is requested. Every point is shifted by baseOffset times the slot index so characters
/// sharing the castle stay apart. OnFinished releases the castle and frees that slot.
/// </summary>
public class CharacterState_Decoparts_Castle : CharacterState_DecopartsBase
{
	/// <summary>
	/// Action types that trigger one timed behaviour; an action whose flags hold several of these
	/// plays only one, picked uniformly at random.
	/// </summary>
	private static readonly Castle.ActionType[] RandomActionTargets = new Castle.ActionType[]
	{
		Castle.ActionType.LookAround,
		Castle.ActionType.LookAt,
		Castle.ActionType.Wait,
		Castle.ActionType.Sleep,
		Castle.ActionType.Sit,
		Castle.ActionType.Pose,
		Castle.ActionType.Slide
	};

	/// <summary>
	/// Bitwise OR of every RandomActionTargets entry, built by the static constructor, so a single
	/// AND tells whether an action has any timed behaviour.
	/// </summary>
	private static readonly Castle.ActionType randomActionTargetMask;

	private Castle castle;

	private Castle.RoutineParam routineParam;

	private int catIndex;

	/// <summary>
	/// Recently picked route indices, oldest first, capped at four entries; routes listed here are
	/// left out of the first picks in _GetRandomRoute.
	/// </summary>
	private System.Collections.Generic.List<int> routeHistory = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Scratch buffer of candidate route indices for _GetRandomRouteIndex; it is static, so every
	/// instance shares it, and it holds 32 entries to match 32-bit route masks.
	/// </summary>
	private static int[] candidate = new int[32];

	public override void OnFinished()
	{
		// Runs only when DecopartsRoutine assigned a castle: it clears usage flags, releases the
		// Assign taken there and frees this slot index.
		if (this.castle != null)
		{
			this.castle.ResetUsingFlag();
			this.castle.Release();
			this.castle.SetNotUsingIndex(this.catIndex);
		}
		base.OnFinished();
	}

	static CharacterState_Decoparts_Castle()
	{
		Castle.ActionType[] randomActionTargets = CharacterState_Decoparts_Castle.RandomActionTargets;
		for (int i = 0; i < randomActionTargets.Length; i++)
		{
			Castle.ActionType actionType = randomActionTargets[i];
			CharacterState_Decoparts_Castle.randomActionTargetMask |= actionType;
		}
	}

	public CharacterState_Decoparts_Castle(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Castle)
	{
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		if (this.castle != null)
		{
			this.castle.SetResetIsUsingIndex();
		}
		yield return null;
		// Snaps the position back to normal space, because castle moves use the NoNormalize
		// variants.
		base.SetPosition(CharacterStateBase.NormalizePosition(base.GetPosition()));
		if (this.playing)
		{
			this.PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		if (this.character != null)
		{
			this.character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		base.QuitCurrentState();
		yield return null;
		yield break;
	}

	private UnityEngine.Vector3 _TransformPoint(UnityEngine.Vector3 p)
	{
		return this.castle.TransformPoint(p);
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Castle.RoutineParam)param_;
		this.castle = (Castle)this.decoparts;
		this.castle.Assign();
		this.catIndex = this.routineParam.index;
		// For slot index 2 the target is relayPoint + 2 × baseOffset in castle space, transformed
		// to world space.
		base.GotoWalkLinerNoNormalize(this.castle.TransformPoint(this.castle.relayPoint + this.castle.baseOffset * (float)this.routineParam.index), null, 1f);
		yield return null;
		Castle.Route route = this._GetRandomRoute(this.castle.relayRouteMask);
		while (true)
		{
			Castle.Action[] actions = route.actions;
			for (int i = 0; i < actions.Length; i++)
			{
				Castle.Action action = actions[i];
				// Stamped on every action, so _GetRandomRoute can tell that a route was used
				// within the last time unit.
				route.lastUseTime = GameController.GetNowTime();
				Castle.ActionType type = action.type;
				UnityEngine.Vector3 dest = this._TransformPoint(action.point + this.castle.baseOffset * (float)this.routineParam.index);
				if (action.randomPosition > 0f)
				{
					// Scales a random point in the unit circle and sets z to a tenth of y; for
					// example randomPosition 2 could give (1, -1), so z = -0.1.
					UnityEngine.Vector3 jitter = UnityEngine.Random.insideUnitCircle * action.randomPosition;
					jitter.z = jitter.y * 0.1f;
					dest += jitter;
				}
				// The door opens before the move and closes after it, so one action can open, pass
				// through and close.
				if ((type & Castle.ActionType.OpenDoor) != 0)
				{
					this.castle.OpenDoor();
				}
				// Only one movement runs, in the order Walk, then Run, then Jump.
				if ((type & Castle.ActionType.Walk) != 0)
				{
					base.GotoWalkLinerNoNormalize(dest, null, 1f);
					yield return null;
				}
				else if ((type & Castle.ActionType.Run) != 0)
				{
					base.GotoRunningLinerNoNormalize(dest, false, 1f, false);
					yield return null;
				}
				else if ((type & Castle.ActionType.Jump) != 0)
				{
					base.SetLookDirection(dest);
					base.PlayJumpMotionAsync(dest, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
					yield return null;
				}
				if ((type & Castle.ActionType.CloseDoor) != 0)
				{
					this.castle.CloseDoor();
				}
				// Escape returns to the slot's entry point and ends the routine, skipping any
				// remaining actions and route choice.
				if ((type & Castle.ActionType.Escape) != 0)
				{
					base.GotoRunningOrWalkNoNormalizeIfAbort(this.routineParam.entryPoint + this.castle.baseOffset * (float)this.routineParam.index);
					yield return null;
					yield break;
				}
				// Timed behaviours are skipped once an abort is requested.
				if ((type & CharacterState_Decoparts_Castle.randomActionTargetMask) != 0 && !base.RequestingAbort())
				{
					System.Collections.Generic.List<Castle.ActionType> matchedActions = new System.Collections.Generic.List<Castle.ActionType>();
					Castle.ActionType[] randomActionTargets = CharacterState_Decoparts_Castle.RandomActionTargets;
					for (int j = 0; j < randomActionTargets.Length; j++)
					{
						Castle.ActionType actionType = randomActionTargets[j];
						if ((type & actionType) != 0)
						{
							matchedActions.Add(actionType);
						}
					}
					// Drawn from paramFloat1 to paramFloat2; Wait uses half of it and Sleep uses
					// double.
					float duration = UnityEngine.Random.Range(action.paramFloat1, action.paramFloat2);
					switch (matchedActions[UnityEngine.Random.Range(0, matchedActions.Count)])
					{
					case Castle.ActionType.LookAround:
						base.LookAround(duration, true, 1f);
						yield return null;
						break;
					case Castle.ActionType.LookAt:
						this.animeManager.PlayLoop(CharaAnime.Wait, false);
						base.SetLookDirection(this._TransformPoint(action.paramPoint) + this.castle.baseOffset * (float)this.routineParam.index);
						base.WaitForSecondWithRequestingAbort(duration);
						yield return null;
						break;
					case Castle.ActionType.Wait:
						this.animeManager.PlayLoop(CharaAnime.Wait, false);
						base.WaitForSecondWithRequestingAbort(duration * 0.5f);
						yield return null;
						break;
					case Castle.ActionType.Sleep:
						{
							this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
							yield return null;
							this.PlaySleepingAnimeWithRequestingAbort(duration * 2f, null);
							yield return null;
							this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
							yield return null;
							break;
						}
					case Castle.ActionType.Sit:
						this.PlayAnimeAndWaitTime(CharaAnime.Sitdown2, false, null);
						yield return null;
						this.animeManager.PlayLoop(CharaAnime.Sit2, false);
						base.WaitForSecondWithRequestingAbort(duration);
						yield return null;
						this.PlayAnimeAndWaitTime(CharaAnime.Situp2, false, null);
						yield return null;
						break;
					case Castle.ActionType.Pose:
					{
						UnityEngine.Vector3 localPosition = this.character.transform.localPosition;
						// Pose is placed relative to the current local position, not through the
						// castle transform.
						this.SetPosition(action.paramPoint + localPosition + this.castle.baseOffset * (float)this.routineParam.index);
						this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
						yield return null;
						this.animeManager.PlayLoop(CharaAnime.SigPose, false);
						base.WaitForSecondWithRequestingAbort(duration);
						yield return null;
						this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
						yield return null;
						break;
					}
					case Castle.ActionType.Slide:
					{
						UnityEngine.Vector3 pos = this._TransformPoint(action.point) + this.castle.baseOffset * (float)this.routineParam.index;
						// The rotation is mirrored when the decoration is turned.
						float angle = (this.decoparts.IsTurned()) ? (-route.charaRotate) : route.charaRotate;
						base.SetLookDirection(this._TransformPoint(action.paramPoint) + this.castle.baseOffset * (float)this.routineParam.index);
						this.animeManager.SetActiveShadow(false);
						this.PlayAnimeAndTransformAsync(CharaAnime.Sit, pos, angle, 0.6f);
						yield return null;
						break;
					}
					}
					// A gimmick plays after the timed behaviour, followed by a 0.3 second wait.
					if (action.gimik != 0)
					{
						this.castle.PlayGimik(action.gimik);
						this.WaitAsync(0.3f, true);
						yield return null;
					}
				}
			}
			int nextRoutes = route.nextRoutes;
			// With exitParsent 30, values 0 to 29 leave, which is 30 out of 100; a route with
			// successors ignores the exit roll and the loop continues.
			if (base.RequestingAbort() || UnityEngine.Random.Range(0, 100) < this.castle.exitParsent)
			{
				if (nextRoutes == 0)
				{
					base.GotoRunningOrWalkNoNormalizeIfAbort(this.routineParam.entryPoint);
					yield return null;
					base.QuitCurrentState();
					yield return null;
					yield break;
				}
			}
			// A route with no successors falls back to the relay routes.
			if (nextRoutes == 0)
			{
				nextRoutes = this.castle.relayRouteMask;
			}
			// The old route's busy flags are cleared before the pick, so it can be chosen again,
			// and the new route is then marked busy.
			this.SetUsingRouteFlag(route, false);
			route = this._GetRandomRoute(nextRoutes);
			this.SetUsingRouteFlag(route, true);
		}
	}

	/// <summary>
	/// Bit i of mask stands for routes[i].
	/// </summary>
	private Castle.Route _GetRandomRoute(int mask)
	{
		int routeIndex = 0;
		Castle.Route[] routes = this.castle.routes;
		// While aborting, only routes in the mask marked returnRoute count; if there are none, the
		// fallbacks below apply.
		if (base.RequestingAbort())
		{
			int returnMask = 0;
			int i = 0;
			int j = 1;
			while (i < routes.Length)
			{
				if ((j & mask) != 0)
				{
					if (routes[i].returnRoute)
					{
						returnMask |= j;
					}
				}
				i++;
				j += j;
			}
			routeIndex = this._GetRandomRouteIndex(returnMask);
		}
		else
		{
			// Up to three tries with recent routes excluded.
			for (int l = 0; l < 3; l++)
			{
				int restrictMask = mask;
				using (System.Collections.Generic.List<int>.Enumerator enumerator = this.routeHistory.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						int index = enumerator.Current;
						restrictMask &= ~(1 << (index & 31));
					}
				}
				routeIndex = this._GetRandomRouteIndex(restrictMask);
				// restrictMask & (restrictMask - 1) is nonzero when two or more bits are set, e.g.
				// 0110 & 0101 = 0100; a route used less than one unit ago is retried only when an
				// alternative exists.
				if (routeIndex != -1 && (restrictMask & restrictMask - 1) != 0 && GameController.GetDiffTime(routes[routeIndex].lastUseTime) < 1L)
				{
					continue;
				}
				// If all three tries are rejected for recency, the last pick stays non-negative
				// and is used anyway.
				if (routeIndex != -1)
				{
					break;
				}
			}
		}
		// If every restricted pick failed, the unrestricted mask is used; an all-busy mask falls
		// back to the first route in the mask, shared even though it is in use.
		if (routeIndex == -1)
		{
			routeIndex = this._GetRandomRouteIndex(mask);
		}
		if (routeIndex == -1)
		{
			for (int k = 0; k < routes.Length && k < 32; k++)
			{
				if ((mask & (1 << k)) != 0)
				{
					routeIndex = k;
					break;
				}
			}
		}
		UnityEngine.Debug.Log("Index:" + routeIndex);
		// Routes with disableHistory are never recorded, so they can repeat back to back.
		if (!routes[routeIndex].disableHistory)
		{
			this.routeHistory.Add(routeIndex);
		}
		if (this.routeHistory.Count > 4)
		{
			this.routeHistory.RemoveAt(0);
		}
		return routes[routeIndex];
	}

	/// <summary>
	/// usableSingle marks only the route itself, while relationalRoute marks every route in its
	/// bitmask, whatever their usableSingle setting.
	/// </summary>
	private void SetUsingRouteFlag(Castle.Route route, bool isUsing)
	{
		if (route.usableSingle)
		{
			route.isUsing = isUsing;
		}
		if (route.relationalRoute > 0)
		{
			int i = 0;
			int routeBit = 1;
			while (i < this.castle.routes.Length)
			{
				if ((routeBit & route.relationalRoute) != 0)
				{
					this.castle.routes[i].isUsing = isUsing;
				}
				i++;
				routeBit += routeBit;
			}
		}
	}

	/// <summary>
	/// Returns -1 for an empty mask, or when every masked route is single-use and busy. For mask
	/// 1011 with route 1 busy, the candidates are {0, 3}, each picked with equal chance.
	/// </summary>
	private int _GetRandomRouteIndex(int mask)
	{
		if (mask == 0)
		{
			return -1;
		}
		int candidateCount = 0;
		int i = 0;
		int routeBit = 1;
		while (i < this.castle.routes.Length)
		{
			if ((routeBit & mask) != 0)
			{
				if (!this.castle.routes[i].usableSingle || !this.castle.routes[i].isUsing)
				{
					CharacterState_Decoparts_Castle.candidate[candidateCount++] = i;
				}
			}
			i++;
			routeBit += routeBit;
		}
		if (candidateCount == 0)
		{
			return -1;
		}
		int randomIndex = UnityEngine.Random.Range(0, candidateCount);
		return CharacterState_Decoparts_Castle.candidate[randomIndex];
	}
}
