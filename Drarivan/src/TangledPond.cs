/*
 * Lets characters use a pond decoration through one or more entry points. It allows one character
 * at a time, or one per entry point when simultaneousUse is set. IsUsable marks the chosen entry
 * point in a bit field and hands over jump, exit, landing and sit points turned with RevisionTurn,
 * and Finish releases the bit. Separate methods drive the boat animation and spawn ripple objects
 * with a sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class TangledPond : DecopartsManager
{

	public class RoutineParam
	{
		public Vector3 entryPoint = new Vector3();
		public Vector3 jumpStartPoint = new Vector3();
		public Vector3[] jumpPoint = new Vector3[3];
		public Vector3 jumpFinishPoint = new Vector3();
		public Vector3 exitPoint = new Vector3();
		public Vector3 sitPoint = new Vector3();
		public Vector3 landingPoint = new Vector3();

		public float minSitTime = new float();
		public float maxSitTime = new float();

		public int sitPro = new int();
		public int useFlag = new int();

		public bool isSit = new bool();

	}

	[SerializeField]
	private bool simultaneousUse = false;

	[SerializeField]
	private Vector3[] entryPoint;
	[SerializeField]
	private Vector3[] jumpStartPoint;
	/// <summary>
	/// Shared by all entry points and copied into RoutineParam.jumpPoint, which holds three points,
	/// so this array may hold no more than three.
	/// </summary>
	[SerializeField]
	private Vector3[] jumpPoint;
	[SerializeField]
	private Vector3[] jumpFinishPoint;
	[SerializeField]
	private Vector3[] exitPoint;
	[SerializeField]
	private Vector3 landingPoint;
	[SerializeField]
	private Vector3 sitPoint;
	[SerializeField]
	private Animation boat;
	[SerializeField]
	private GameObject ripple;
	[SerializeField]
	private Vector3[] ripplePosition;


	private int used = 0;

	[SerializeField]
	private float minSitTime = 5;
	[SerializeField]
	private float maxSitTime = 10;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_TangledPond;

	private List<bool> entry = new List<bool>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy()
	{
		return (used != 0);
	}

	public override bool IsAllBusy()
	{
		// For example, with two entry points and simultaneousUse set, the pond is all busy only
		// when used is 3. Without simultaneousUse, any use makes it all busy.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << this.entryPoint.Length) - 1);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
		}

		return used != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override void Awake()
	{

		base.Awake();

		used = 0;
	}

	protected override Param IsUsable(Character chara)
	{

		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		var relative = chara.transform.localPosition - this.transform.localPosition;

		// jumpStartPoint, jumpFinishPoint and exitPoint are indexed with the same i, so each needs
		// at least as many items as entryPoint.
		for (int i = 0; i < this.entryPoint.Length; i++)
		{
			var ep = GetEntryPoints()[i];
			var jsp = RevisionTurn(jumpStartPoint[i]);
			var jfp = RevisionTurn(jumpFinishPoint[i]);
			var ecp = RevisionTurn(exitPoint[i]);

			var flag = 1 << i;

			if ((flag & used) != 0)
			{
				continue;
			}

			if ((ep - relative).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is set before returning, so the slot is held until Finish gets this useFlag.
			used |= flag;
			var param = new RoutineParam();

			//入り口
			param.entryPoint = ep;
			//ジャンプ始点（ジャンプ前の地面）
			param.jumpStartPoint = jsp;
			//ジャンプの軌道(3つの軌道を回す)
			for (int j = 0; j < this.jumpPoint.Length; j++)
			{
				param.jumpPoint[j] = RevisionTurn(jumpPoint[j]);
			}
			//ジャンプ終点（ジャンプ後の地面）
			param.jumpFinishPoint = jfp;
			//ジャンプ終了位置
			param.exitPoint = ecp;


			// These points are only turned with RevisionTurn, not TransformPoint, so they stay in
			// the same house-relative space as the distance test above.
			param.sitPoint = RevisionTurn(sitPoint);
			param.landingPoint = RevisionTurn(landingPoint);

			param.minSitTime = this.minSitTime;
			param.maxSitTime = this.maxSitTime;

			//二番目の箱はsitする
			if (i == 0)
			{
				param.isSit = false;
			}
			else
			{
				// Every entry point after the first gets the sitting routine.
				param.isSit = true;
			}

			param.useFlag = flag;


			return this.CreateParam(this.changeState, param);


		}

		return null;
	}

	public bool IsAnimating()
	{
		// Returns true when the pond has been destroyed or has no Animation component.
		if (this == null)
		{
			return true;
		}

		Animation anim = GetComponent<Animation>();
		if (anim == null)
		{
			return true;
		}

		return anim.isPlaying;
	}

	public void LandingAnimation()
	{
		boat.Play("Boat_Landing");
	}

	public void StayAnimation()
	{
		boat.Play("Boat_Staying");
	}
	public void BoatAnimationStop()
	{
		boat.Stop();
		// Puts the boat back at a fixed local offset after stopping it.
		boat.transform.localPosition = new Vector3(0f, 0f, -0.01f);
	}

	/// <summary>
	/// Creates one ripple copy per entry in ripplePosition, parented to the pond, then plays the
	/// ripple sound once. With no ripple prefab it does nothing, and no sound plays either.
	/// </summary>
	public void PlayRipple()
	{
		if (ripple == null)
		{
			return;
		}

		for (int i = 0; i < ripplePosition.Length; ++i)
		{
			GameObject go = GameObject.Instantiate(ripple);
			go.transform.parent = this.transform;
			go.transform.localPosition = RevisionTurn(ripplePosition[i]);

		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);

	}
}
