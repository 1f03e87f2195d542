/*
 * A pair of characters riding a gacha balloon decoration. Each character waits at the jump point
 * for a partner, which the balloon tracks per RoutineParam. Once paired, it jumps onto the ride
 * point and rides up with the balloon animation for 20 seconds. It then flies off and floats back
 * down under a balloon. OnFinished and OnDecopartsMoving both release the character's claim on the
 * balloon and reset it, so that an interrupted ride does not leave the balloon assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_GachaMukBalloon : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_GachaMukBalloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_GachaMukBalloon)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Nothing was assigned on the balloon until DecopartsRoutine has set both bal and param.
		if (this.bal != null && this.param != null)
		{
			this.bal.ShowBalloon(this.param, false);
			this.bal.Release(this, this.param);
			this.bal.Finish(this.param);
		}
		base.RestoreShadow();
		return;
	}

	private CharacterState_Decoparts_GachaMukBalloon _GetPartner()
	{
		return this.bal.GetPartner(this.param);
	}

	private IEnumerator _Wait()
	{
		base.animeManager.PlayLoop(CharaAnime.Wait, false);
		float actionTimer = 0f;
		// Waits until a partner appears, an abort is requested, or bal.maxWaitTime runs out.
		float limit = this.bal.maxWaitTime;
		while (this._GetPartner() == null && !base.RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			// actionTimer starts at 0, so the first action fires on the very first frame.
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (actionTimer < 0f)
				{
					// If no character is heading to the decoration, a free cat is called over.
					// Otherwise the limit shrinks by half the timer's overshoot: an actionTimer of
					// -0.02 takes 0.01 s off the limit.
					if (this.decoparts.GetGotoDecopartsChara() == 0)
					{
						this.character.GotoFreeCatToDecoparts(this.objManager, false, new int?(1));
					}
					else
					{
						limit += actionTimer * 0.5f;
					}
					Character.DIRECTION beforeDirection = this.character.Direction;
					this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					this.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
					actionTimer = this.bal.waitActionInterval;
					if (this.character.Direction != beforeDirection)
					{
						base.animeManager.UpdateImage();
					}
				}
			}
			yield return null;
		}
		if (this._GetPartner() == null)
		{
			this.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.param = (GachaMukBalloon.RoutineParam)param_;
		this.bal = (GachaMukBalloon)this.decoparts;
		this.playing = true;
		this.defaultPosition = this.GetPosition();
		Animation balloonAnimation = this.param.balloonAnimation;
		Transform balloonObjects = this.param.balloonObjects;
		// If the balloon animation is already playing, the ride is taken, and the character just
		// shows disappointment and walks back.
		if (!balloonAnimation.IsPlaying("BalloonAnimation") && !base.RequestingAbort())
		{
			exSprite balSprite = this.bal.GetComponent<exSprite>();
			this.KeepGotoNoNormalize(this.param.jumpPoint);
			yield return null;
			this.bal.Assign(this, this.param);
			base.RunAsyncAndBlockedResume(this._Wait(), null, null);
			yield return null;
			if (!base.RequestingAbort())
			{
				this.character.SetFront();
				this.SetLookDirection(this.decoparts.GetCenter());
				this.PlayJumpMotionAsync(this.param.ridePoint, CharacterState_DecopartsBase.DEFAULT_JUMP_SPEED, CharacterState_DecopartsBase.DEFAULT_JUMP_HEIGHT, null);
				yield return null;
				this.SetPosition(this.param.ridePoint);
				this.PlayLoop(CharaAnime.Wait);
				balloonAnimation.Play("BalloonAnimation");
				Vector3 charadefaultPosition = this.GetPosition();
				float actionTimer = 0f;
				float gladTimer = 20f;
				float seTime = 10f;
				// For 20 seconds the character follows the balloon's height, offset by
				// charaOffset. The height is clamped between the ride point and 3 units above the
				// balloon objects.
				while (gladTimer > 0f)
				{
					Vector3 newPosition = new Vector3(charadefaultPosition.x, Mathf.Clamp(balloonObjects.position.y + this.param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3f), charadefaultPosition.z);
					if (balSprite != null)
					{
						balSprite.offset = new Vector2(0f, balloonObjects.localPosition.y + 1f);
					}
					this.SetPosition(newPosition);
					float dt = Time.deltaTime;
					actionTimer -= dt;
					gladTimer -= dt;
					seTime -= dt;
					// The sound fires at 10 seconds and then resets to 30. Because the ride lasts
					// only 20 seconds, it plays once per ride.
					if (seTime <= 0f)
					{
						this.bal.PlayOnTopSE();
						this.bal.SetOnTop(true);
						seTime = 30f;
					}
					if (actionTimer < 0f)
					{
						Character.DIRECTION beforeDirection = this.character.Direction;
						this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
						this.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
						actionTimer = this.bal.waitActionInterval + 1f;
						if (this.character.Direction != beforeDirection)
						{
							base.animeManager.UpdateImage();
						}
					}
					yield return null;
				}
				this.HideShadow();
				// Flies to 3.9 units above the jump point through a control point 1 unit above the
				// midpoint.
				Vector3 endPos = this.param.jumpPoint + Vector3.up * 3.9f;
				this.bal.PlayFlySE();
				this.SetLookDirection(endPos);
				base.RunAsyncAndBlockedResume(this._PlayJumpMotion(this.GetPosition(), (this.GetPosition() + endPos) * 0.5f + Vector3.up * 1f, endPos, CharacterState_DecopartsBase.DEFAULT_JUMP_SPEED), null, null);
				yield return null;
			}
			// The float-down runs whether or not the ride happened. It takes 3 seconds and ends 1
			// unit below the jump point, with the balloon shown and positioned at the character
			// each frame.
			float t = 0f;
			float flyTime = 3f;
			Vector3 _from = this.GetPosition() + Vector3.down * 1f;
			Vector3 _to = this.param.jumpPoint + Vector3.down * 1f;
			this.bal.ShowBalloon(this.param, true);
			this.bal.SetBalloonLR(this.param, _from.x > this.bal.transform.position.x);
			this.PlayLoop(CharaAnime.Balloon);
			while (t < flyTime)
			{
				this.SetPosition(Vector3.Lerp(_from, _to, t / flyTime));
				this.bal.SetBalloon(this.param, this.GetPosition());
				yield return null;
				t += Time.deltaTime;
			}
			this.RestoreShadow();
			// Lands at the jump point itself, 1 unit above the end of the float.
			this.SetPosition(_to + Vector3.up * 1f);
			this.bal.ShowBalloon(this.param, false);
			this.PlayAnimeAsync(CharaAnime.Glad, 4, false);
			yield return null;
			this.PlayLoop(CharaAnime.Wait);
			// Keeps facing the balloon until its animation finishes, then puts the lid back and
			// walks to the entry point.
			while (balloonAnimation.IsPlaying("BalloonAnimation"))
			{
				if (balSprite != null)
				{
					balSprite.offset = new Vector2(0f, balloonObjects.localPosition.y + 1f);
				}
				this.SetLookDirection(balloonObjects.transform.position);
				yield return null;
			}
			this.playing = false;
			if (this.bal != null)
			{
				this.bal.LidSetDefault();
			}
			this.GotoWalkLinerNoNormalize(this.param.entryPoint, null, 1.5f);
			yield return null;
		}
		else
		{
			this.playing = false;
			this.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
			this.GotoWalkLinerNoNormalize(this.param.entryPoint, null, 1f);
			yield return null;
		}
		yield break;
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The base move handling runs first. Then this character's claim on the balloon is
		// released and the balloon is reset.
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		if (this.bal != null)
		{
			this.bal.Release(this, this.param);
			this.bal.Finish(this.param);
			this.bal.LidSetDefault();
		}
		base.RestoreShadow();
		yield return null;
		yield break;
	}

	private IEnumerator _PlayJumpMotion(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
	{
		Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);
		this.PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;
		base.animeManager.PlayLoop(CharaAnime.Jump2, false);
		// The duration comes from the path length divided by the speed. For example, a length of 6
		// at speed 3 takes 2 seconds.
		float time = path.GetLength() / moveSpeed;
		float invTime = 1f / time;
		float t = 0f;
		while (t < time)
		{
			float a = Mathf.Clamp01(t * invTime);
			this.SetPosition(path.GetPointAtTime(a));
			t += Time.deltaTime;
			yield return null;
		}
		// Snaps to the end point because the last frame can stop short of it.
		this.SetPosition(toPosition);
		yield break;
	}

	private Vector3 defaultPosition = Vector3.zero;

	private GachaMukBalloon bal;

	private GachaMukBalloon.RoutineParam param;
}
