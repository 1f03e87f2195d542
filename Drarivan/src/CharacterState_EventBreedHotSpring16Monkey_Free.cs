/*
 * Plays a hot spring visit for a character as a CharacterState_DecopartsBase state.
 * DecopartsRoutine resolves the EventBreedManager, ObjectManager and HotSpring16MonkeyEvent from
 * the base class's decoparts. It runs to the event's ObjectManager, then walks to the entry point
 * and action point 0 and jumps to point 1. From there it sits down into point 2 and bathes with
 * random splashes for a limited time or until an abort, then climbs back out to point 0. Finishing
 * the event's effects is done both when the state ends and when the furniture moves.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHotSpring16Monkey_Free : CharacterState_DecopartsBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager	m_EventBreed;
	private ObjectManager	m_ObjManager;

	/// <summary>
	/// The constructor sets nothing; the fields stay null until DecopartsRoutine runs, which is why
	/// OnFinished and OnDecopartsMoving check m_Decoparts.
	/// </summary>
	public CharacterState_EventBreedHotSpring16Monkey_Free(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Free)
	{
	}
	
	public override void OnFinished ()
	{
		base.OnFinished ();
		RestoreShadow();
		if( null != m_Decoparts )
		{
			m_Decoparts.Finish();
		}
	}
	
    protected override IEnumerator OnDecopartsMoving()
	{
        // Finishes the event's effects first, then returns the base class's handler for the move.
        RestoreShadow();
        if (null != m_Decoparts) {
            m_Decoparts.Finish();
        }
        return base.OnDecopartsMoving();
	}
	
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
        m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		GotoRunning(m_Decoparts.GetObjectManager());
		yield return null;
		
		RunAsyncAndBlockedResume(_GuestKineAction(), null);
		yield return null;
	}
	
	private IEnumerator _GuestKineAction()
	{
		// Uses SIT action points 0 to 2: 0 is reached on foot, 1 is the jump target and ripple
		// spot, and 2 is where Sitdown ends.
		HotSpring16MonkeyEvent.ActionParam param = m_Decoparts.GetActionParam(HotSpring16MonkeyEvent.ACTION_TYPE.SIT);
		
		//------------------
		// お迎え地点から移動開始
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true);
		yield return null;
		
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[0]), true );
		yield return null;
		
		// 水を飲む
		if(! m_Decoparts.IsTurned())
		{
			// Facing depends on IsTurned: Back or BackRight for the jump in, then Left or Right
			// for sitting down.
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		m_Decoparts.CreateRipple( TransformPoint(param.actionPointList[1]) );
		PlayJumpMotionAsync(TransformPoint(param.actionPointList[1]));
		yield return null;
		
		// 温泉に浸かる
		if(! m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.actionPointList[2]), -1);
		yield return null;
		
		m_Decoparts.StartVisible();
		animeManager.PlayLoop(CharaAnime.Sit, false);


		// The bath ends after 10 to 15 seconds of frame time or on an abort; each frame, Range(0,
		// 100) <= 1 matches only 0 or 1, a 2 in 100 chance to splash and shake twice.
		float waitTime = UnityEngine.Random.Range(10f, 15f);
		while(! RequestingAbort() && waitTime > 0)
		{
			waitTime -= Time.deltaTime;
			if(UnityEngine.Random.Range(0, 100) <= 1)
			{
				m_Decoparts.NyankoSplashEmit();
				PlayAnimeAsync(CharaAnime.SitShake, 2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
            yield return null;
		}

		//------------------
		// 温泉から立ち上がって、お迎え地点に移動
		//------------------
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.actionPointList[1]), -1);
		yield return null;
		
		// 水を飲む
		if(! m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(param.actionPointList[0]));
		yield return null;
	}
	
	Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	void WaitForSecondWithRequestingAbort(float s)
	{
		// Blocks the caller until s seconds of frame time pass or an abort is requested.
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s), null);
	}
	IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		while(s > 0)
		{
			s -= Time.deltaTime;
			if(RequestingAbort())
			{
				break;
			}
			yield return null;
		}
	}
	void CatVoice()
	{
		
		// Values 0 to 79 split into 21, 20, 20 and 19 for the four voices.
		int randomValue = UnityEngine.Random.Range(0, 80);
		
		if( randomValue <= 20 )
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		}
		else if( randomValue <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		}
		else if( randomValue <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}
}
