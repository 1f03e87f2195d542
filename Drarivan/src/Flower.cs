/*
 * Offers a watering action to one character at a time. IsUsable passes a random check and finds an
 * entry point the character stands near. It then marks the flower used and returns that entry with
 * its matching watering point. Finish releases the flower so the next character can be accepted.
 */
using UnityEngine;
using System;

public class Flower : DecopartsManager
{
	/// <summary>
	/// Chance that a call to IsUsable offers watering: the call is rejected when Random.value is
	/// above it, so 0.5 passes about half the calls.
	/// </summary>
	[SerializeField]
	public float wateringParsent = 0.5f;

	[SerializeField]
	public Vector3[] entryPoints = new Vector3[]
	{
		new Vector3( -2f ,1f ,-0.01f ),
		new Vector3( 2f  ,1f ,-0.01f ),
	};

	/// <summary>
	/// Read at the same index as entryPoints: a character taken in at entry i is sent to watering
	/// point i.
	/// </summary>
	[SerializeField]
	public Vector3[] wateringPoints = new Vector3[]
	{
		new Vector3( -1.6f ,1f ,-0.01f ),
		new Vector3( 1.6f  ,1f ,-0.01f ),
	};

	private bool used;

	protected override void Awake()
	{
		base.Awake();
		used = false;
	}


	public override bool IsBusy()
	{
		return used;
	}

	public override bool IsAllBusy()
	{
		return used;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public void Finish()
	{
		used = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		if (used)
		{
			return null;
		}

		if (UnityEngine.Random.value > wateringParsent)
		{
			return null;
		}

		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entry = RevisionTurn(entryPoints[i]);
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			used = true;
			RoutineParam param = new RoutineParam();
			param.wateringPoint = RevisionTurn(wateringPoints[i]);
			param.entryPoint = entry;

			return CreateParam(CharacterState.Decoparts_Flower, param);
		}

		return null;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 wateringPoint;
	}
}
