/*
 * Runs one visit of the Halloween16Table event: walk to the entry point, climb the SIT action
 * points to the seat, sit with random shakes until an abort is requested, then retrace the points
 * back to the entry point. The constructor resolves its components from the param GameObject. It
 * registers two interrupts only when the reward state is LEVEL1, LEVEL2 or LEVEL3: one ends the
 * visit with a glad-and-quit routine, and the other reacts to the furniture being moved.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHalloween16Table_Work : CharacterStateBase
{
	private Halloween16Table m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;


	public CharacterState_EventBreedHalloween16Table_Work(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHalloween16Table_Work, CharacterStateType.Work)
	{
		// param must be a GameObject; without an EventBreedManager, m_ObjManager and m_Decoparts
		// stay null, so only the null-checking members below still work.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<Halloween16Table>();
		}			  
		
		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		// In any other reward state no interrupt is registered, so neither completion nor
		// furniture moves are watched here.
		if(state == Halloween16TableEventUtil.STATE.LEVEL1
		|| state == Halloween16TableEventUtil.STATE.LEVEL2 
		|| state == Halloween16TableEventUtil.STATE.LEVEL3)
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
		// Returns true for every state except LEVEL2 and LEVEL3, so under LEVEL1 this interrupt
		// reports completion.
		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		if( state == Halloween16TableEventUtil.STATE.LEVEL2 
		 || state == Halloween16TableEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	private IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// Resets the table with true, puts the character back at the entry point, then blocks
		// while GladAndQuitRoutine runs.
		m_Decoparts.ObjectReset(true);
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null; 
	}
	
	// 家具が移動したか？
	private bool IsDecopartsMoving()
	{	
		// Without an ObjectManager the furniture is treated as never moving; otherwise moving
		// means it no longer reports itself fixed.
		if(m_ObjManager == null)
		{
			return false;
		}
		return (m_ObjManager.IsFixed() == false);
	}
	
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		if( state == Halloween16TableEventUtil.STATE.LEVEL1 )
		{
			// レベル1のときはお迎え延期
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
		}
		else
		{
			// Levels other than LEVEL1 reset the table, idle for one frame at the entry point and
			// restart the visit from the _Init state with the same GameObject.
			m_Decoparts.ObjectReset(false);
			SetPosition(m_Decoparts.GetEntryPoint());
			animeManager.PlayLoop(CharaAnime.Wait, false);
			
			yield return null;
			ChangeState(CharacterState.EventBreedHalloween16Table_Init, m_EventBreed.gameObject);
		}
		yield return null;
	}
	
	public override IEnumerator Routine(object param, bool resumed)
	{
		// Runs to the table's ObjectManager first, then blocks until _GuestKineAction has played
		// the whole visit.
		GotoRunning(m_Decoparts.GetObjectManager());
		yield return null;
		
		RunAsyncAndBlockedResume(_GuestKineAction(), null);
		yield return null;
	}
	
	private IEnumerator _GuestKineAction()
	{
		// Needs at least five SIT action points: indices 0 to 3 form the climb path and index 4 is
		// the seat, each passed through the table's TransformPoint.
		Halloween16Table.ActionParam param = m_Decoparts.GetActionParam(Halloween16Table.ACTION_TYPE.SIT);
		
		//------------------
		// お迎え地点から移動開始
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true);
		yield return null;
		
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[0]), false);
		yield return null;
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[1]), false);
		yield return null;
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[2]), false);
		yield return null;
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[3]), false);
		yield return null;

		//------------------
		// 椅子に座る
		m_Decoparts.StartVisible();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.actionPointList[4]), -1);
		yield return null;

		// 椅子判定
		if(! m_Decoparts.IsTurned())
		{
			// An unturned table seats the character facing left, a turned one facing right.
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Sit);
		yield return null;

		m_Decoparts.StartGhostAnime();
		// This loop ends only on an abort request; each time 0.5 to 1.0 seconds of frame time run
		// out it plays SitShake once or twice, because the int Range(1, 3) excludes 3.
		float waitTime = UnityEngine.Random.Range(0.5f, 1.0f);
		while(! RequestingAbort())
		{
			waitTime -= Time.deltaTime;			
			if(waitTime <= 0 )
			{
				int count = UnityEngine.Random.Range(1, 3);
				PlayAnimeAsync(CharaAnime.SitShake, count, false);
				yield return null;

				PlayLoop(CharaAnime.Sit);
				yield return null;

				waitTime = UnityEngine.Random.Range(0.5f, 1.0f);
			}
			yield return null;
		}
		
		//------------------
		// 椅子から降りる
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.actionPointList[3]), -1);
		yield return null;
		
		// After the Sit move back to point 3, the descent visits points 2, 1 and 0 in reverse and
		// ends at the entry point.
		GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[2]), false);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[1]), false );
		yield return null;	
		
		GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[0]), false );
		yield return null;	
		
		//------------------
		// お迎え地点に戻ってwork終了
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false );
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
		// below zero returns without waiting a frame.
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
		// Range(0, 80) yields 0 to 79, so the four voices get 21, 20, 20 and 19 of the 80 values.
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
