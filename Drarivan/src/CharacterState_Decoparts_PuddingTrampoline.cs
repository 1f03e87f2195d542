/*
 * Drives a character through a trampoline ride: a curved hop onto the trampoline, a random number
 * of spring-simulated bounces in place, then a curved hop off to a randomly chosen entry point,
 * with a glad reaction unless an abort is pending. DecopartsRoutine sequences these phases and
 * fills the shared fields that the hop and bounce coroutines read, so it must run before them.
 * positionY and velocity live in fields, so each bounce continues from the previous one.
 * OnDecopartsMoving and OnFinished undo the position, shadow and squash changes.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PuddingTrampoline : CharacterState_DecopartsBase {

	PuddingTrampoline.RoutineParam routineParam;
	/// <summary>
	/// Landing spot on the trampoline, the part's local position plus the routine's jumpPosition
	/// offset; the first hop ends here and the last hop starts here.
	/// </summary>
	Vector3 jumpPosition = Vector3.zero;

	Transform charaTransform;
	Transform shadow;
	Vector3 shadowLocalPosition;
	PuddingTrampoline trampoline;

	Vector3 beginPosition = Vector3.zero;
	/// <summary>
	/// Character position after the first hop lands; each bounce offsets the character from here.
	/// This differs from the local basePosition in DecopartsRoutine, which is the part's own
	/// position.
	/// </summary>
	Vector3 basePositon = Vector3.zero;

	public CharacterState_Decoparts_PuddingTrampoline(Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base(chara, anime, CharacterState.Decoparts_PuddingTrampoline)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null)
		{
			((PuddingTrampoline)decoparts).childObject.transform.localScale = Vector3.one;
			((PuddingTrampoline)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Returns the character to where the ride began and clears leftover squash and shadow
		// offset before the base handling runs.
		SetPosition(beginPosition);
		if(decoparts != null && trampoline != null )
		{
			trampoline.childObject.transform.localScale = Vector3.one;

		}
		if(shadow != null)
		{
			shadow.localPosition = shadowLocalPosition;
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}


	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (PuddingTrampoline.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		beginPosition = GetPosition();

		trampoline = (PuddingTrampoline)decoparts;
		charaTransform = character.transform;
		shadow = character.transform.Find("Shadow");
		jumpPosition = basePosition + routineParam.jumpPosition;
		// The character needs a child named Shadow; its resting offset is restored after each hop
		// and anchors the bounce offsets.
		shadowLocalPosition = shadow.localPosition;

		RunAsyncAndBlockedResume(_FirstJump());

		yield return null;

		basePositon = GetPosition();

		positionY = 0.0f;
		velocity = 0.0f;

		character.SetFront();
		playing = true;

		trampoline.Jumping = true;


		// Integer Random.Range excludes the maximum, so 4 to 9 bounces run, fewer if an abort is
		// requested.
		for(int jumpCount = Random.Range(4, 10) ; jumpCount > 0 && !RequestingAbort() ; jumpCount--)
		{
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
		}
		playing = false;


		decoparts.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Any entryPoint index can be picked, so the array needs at least one element.
		RunAsyncAndBlockedResume(_LastJump(
			basePosition + routineParam.entryPoint[ Random.Range(0, routineParam.entryPoint.Length)]
		));

		yield return null;

		trampoline.Jumping = false;

		if(!FriendIslandController.In())
		{
			// Used is static and so shared by every instance; it stays unset while
			// FriendIslandController.In() is true.
			Used = true;
		}

		if(!RequestingAbort())
		{
			GladAndQuit();
			yield return null;
		}
	}

	public static bool Used = false;

	float velocity = 0.0f;
	float positionY = 0.0f;

	protected IEnumerator _Jump()
	{
		bool quit1 = false;
		bool quit2 = false;
		float param2 = trampoline.param2 * Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * Random.Range(0.9f, 1.1f);
		
		// The delta is read once and reused for every frame of this bounce, split into 16
		// substeps; at 0.016 s each substep is 0.001 s.
		float dt = Time.deltaTime;
		while(true)
		{
			int partition = 16;
			float dt2 = dt / partition;
			for(int i = 0 ; i < partition ; i++){
				
				if(positionY>0)
				{
					velocity += trampoline.param1 * dt2;
					quit1 = true;
					if(quit2)
					{
						yield break;
					}
				}
				else
				{
					// In contact while falling or at rest, the term positionY times param2 is
					// added to param1, so the push changes with depth; once moving up, param3
					// applies and, if the character was airborne earlier in this bounce, quit2 is
					// set so the bounce ends at the next airborne substep.
					if(velocity <= 0.0f)
					{
						velocity += ( trampoline.param1 + positionY * param2 ) * dt2;
					}
					else
					{
						velocity += param3 * dt2;
						if(quit1)
						{
							quit2 = true;
						}
					}
				}
				positionY += velocity * dt2;
			}
			
			Vector3 jump = Character.JumpVector;
			
			if(positionY>0.0f)
			{
				trampoline.childObject.transform.localScale = Vector3.one;
			}
			else
			{
				// r is positionY/param4 capped at param5: 0.3 capped at 0.2 gives r 0.2 and a Y
				// scale of 0.8.
				float r = Mathf.Min(positionY/trampoline.param4, trampoline.param5);
				trampoline.childObject.transform.localScale = new Vector3(1.0f-r*trampoline.param6, 1.0f-r, 1.0f);
				
				jump.z = 0;
			}
			
			Vector3 pos = jump * positionY;
			SetPosition(pos + basePositon);
			// The shadow, a child of the character, gets the opposite offset.
			shadow.localPosition = shadowLocalPosition - pos;
			yield return null;
		}
	}

	Vector3 shadowBeginPositon;
	Vector3 shadowEndPosition;

	void _ResetShadowParam(Vector3 target)
	{
		// The end point adds the hop's local displacement to the current world position, so the
		// straight shadow path follows the hop's ground track.
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition = character.transform.position 
							+ (target - charaTransform.localPosition) 
							+ shadowLocalPosition;
	}
	void _ShadowLeap(float a)
	{
		shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
	}

	IEnumerator _FirstJump()
	{
		Vector3 fromPosition = charaTransform.localPosition;
		character.Direction = character.GetDirectionByVector(_GetCenter() - fromPosition);

		animeManager.PlayLoop(CharaAnime.Jump1, true);
		yield return null;

		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));

		yield return null;
	}

	Vector3 _GetCenter()
	{
		return decoparts.transform.localPosition + Vector3.up;
	}
	IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - _GetCenter());

		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));

		yield return null;
		animeManager.PlayLoop(CharaAnime.Jump3, true);
		yield return null;
	}


	IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);

		animeManager.PlayLoop(CharaAnime.Jump2, false);
		
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		
		// The control point is the midpoint raised by JumpVector times JumpHeight; the hop lasts
		// the Jump2 animation's length.
		Bezier2 bezier = new Bezier2(from, (from+target)*0.5f + Character.JumpVector * character.JumpHeight, target);
		
		for( float t = 0.0f ; t <= time ; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01(t / time);
			charaTransform.localPosition = bezier.GetPointAtTime(a);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
			yield return null;
		}
		// The last frame's t usually falls short of time, so both are snapped to their exact end
		// values.
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

}
