/*
 * A character bouncing on a trampoline decoration. DecopartsRoutine leaps onto the trampoline
 * along a Bezier arc and bounces 4 to 9 times. Each bounce is a spring simulation that also
 * squashes the trampoline's scale. It then leaps off to a random exit point. Position, shadow
 * offset and velocity are kept in fields so that OnDecopartsMoving can put the character, shadow
 * and trampoline scale back if the decoration is moved mid-routine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiTrampoline : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FunassyiTrampoline(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiTrampoline)
	{
	}

	/// <summary>
	/// Used is a static field, so it is shared by every instance.
	/// </summary>
	static CharacterState_Decoparts_FunassyiTrampoline()
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null)
		{
			((FunassyiTrampoline)this.decoparts).Finish();
		}
		return;
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Returns the character to where it stood before the first jump. The trampoline's squash
		// is undone here as well.
		this.SetPosition(this.beginPosition);
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
		}
		if (this.shadow != null)
		{
			this.shadow.localPosition = this.shadowLocalPosition;
		}
		base.RestoreShadow();
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (FunassyiTrampoline.RoutineParam)param_;
		// The trampoline's jump position and exit points are given relative to its local position.
		Vector3 basePosition = this.decoparts.transform.localPosition;
		this.beginPosition = this.GetPosition();
		this.trampoline = (FunassyiTrampoline)this.decoparts;
		this.charaTransform = this.character.transform;
		// The shadow is a child named "Shadow". The bounce code moves it opposite to the character
		// so it stays on the ground.
		this.shadow = this.character.transform.Find("Shadow");
		base.animeManager.SetActiveShadow(false);
		this.jumpPosition = basePosition + this.routineParam.jumpPosition;
		this.shadowLocalPosition = this.shadow.localPosition;
		base.RunAsyncAndBlockedResume(this._FirstJump(), null, null);
		yield return null;
		// The bounce offsets are measured from where the first jump landed. positionY and velocity
		// start at zero.
		this.basePositon = this.GetPosition();
		this.positionY = 0f;
		this.velocity = 0f;
		this.character.SetFront();
		this.playing = true;
		this.trampoline.Jumping = true;
		// Random.Range with integer arguments excludes its upper bound, so this gives 4 to 9
		// bounces.
		for (int jumpCount = UnityEngine.Random.Range(4, 10); jumpCount > 0 && !base.RequestingAbort(); jumpCount--)
		{
			base.RunAsyncAndBlockedResume(this._Jump(), null, null);
			yield return null;
		}
		this.playing = false;
		this.decoparts.transform.localScale = new Vector3(1f, 1f, 1f);
		Vector3 exitPoint = basePosition + this.routineParam.exitPoint[UnityEngine.Random.Range(0, this.routineParam.exitPoint.Length)];
		base.RunAsyncAndBlockedResume(this._LastJump(exitPoint), null, null);
		yield return null;
		base.animeManager.SetActiveShadow(true);
		this.trampoline.Jumping = false;
		// The static Used flag is only set outside the friend island.
		if (!FriendIslandController.In())
		{
			CharacterState_Decoparts_FunassyiTrampoline.Used = true;
		}
		if (!base.RequestingAbort())
		{
			this.GladAndQuit();
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Runs one bounce of a spring model. Each frame is split into 16 substeps using the deltaTime
	/// captured at the start. For example, dt = 1/60 gives substeps of about 0.00104 s. param2 and
	/// param3 are each scaled by a random 0.9 to 1.1 per bounce.
	/// </summary>
	protected IEnumerator _Jump()
	{
		this.trampoline.PlaySE();
		bool quit1 = false;
		bool quit2 = false;
		float param2 = this.trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = this.trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
		float dt = Time.deltaTime;
		for (;;)
		{
			int partition = 16;
			float dt2 = dt / partition;
			for (int i = 0; i < partition; i++)
			{
				// When positionY is above zero, velocity changes by param1. When it is at or below
				// zero and still moving down, param1 and a term proportional to positionY apply.
				// When it is moving back up, param3 applies instead.
				if (this.positionY > 0f)
				{
					this.velocity += this.trampoline.param1 * dt2;
					quit1 = true;
					// quit1 records that the character was in the air. quit2 records that it was
					// pushed back up after that. The bounce ends on the first airborne substep
					// after both are set.
					if (quit2)
					{
						yield break;
					}
				}
				else if (this.velocity <= 0f)
				{
					this.velocity += (this.trampoline.param1 + this.positionY * param2) * dt2;
				}
				else
				{
					this.velocity += param3 * dt2;
					if (quit1)
					{
						quit2 = true;
					}
				}
				this.positionY += this.velocity * dt2;
			}
			Vector3 jump = Character.JumpVector;
			if (this.positionY > 0f)
			{
				this.decoparts.transform.localScale = Vector3.one;
			}
			else
			{
				// While pressed into the surface, the trampoline is squashed in proportion to
				// positionY / param4, capped by param5. Width follows the same ratio scaled by
				// param6. The z part of the jump vector is dropped.
				float r = Mathf.Min(this.positionY / this.trampoline.param4, this.trampoline.param5);
				this.decoparts.transform.localScale = new Vector3(1f - r * this.trampoline.param6, 1f - r, 1f);
				jump.z = 0f;
			}
			Vector3 pos = jump * this.positionY;
			this.SetPosition(pos + this.basePositon);
			// The shadow's local position is offset by minus the jump so that it stays put while
			// the character moves.
			this.shadow.localPosition = this.shadowLocalPosition - pos;
			yield return null;
		}
	}

	private void _ResetShadowParam(Vector3 target)
	{
		// The shadow's start and end are world positions. The end is shifted by the character's
		// local displacement toward the target.
		this.shadowBeginPositon = this.character.transform.position + this.shadowLocalPosition;
		this.shadowEndPosition = this.character.transform.position + (target - this.charaTransform.localPosition) + this.shadowLocalPosition;
		return;
	}

	private void _ShadowLeap(float a)
	{
		this.shadow.position = Vector3.Lerp(this.shadowBeginPositon, this.shadowEndPosition, a);
		return;
	}

	private IEnumerator _FirstJump()
	{
		Vector3 fromPosition = this.charaTransform.localPosition;
		this.character.Direction = this.character.GetDirectionByVector(this._GetCenter() - fromPosition);
		base.animeManager.PlayLoop(CharaAnime.Jump1, true);
		yield return null;
		base.RunAsyncAndBlockedResume(this._Jump(fromPosition, this.jumpPosition), null, null);
		yield return null;
		yield break;
	}

	private Vector3 _GetCenter()
	{
		// The aim point for picking a facing direction is one unit above the trampoline.
		return this.decoparts.transform.localPosition + Vector3.up * 1f;
	}

	private IEnumerator _LastJump(Vector3 target)
	{
		this.character.Direction = this.character.GetDirectionByVector(target - this._GetCenter());
		base.RunAsyncAndBlockedResume(this._Jump(this.jumpPosition, target), null, null);
		yield return null;
		base.animeManager.PlayLoop(CharaAnime.Jump3, true);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Moves the character along a quadratic Bezier whose control point is the midpoint raised by
	/// the character's jump height. The flight lasts exactly as long as the jump animation. The
	/// shadow is interpolated over the same fraction.
	/// </summary>
	private IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		this._ResetShadowParam(target);
		base.animeManager.PlayLoop(CharaAnime.FunassyiJumpNyankoSequence, true);
		float time = base.animeManager.GetAnimeLength(CharaAnime.FunassyiJumpNyankoSequence);
		Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * base.character.JumpHeight, target);
		for (float t = 0f; t <= time; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01(t / time);
			this.charaTransform.localPosition = bezier.GetPointAtTime(a);
			this.shadow.position = Vector3.Lerp(this.shadowBeginPositon, this.shadowEndPosition, a);
			yield return null;
		}
		// Snaps to the end point because the last frame's t can stop short of the full time.
		this.shadow.localPosition = this.shadowLocalPosition;
		this.charaTransform.localPosition = target;
		yield break;
	}

	public static bool Used;

	private FunassyiTrampoline.RoutineParam routineParam;

	private Transform charaTransform;

	private Transform shadow;

	private Vector3 shadowLocalPosition;

	private FunassyiTrampoline trampoline;

	private Vector3 shadowBeginPositon;

	private Vector3 shadowEndPosition;

	private float velocity;

	private Vector3 jumpPosition = Vector3.zero;

	private float positionY;

	private Vector3 beginPosition = Vector3.zero;

	private Vector3 basePositon = Vector3.zero;
}
