/// <summary>
/// Drives a cat on the big cat statue: ride, sleep or tail play, each leaving after a random 10 to
/// 15 seconds.
/// </summary>
public class CharacterState_Decoparts_Cat17BigCat : CharacterState_DecopartsBase
{
	private Cat17BigCat nyankoStatue;

	private Cat17BigCat.RoutineParam routineParam;

	private Cat17BigCat.RouteParam routeParam;

	/// <summary>
	/// NUM stands for no action chosen yet.
	/// </summary>
	private Cat17BigCat.ActionType actionType = Cat17BigCat.ActionType.NUM;

	/// <summary>
	/// RestoreShadow runs here as well as inside RideRoutine, so a state that ends between
	/// RideRoutine's HideShadow and its own RestoreShadow still reaches a restore.
	/// </summary>
	public override void OnFinished()
	{
		base.RestoreShadow();
		// routineParam is null if the routine never started, so Finish is called only when there
		// is a use to release.
		if (this.decoparts != null && this.routineParam != null)
		{
			((Cat17BigCat)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	public CharacterState_Decoparts_Cat17BigCat(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Cat17BigCat)
	{
	}

	/// <summary>
	/// The shadow is restored first, then the statue transform is reset, and only after both does
	/// the base departure sequence start.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		base.RestoreShadow();
		if (this.decoparts != null)
		{
			// Resets the statue's scale and rotation, which its animations may have changed,
			// before the cat leaves.
			this.decoparts.transform.localScale = UnityEngine.Vector3.one;
			this.decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
		}
		// The base departure is handed to RunAsyncAndBlockedResume after the reset, so it starts
		// with the statue at unit scale and zero rotation.
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Cat17BigCat.RoutineParam)param_;
		// nyankoStatue is read from the decoparts object here and is used only by the sub-routines
		// for IsTurned and TailAnim, so it must be set before the switch below.
		this.nyankoStatue = this.decoparts.GetComponent<Cat17BigCat>();
		// Only RIDE, SLEEP and TAIL start a sub-routine. Any other actionType value, such as NUM,
		// falls through the switch and ends the routine at once.
		switch (this.routineParam.actionType)
		{
		case Cat17BigCat.ActionType.RIDE:
			base.RunAsyncAndBlockedResume(this.RideRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case Cat17BigCat.ActionType.SLEEP:
			base.RunAsyncAndBlockedResume(this.SleepRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case Cat17BigCat.ActionType.TAIL:
			base.RunAsyncAndBlockedResume(this.TailRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		}
		yield break;
	}

	/// <summary>
	/// path[0] is the spot beside the statue and path[1] is the ride point. The cat runs to
	/// entryPoint, then to path[0], jumps up to path[1], sits, then jumps back down to path[0].
	/// </summary>
	private System.Collections.IEnumerator RideRoutine(Cat17BigCat.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		// The cat faces the statue; facing is mirrored when the statue is turned.
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		// A pause of 1.5 to 2 seconds before the jump, counted down by each frame's deltaTime.
		float timeWait = UnityEngine.Random.Range(1.5f, 2f);
		while (timeWait > 0f)
		{
			timeWait -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		// The jump lands on path[1], the same point the cat later stands back up to.
		base.PlayJumpMotionAsync(this.TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		this.HideShadow();
		// Sits 0.4 units below the ride point so the cat appears seated on the statue, and returns
		// to path[1] on standing.
		this.PlayAnimeAndMoveAsync(CharaAnime.Sit, this.TransformPoint(param.param.path[1] - UnityEngine.Vector3.up * 0.4f), -1f);
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.Sit, false);
		timeWait = UnityEngine.Random.Range(1f, 2f);
		float randomTime = UnityEngine.Random.Range(10f, 15f);
		// Sit phase lasts 10 to 15 seconds, with a shake every 1 to 2 seconds.
		while (randomTime > 0f)
		{
			randomTime -= UnityEngine.Time.deltaTime;
			timeWait -= UnityEngine.Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = UnityEngine.Random.Range(1f, 2f);
				// Each pass subtracts only one frame's deltaTime, but a shake pass yields an extra
				// time without subtracting it. The sit phase therefore runs longer than randomTime
				// by the time the shakes take.
				this.PlayAnimeAsync(CharaAnime.SitShake, 3, false);
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			yield return null;
		}
		this.PlayAnimeAndMoveAsync(CharaAnime.Situp, this.TransformPoint(param.param.path[1]), -1f);
		yield return null;
		this.RestoreShadow();
		this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;
		// Facing is reversed from the approach so the cat jumps away from the statue, back to
		// path[0].
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		base.PlayJumpMotionAsync(this.TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		// A fixed half-second standing pause ends the ride.
		float timeWait2 = 0.5f;
		while (timeWait2 > 0f)
		{
			timeWait2 -= UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Unlike RideRoutine, the second move takes param.param.path whole rather than path[0]. Here
	/// the cat reaches the sleeping spot without a jump, and its shadow is never hidden.
	/// </summary>
	private System.Collections.IEnumerator SleepRoutine(Cat17BigCat.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true, 1f, false);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		// The cat is lowered 0.4 units below path[1], the same offset the ride uses.
		this.PlayAnimeAndMoveAsync(CharaAnime.Sit, this.TransformPoint(param.param.path[1] - UnityEngine.Vector3.up * 0.4f), -1f);
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
		float timeWait = UnityEngine.Random.Range(1f, 2f);
		float randomTime = UnityEngine.Random.Range(10f, 15f);
		while (randomTime > 0f)
		{
			randomTime -= UnityEngine.Time.deltaTime;
			timeWait -= UnityEngine.Time.deltaTime;
			if (timeWait <= 0f)
			{
				// The first wake-up comes after 1 to 2 seconds, and each later one comes 3 to 6
				// seconds after the previous one.
				timeWait = UnityEngine.Random.Range(3f, 6f);
				// Range(0, 100) <= 50 covers 51 of 100 values, a slight bias toward opening the
				// eyes.
				if (UnityEngine.Random.Range(0, 100) <= 50)
				{
					// The open-eye loop is held for one second of deltaTime before the sleeping
					// loop resumes. Those seconds are not taken off randomTime.
					this.animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
					float remaining = 1f;
					while (remaining > 0f)
					{
						remaining -= UnityEngine.Time.deltaTime;
						yield return null;
					}
				}
				else
				{
					this.PlayAnimeAsync(CharaAnime.CatPlay, false);
					yield return null;
				}
				this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			}
			yield return null;
		}
		// The cat stands back up to path[1] and then runs to path[0], so the sleep ends beside the
		// statue.
		this.PlayAnimeAndMoveAsync(CharaAnime.Situp, this.TransformPoint(param.param.path[1]), -1f);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		yield break;
	}

	/// <summary>
	/// The cat runs to entryPoint, then along param.param.path, and plays beside the tail. The
	/// routine has no exit move, so it ends wherever the cat stands.
	/// </summary>
	private System.Collections.IEnumerator TailRoutine(Cat17BigCat.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true, 1f, false);
		yield return null;
		// For tail play the cat faces the opposite way to riding and sleeping.
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		// Tail flicks come every 2 to 3 seconds within the 10 to 15 second phase.
		float timeWait = UnityEngine.Random.Range(2f, 3f);
		float randomTime = UnityEngine.Random.Range(10f, 15f);
		while (randomTime > 0f)
		{
			randomTime -= UnityEngine.Time.deltaTime;
			timeWait -= UnityEngine.Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = UnityEngine.Random.Range(2f, 3f);
				// Waits half a second after the tail moves before the cat reacts.
				this.nyankoStatue.TailAnim();
				float remaining = 0.5f;
				while (remaining > 0f)
				{
					remaining -= UnityEngine.Time.deltaTime;
					yield return null;
				}
				// The same 51-of-100 split as in SleepRoutine picks Glad slightly more often than
				// ToyWorkShopFront.
				if (UnityEngine.Random.Range(0, 100) <= 50)
				{
					this.PlayAnimeAsync(CharaAnime.Glad, false);
				}
				else
				{
					this.PlayAnimeAsync(CharaAnime.ToyWorkShopFront, false);
				}
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
			}
			yield return null;
		}
		// Unlike RideRoutine and SleepRoutine, the cat does not move back to path[0] before the
		// routine ends.
		yield break;
	}
}
