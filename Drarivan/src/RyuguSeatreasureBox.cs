using UnityEngine;

/// <summary>
/// 竜宮の玉手箱: a pet comes up, the lid opens with an effect and the pet is surprised.
/// </summary>
public class RyuguSeatreasureBox : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public int useFlag;
		public int index;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Animation m_BoxAnimation;		// ふたが開くアニメーション
	[SerializeField] private ParticleSystem m_Effect;		// 煙

	private int used;
	private Character[] m_Users;

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_Users = new Character[entryPoints.Length];
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }
	public override bool IsPlayingAnimation() { return m_BoxAnimation.isPlaying; }

	public void PlayOpen()
	{
		m_BoxAnimation.Stop();
		m_BoxAnimation.Play();
	}

	public void PlayEffect()
	{
		m_Effect.Stop();
		m_Effect.Play();
	}

	/// <summary>
	/// Frees the spot, but only for the character that took it.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		if (m_Users[index] != chara)
		{
			return;
		}
		m_Users[index] = null;
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// One pet at a time opens the box.
		if (used != 0)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			if ((RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			int flag = 1 << i;
			used |= flag;
			m_Users[i] = chara;
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.useFlag = flag;
			param.index = i;
			return CreateParam(CharacterState.Decoparts_RyuguSeatreasureBox, param);
		}
		return null;
	}
}
