/*
 * Decoration part that leaves slot handling to a QueueSystem component on the same object: entry
 * points, per-entry busy checks and IsUsable all forward to it. AcceptableFromQueue hands out a
 * one-shot ticket (acceptable) that only Finish gives back. Assign always reserves slot 0 and
 * returns its points after RevisionTurn. The two play methods start every Animation under its clip
 * name, with a "pre_" prefix for the preliminary clip and a turn suffix when the part is turned.
 */
using UnityEngine;

public class Joyanokane : DecopartsManager
{
	[SerializeField]
	private bool simultaneousUse = false;

	[SerializeField]
	public Vector3[]	entryPoints;

	[SerializeField]
	public Vector3[]	middlePoints;

	[SerializeField]
	public Vector3[]	actionPoints;

	[SerializeField]
	public Animation[]	animations;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Joyanokane;

	// ルートパラメータ
	public class RoutineParam
	{
		// 到着場所
		public Vector3	entryPoint;

		// ジャンプ先の場所
		public Vector3	middlePoint;

		// 行動場所
		public Vector3	actionPoint;

		// このパーツが使用しているフラグ
		public int		useFlag;
	};

	// 使用中フラグ
	private int		used;

	// 順番待ち？
	private QueueSystem queue;

	// 順番がまわってきた？
	private bool	acceptable = true;

	public override Vector3[] GetEntryPoints()
	{
		return queue.GetEntryPoints();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint(entryPointIndex);
	}

	public override bool UsedQueueSystem()
	{
		return true;
	}

	protected override Param IsUsable(Character chara)
	{
		return queue.IsUsable(chara);
	}

	/// <summary>
	/// Returns true at most once until the next Finish, because the first successful call clears
	/// acceptable; _Full also blocks it while any slot bit is set.
	/// </summary>
	public override bool AcceptableFromQueue()
	{
		bool retval = acceptable && !_Full();
		if (retval) acceptable = false;
		return retval;
	}

	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	protected override void Awake()
	{
		base.Awake();

		// A QueueSystem must sit on the same GameObject, since the forwarding overrides use it.
		queue = GetComponent<QueueSystem>();

		used = 0;
		acceptable = true;
	}

	public void Finish(int useFlag)
	{
		acceptable = true;
		used &= ~useFlag;
	}

	// 全て使用中か？
	private bool _Full()
	{
		return used != 0;
	}

	public void PlayAnimationSync()
	{
		for (int i = 0; i < animations.Length; i++) {
			string strOut = animations[i].clip.name;
			if (IsTurned()) strOut += "___turn";
			animations[i].Play(strOut);
		}
	}
	public void PlayPreAnimationSync()
	{
		for (int i = 0; i < animations.Length; i++) {
			string strOut = animations[i].clip.name;
			strOut = "pre_" + strOut;
			if (IsTurned()) strOut += "___turn";
			// Stopping first makes the pre_ clip start over rather than continue; for clip X on a
			// turned part the name played is "pre_X___turn".
			animations[i].Stop(strOut);
			animations[i].Play(strOut);
		}
	}

	public RoutineParam	Assign(Character chara)
	{
		RoutineParam	retval = new RoutineParam();

		// Only slot 0 is ever assigned, so entryPoints, middlePoints and actionPoints each need at
		// least one element.
		int i = 0;
		int useFlag = 1 << i;

		// 使用ビット
		used |= useFlag;

		retval.entryPoint	= RevisionTurn(entryPoints[i]);
		retval.middlePoint	= RevisionTurn(middlePoints[i]);
		retval.actionPoint	= RevisionTurn(actionPoints[i]);
		retval.useFlag		= useFlag;

		return retval;
	}
}
