using UnityEngine;

//-------------------------------------------------------------------
//デコパーツ　ハートの成功率機械: cats sit on its seats; once two or more sit, the machine appeals, then picks a pair,
//who stand up and learn whether it is true love, and the rest are let down.
public class MatchmakingMachine : DecopartsManager
{
	public enum STATE
	{
		NONE,		// 座って待つ
		APPEAL,		// 予想中
		RESULT,		// 結果発表
		FINISH,		// 全員が帰るのを待つ
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_MatchmakingMachine;
	[SerializeField]
	private Vector3[] entryPoints = null;		//入り口
	[SerializeField]
	private Vector3[] sitStartPoints = null;	//座る手前
	[SerializeField]
	private Vector3[] sitPoints = null;			//座る場所
	[SerializeField]
	private GameObject heartEffect = null;		//ハートのエフェクト
	[SerializeField]
	private float appealTime = 10.0f;
	[SerializeField]
	private float resultTime = 5.0f;
	[SerializeField]
	private int trueLovePro = 50;				//両想いの確率

	private int sits = 0;		// 使用中の席 (bit i = seat i)
	private int sitDowns = 0;	// 座っている席
	private int pair = 0;		// 選ばれた二匹の席
	private bool trueLove = false;
	private STATE state = STATE.NONE;
	private float stateTime = 0.0f;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public int index;
		public int useMask;
	}

	public STATE GetState()
	{
		return state;
	}

	public void SetSitDown(int useMask, bool sitDown)
	{
		sitDowns = sitDown ? (sitDowns | useMask) : (sitDowns & ~useMask);
	}

	/// <summary>
	/// Whether the cat still sits: the chosen pair stand up at the result.
	/// </summary>
	public bool GetSitDown(int useMask)
	{
		return (sitDowns & useMask) != 0;
	}

	public bool CheckTrueLove(int index)
	{
		return trueLove && (pair & (1 << index)) != 0;
	}

	public void CreateHeartEffect(Vector3 position)
	{
		if (heartEffect == null)
		{
			return;
		}
		GameObject effect = Instantiate(heartEffect);
		effect.transform.parent = transform.parent;
		effect.transform.localPosition = position;
		effect.SetActive(true);
		Destroy(effect, resultTime);
	}

	public void Finish(int useMask)
	{
		sits &= ~useMask;
		sitDowns &= ~useMask;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return sits != 0;
	}

	public override bool IsAllBusy()
	{
		int busyFlag = (1 << entryPoints.Length) - 1;
		return (sits & busyFlag) == busyFlag;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return state == STATE.APPEAL || state == STATE.RESULT;
	}

	protected override void Update()
	{
		base.Update();
		stateTime += Time.deltaTime;
		switch (state)
		{
		case STATE.NONE:
			if (CountBits(sitDowns) >= 2)
			{
				ChangeState(STATE.APPEAL);
			}
			break;
		case STATE.APPEAL:
			if (stateTime >= appealTime)
			{
				ChoosePair();
				ChangeState(STATE.RESULT);
			}
			break;
		case STATE.RESULT:
			if (stateTime >= resultTime)
			{
				ChangeState(STATE.FINISH);
			}
			break;
		case STATE.FINISH:
			if (sits == 0)
			{
				ChangeState(STATE.NONE);
			}
			break;
		}
	}

	private void ChangeState(STATE next)
	{
		state = next;
		stateTime = 0.0f;
	}

	/// <summary>
	/// Two of the sitting cats are chosen at random and stand up; whether they are true love is drawn by trueLovePro.
	/// </summary>
	private void ChoosePair()
	{
		pair = 0;
		for (int n = 0; n < 2 && sitDowns != 0; n++)
		{
			int pick = Random.Range(0, CountBits(sitDowns));
			for (int i = 0; i < entryPoints.Length; i++)
			{
				if ((sitDowns & (1 << i)) != 0 && pick-- == 0)
				{
					pair |= 1 << i;
					sitDowns &= ~(1 << i);
					break;
				}
			}
		}
		trueLove = Random.Range(0, 100) < trueLovePro;
	}

	private static int CountBits(int mask)
	{
		int count = 0;
		for (; mask != 0; mask &= mask - 1)
		{
			count++;
		}
		return count;
	}

	//-----------------------------------
	//デコパーツが使えるかどうかを返す: new cats sit down only while the machine waits.
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (state != STATE.NONE)
		{
			return null;
		}
		Vector3 target = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int entryPointFlag = 1 << i;
			if ((sits & entryPointFlag) != 0 || (entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartPoint = RevisionTurn(sitStartPoints[i]);
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.index = i;
			param.useMask = entryPointFlag;
			sits |= param.useMask;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
