/*
 * Treats the snow-covered tree as one unit: every busy query reports the single busy flag, and
 * Finish clears it. A tap spawns a fall particle at a randomly chosen configured point and plays a
 * sound. Sand particles are spawned only on request through InstantiateSandParticle. Both particle
 * kinds are parented to the tree and placed at a point in its local space.
 */
using UnityEngine;
using System;

//-----------------------------------------------------------------------; SnowCoveredTree
public class SnowCoveredTree : DecopartsManager
{
	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;


		public Vector3 exitPoint;


		public Vector3 middlePoint;

		public int rootNumber;
	}

	[SerializeField]
	public Vector3[] tapActionPoints;

	 [SerializeField]
	 public GameObject sandParticle;

	 [SerializeField]
	 public GameObject fallParticle;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_SnowCoveredTree;

	/// <summary>
	/// The single occupancy flag that all four busy queries report.
	/// </summary>
	bool busy = false;

	//----------------------------------------------------------------------- IsBusy
	public override bool IsBusy()
	{
		return busy;
	}

	//----------------------------------------------------------------------- IsAllBusy
	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	//----------------------------------------------------------------------- IsPlayingAnimation
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	//----------------------------------------------------------------------- IsBusyByEntryPoint
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	//-----------------------------------------------------------------------; Awake
	protected override void Awake()
	{
		base.Awake();
	}

	//-----------------------------------------------------------------------; Finish
	public void Finish()
	{
		busy = false;
	}

	//-----------------------------------------------------------------------; TapAction
	public override void TapAction()
	{
		// The int Range excludes its maximum, so any index from 0 to Length - 1 can be picked.
		int v = UnityEngine.Random.Range(0, tapActionPoints.Length);
		InstantiateFallParticle(tapActionPoints[v]);
	}

	public void InstantiateFallParticle(Vector3 p)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BallPool, -1);
		var g = Instantiate(fallParticle);
		// The particle is parented first, so the point that follows is taken in the tree's local
		// space.
		g.SetParent(transform);
		g.transform.localPosition = p;
	}

	public void InstantiateSandParticle(Vector3 p)
	{
		var g = Instantiate(sandParticle);
		g.SetParent(transform);
		g.transform.localPosition = p;
	}
}
