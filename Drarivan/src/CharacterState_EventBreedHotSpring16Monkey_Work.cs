/*
 * Runs one hot spring visit as a work state: run to the event's ObjectManager, walk to the entry
 * point and action point 0, and jump to point 1. Then it sits down into point 2 and bathes with
 * random splashes until an abort is requested, then climbs back out to point 0. The constructor
 * resolves its components from the param GameObject. It registers two interrupts only when the
 * reward state is LEVEL1, LEVEL2 or LEVEL3: one ends the visit with a glad-and-quit routine, the
 * other handles the furniture being moved.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHotSpring16Monkey_Work : CharacterStateBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;

	public CharacterState_EventBreedHotSpring16Monkey_Work(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Work, CharacterStateType.Work)
	{
		// param must be a GameObject; without an EventBreedManager, m_ObjManager and m_Decoparts
		// stay null and only the null-checking members still work.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		}			  

		HotSpring16MonkeyEventUtil.STATE state = HotSpring16MonkeyEventUtil.GetRewardState();
		// Outside these reward states nothing watches for completion or furniture moves.
		if(state == HotSpring16MonkeyEventUtil.STATE.LEVEL1
		|| state == HotSpring16MonkeyEventUtil.STATE.LEVEL2 
		|| state == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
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

	private bool IsRoutineCompleted()
	{
		// True for every state except LEVEL2 and LEVEL3, so under LEVEL1 the completion interrupt
		// applies.
		HotSpring16MonkeyEventUtil.STATE state = HotSpring16MonkeyEventUtil.GetRewardState();
		if( state == HotSpring16MonkeyEventUtil.STATE.LEVEL2 
		 || state == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	private IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// Resets the event with true and returns the character to the entry point before blocking
		// on GladAndQuitRoutine.
		m_Decoparts.ObjectReset(true);
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null; 
	}
	
	// 家具が移動したか？
	private bool IsDecopartsMoving()
	{	
		// No ObjectManager means the furniture never counts as moving; otherwise moving means
		// IsFixed reports false.
		if(m_ObjManager == null)
		{
			return false;
		}
		return (m_ObjManager.IsFixed() == false);
	}
	
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		HotSpring16MonkeyEventUtil.STATE state = HotSpring16MonkeyEventUtil.GetRewardState();
		// LEVEL1 snaps to a normalized position, records the current time as LastUseDecopartsTime
		// and quits; other levels reset the event, idle a frame at the entry point and restart
		// through the _Init state.
		if( state == HotSpring16MonkeyEventUtil.STATE.LEVEL1 )
		{
			// レベル1のときはお迎え延期
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
		}
		else
		{
			m_Decoparts.ObjectReset(false);
			SetPosition(m_Decoparts.GetEntryPoint());
			animeManager.PlayLoop(CharaAnime.Wait, false);
			
			yield return null;
			ChangeState(CharacterState.EventBreedHotSpring16Monkey_Init, m_EventBreed.gameObject);
		}
		yield return null;
	}
	
	public override IEnumerator Routine(object param, bool resumed)
	{
		// Runs to the event's ObjectManager, then blocks until _GuestKineAction completes the
		// visit.
		GotoRunning(m_Decoparts.GetObjectManager());
		yield return null;
		
		RunAsyncAndBlockedResume(_GuestKineAction(), null);
		yield return null;
	}
	
	private IEnumerator _GuestKineAction()
	{
		// Needs SIT action points 0 to 2, each passed through the event's TransformPoint before
		// use.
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
		
		
		float waitTime = UnityEngine.Random.Range(0.5f, 1.0f);
		// Unlike the timed bath, this loop ends only on an abort; each frame has a 2 in 100
		// chance, since only 0 and 1 satisfy <= 1, to splash and shake twice.
		while(! RequestingAbort())
		{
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



	/// <summary>
	/// 指定秒だけ待つ
	/// </summary>
	void WaitForSecondWithRequestingAbort(float s)
	{
		// Blocks the caller until s seconds of frame time pass or an abort is requested; s at or
		// below zero returns at once.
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
		// Range(0, 80) yields 0 to 79, giving the four voices 21, 20, 20 and 19 values.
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
