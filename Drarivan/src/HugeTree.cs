/*
 * Lets characters climb a large tree along routes set in the inspector, each made of an entry
 * point, a list of climbing points and an exit. isEntry holds one flag per route and enteringCount
 * counts the taken routes. IsUsable claims the first free route in reach, and both Finish
 * overloads release routes. Taps make a randomly chosen leaf emitter scatter leaves for a few
 * seconds, and the BGM requests forward to the base player.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HugeTree : DecopartsManager
{
	[SerializeField]
	public float m_BGMTimeLength; //大木の上でBGMを再生していられる時間

	[SerializeField]
    private List<ActionRoute>	actionRoute;    // ユーザが動作を知ることはない
	[SerializeField]
	private ParticleEmitter[] m_LeafParticleLists;
	[SerializeField]
	private int	enteringCount;
	

	[Serializable]
	public class ActionRoute
	{
		public Vector3	entryPoint;				//	エントリーポイント
		public List<Vector3>	actionPoint;		//	登っていくルート
		public Vector3	exitPoint;				//	出口
	}

	public float	m_ActionTimeJumpStone = 1f;

	public	class	RoutineParam
	{
		public int	entryIndex;					//	入り口の番号
		public Vector3	entryPoint;				//	入り口
		public List<Vector3>	actionPoint;		//	登っていくルート
		public Vector3	exitPoint;				//	出口
	}

	public enum ActionType
	{
		SIT_UNDER_TREE = 0,
		SIT_TOP_TREE,
		JUMP_TOP_TREE,
		RUNNING,
		SING,
		END,
	}

	/// <summary>
	/// Indexed like actionRoute and empty until Awake adds one false per route, so the by-index
	/// busy check needs Awake to have run and an index below actionRoute.Count.
	/// </summary>
	private List<bool>	isEntry = new List<bool>();

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3>	temp = new List<Vector3>();
	
		foreach(ActionRoute candidate in actionRoute)
		{
			temp.Add(candidate.entryPoint);
		}
	
		return	RevisionTurn(temp.ToArray());
	}

	public List<Vector3>[] GetActionPoints()
	{
		List<List<Vector3>>	temp = new List<List<Vector3>>();

		foreach(ActionRoute candidate in actionRoute)
		{
			temp.Add( RevisionTurn(candidate.actionPoint) );
		}

		return	temp.ToArray();
	}
	
	public	override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public	override bool IsAllBusy()
	{
		// Uses >= so a count that passes the route total still reports all busy.
		return enteringCount >= actionRoute.Count;
	}

	//	エントリーポイントの番号から使用中かを返す
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		//	大木は波紋ないのでとりあえず帰すエントリーポイントが開いていたらtrueを返してます
		return	isEntry[entryPointIndex];
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		// Releases every route at once, however many were taken.
		enteringCount = 0;

		for(int index = 0; index < actionRoute.Count; ++index)
		{
			isEntry[index] = false;
		}
	}

	public void Finish(int index)
	{
		// The count drops unconditionally, so the caller must pass a route it actually holds.
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake()
	{
		base.Awake();

		enteringCount = 0;
		
		for(int index = 0; index < actionRoute.Count; ++index)
		{
			isEntry.Add(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		//	全部使用中なら返す
		if(IsAllBusy())
		{
			return	null;
		}

		//	キャラクタの相対位置取得
		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;

		for(int index = 0; index < actionRoute.Count; ++index)
		{
			//	使用中は飛ばす
			if (isEntry[index])
			{
				continue;	
			}

			//	!!	EntryPointはactionRoute[index]に入っているので省略可
			Vector3 entryPoint = GetEntryPoints()[index];
			List<Vector3> actionPoint = actionRoute[index].actionPoint;
			Vector3 exitPoint = actionRoute[index].exitPoint;

			// 距離判定
			// ユーザに使用されていなくても自分がスポーンした位置から離れすぎていたら無視
			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			//	!!	HugePoolと同様にここでisEntry[index]をtrueにしておこう。
			isEntry[index] = true;

			// プレイヤーが触られたら情報をRoutineParamに詰めて返す
			RoutineParam routineParam = new RoutineParam();
			
			// エントリーポイントを左右に応じて反転処理
			routineParam.entryIndex = index;
			routineParam.entryPoint = entryPoint;

			// 登りポイントを左右に応じて反転処理
			List<Vector3> actionPointRevision = new List<Vector3>();
			for(int i = 0; i < actionPoint.Count; i++)
			{
				actionPointRevision.Add(RevisionTurn(actionPoint[i]));
			}
			routineParam.actionPoint = actionPointRevision;

			// 出口ポイントを左右に応じて反転処理
			routineParam.exitPoint = RevisionTurn(exitPoint);
			// Raised together with the flag above so that IsBusy and IsAllBusy agree with isEntry.
			enteringCount++;
			
			return	CreateParam(CharacterState.Decoparts_HugeTree, routineParam);
		}
		return	null;
	}

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null; that case
		// and a missing Animation component both report as still animating.
		if (this == null)
		{
			return true;
		}

        Animation me = GetComponent<Animation>();

		if (me == null)
		{
			return true;
		}

		return	me.isPlaying;
	}

	//大木の上のBGM開始
	public void ReqPlayBGM()
	{
		PlayBGM(true);
	}

	//大木の上のBGM終了
	public void ReqStopBGM()
	{
		StopBGM();
	}

	//木をタップすると木から葉っぱがパラッと落ちてくる演出
	public override void TapAction()
	{
		base.TapAction();

		_LeafParticle();
	}
	public void OnMove()
	{
		if (m_LeafParticleLists != null && m_LeafParticleLists.Length > 0)
		{
			foreach (ParticleEmitter emitter in m_LeafParticleLists)
			{
				// Stops every emitter at once; a pending ParticleWait later sets emit to false
				// again, which changes nothing.
				emitter.emit = false;
			}
		}
	}

	private void _LeafParticle()
	{
		if (m_LeafParticleLists != null && m_LeafParticleLists.Length > 0)
		{
			// The integer Range excludes its upper bound, so every emitter in the list can be
			// picked.
			int randomId = UnityEngine.Random.Range(0, m_LeafParticleLists.Length);
			ParticleEmitter particle = m_LeafParticleLists[randomId];

			// An emitter that is already emitting is left alone, so repeated taps do not stack
			// stop timers on it.
			if (particle.emit == false)
			{
				particle.emit = true;
				// Integer Range(1, 4) yields 1, 2 or 3 seconds of emission.
				StartCoroutine(ParticleWait(particle, UnityEngine.Random.Range(1, 4)));
			}
		}
	}

	private IEnumerator ParticleWait(ParticleEmitter particle, float time)
	{
		yield return new WaitForSeconds(time);

		particle.emit = false;
	}
}
