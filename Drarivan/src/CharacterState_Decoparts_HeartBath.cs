/*
 * A character uses a bath decoration in one seat. It makes two arcing jumps (entry to stair, stair
 * to a point just above the seat) and then lands with a heart effect, two ripple objects and a
 * ripple sound. It sits for a fixed time, jumps out to the exit point, releases the seat and walks
 * off. DecopartsRoutine records the starting position and seat index that OnFinished and
 * OnDecopartsMoving later use to walk back and release the same seat. The shadow stays hidden from
 * the start of the routine until it is restored on one of the exit paths.
 */
using UnityEngine;
using System.Collections;
public class CharacterState_Decoparts_HeartBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Where the character stood when the routine began; OnFinished walks the character back here.
	/// </summary>
	Vector3 m_DefaultPosition = Vector3.zero;
	/// <summary>
	/// Seat index passed to HeartBath.Finish. It is -1 until DecopartsRoutine runs, and seat 2 gets
	/// its own facing rules.
	/// </summary>
	int m_SitIndex = -1;
	public CharacterState_Decoparts_HeartBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_HeartBath)
	{
    }

	public override void OnFinished()
	{
		// Queues the walk back before base cleanup, then frees the seat if the decoration still
		// exists.
		GotoWalkLiner(m_DefaultPosition);
		base.OnFinished();
		if( decoparts )
		{
			((HeartBath)decoparts).Finish(m_SitIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// Interrupted mid-bath: clear the playing flag, bring the shadow back and free the seat.
		playing = false;
		animeManager.SetActiveShadow(true);
		if( decoparts )
		{
			((HeartBath)decoparts).Finish(m_SitIndex);
		}
		yield return null;
		yield break;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		HeartBath.RoutineParam param = (HeartBath.RoutineParam)param_;
		m_SitIndex = param.index;
		HeartBath pool = (HeartBath)decoparts;
		m_DefaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint ;
		Vector3 stairPosition = decoparts.transform.localPosition + param.stairPoint ;
		// Landing point 0.6 units above the seat, so the final hop lands above the water before
		// settling into stayPosition.
		Vector3 jumpPosition = decoparts.transform.localPosition + param.sitPoint + new Vector3(0, 0.6f, 0) ;
		Vector3 stayPosition = decoparts.transform.localPosition + param.sitPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + param.exitPoint ;
		Vector3 ripplePosition = decoparts.transform.localPosition + param.ripplePoint ;
		Vector3 ripplePosition1 = decoparts.transform.localPosition + param.ripplePoint1 ;
		GameObject rippleeffect = param.ripple;

		playing = true;
		animeManager.SetActiveShadow(false);

		// Quadratic arc whose control point is the midpoint raised by twice JumpVector, giving a
		// hop peaking between entry and stair.
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + stairPosition) * 0.5f + Character.JumpVector * 2.0f, stairPosition);
		Character.DIRECTION EntryDirection = (0 | (entryPosition.x < stairPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front);
		character.Direction = EntryDirection;
		animeManager.Play(CharaAnime.Jump1); while( animeManager.IsPlaying() ) yield return null;
		animeManager.Play(CharaAnime.Jump2); float time = animeManager.GetAnimeLength(CharaAnime.Jump2); float t = 0;
		{
			while( animeManager.IsPlaying() )
			{
				// Normalised progress along the arc. For example, with a 0.5 s Jump2 clip and t =
				// 0.25, a = 0.5 is the arc's middle. The clamp pins a at 1 if the clip runs longer
				// than its reported length.
				float a = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(a));
				t += Time.deltaTime;
				yield return null;
			}			
		}

		bezier = new Bezier2(stairPosition, (stairPosition + jumpPosition) * 0.5f + Character.JumpVector * 2.0f, jumpPosition);
		animeManager.Play(CharaAnime.Jump1); while( animeManager.IsPlaying() ) yield return null;
		animeManager.Play(CharaAnime.Jump2); time = animeManager.GetAnimeLength(CharaAnime.Jump2); t = 0;
		{
			while( animeManager.IsPlaying() )
			{
				float a = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(a));
				t += Time.deltaTime;
				yield return null;
			}
			
		}

		pool.CreateHeartEffect(character.transform.localPosition + new Vector3(0, 2, -1));
		GameObject ripple= Object.Instantiate(rippleeffect);
		GameObject ripple1 = Object.Instantiate(rippleeffect);
		ripple.SetParent(decoparts.transform);
		ripple1.SetParent(decoparts.transform);
		ripple.transform.position = ripplePosition;
		ripple1.transform.position = ripplePosition1;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
		// Snap onto the landing point in case the last frame of the arc stopped short of it.
		SetPosition(jumpPosition);
		animeManager.Play(CharaAnime.Jump3); while( animeManager.IsPlaying() ) yield return null;
		playing = true;
		//温泉にはいる
		Character.DIRECTION SitDirection = Character.DIRECTION.Left;
		// Seat 2 faces away from the entry side, and other seats face back toward it. For example,
		// with entry.x < jump.x, seat 2 faces Right and the rest face Left.
		if(m_SitIndex == 2)
			SitDirection = (0 | (entryPosition.x < jumpPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | 0);
		else
			SitDirection = (0 | (entryPosition.x < jumpPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 0);
		character.Direction = SitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		character.transform.position = stayPosition;

		float sitt = 0f;
		// Fixed 30-second soak. Position is re-applied every frame so the sit animation cannot
		// drift the character.
		float sittime = 30;
		while(sitt < sittime)
		{
			sitt += Time.deltaTime;
			SetPosition(stayPosition);
			yield return null;
		}
		animeManager.PlayLoop (CharaAnime.Sit);
		yield return null;
		// Seat 2 turns to the opposite side before standing up.
		if(m_SitIndex == 2)
			character.Direction = (0 | (entryPosition.x < jumpPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 0);

		// Raised back to the hop height so the exit arc starts from jumpPosition.
		SetPosition (stayPosition + new Vector3 (0, 0.6f, 0));
		animeManager.Play(CharaAnime.Situp);
		yield return null;
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;
		playing = false;
		yield return null;
		
		Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2.0f, exitPosition);
		animeManager.Play(CharaAnime.Jump1); while( animeManager.IsPlaying() ) yield return null;
		animeManager.Play(CharaAnime.Jump2); time = animeManager.GetAnimeLength(CharaAnime.Jump2); t = 0;
		while( animeManager.IsPlaying() )
		{
			float a = Mathf.Clamp01(t / time);
			SetPosition(bezier_a.GetPointAtTime(a));
			t += Time.deltaTime;
			yield return null;
		}
		SetPosition(exitPosition);
		animeManager.Play(CharaAnime.Jump3); while( animeManager.IsPlaying() ) yield return null;

		yield return null;
		playing = false;

		// Normal completion path: free the seat and restore the shadow before walking away from
		// the exit point.
		if( decoparts )
		{
			((HeartBath)decoparts).Finish(m_SitIndex);
		}
		animeManager.SetActiveShadow(true);

		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
		yield break;
	}
}
