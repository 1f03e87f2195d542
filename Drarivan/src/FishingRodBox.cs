/*
 * Sends a cat to this rod box. A static accessor finds the component at a fixed scene path and
 * caches it. SummonCat then does one of three things: it resumes a cat's job, it starts a new one
 * when a free cat exists, or it opens the no-cat dialog and returns false. The assigned cat is
 * held in workingCat until QuitRepair clears it.
 */
using System;
using UnityEngine;

public class FishingRodBox : MonoBehaviour
{
	//////////////////////////////////////////////////

	[SerializeField] FishingPoint FishingPoint = null;
	[SerializeField] public Vector3[] ExtendGoPath = null;
	[SerializeField] private Character workingCat = null;

	static FishingRodBox sIntance;
	static FishingRodBox GetIntance()
	{
		if (sIntance != null)
		{
			return sIntance;
		}
		// The scene search runs only while nothing is cached; after the first success the stored
		// component is returned.
		return sIntance = GameObject.Find("Game").transform.Find("FishingPointLocater/FishingPoint/RodBox").GetComponent<FishingRodBox>();
	}

	public static bool SummonCat(bool resume = false)
	{
		return GetIntance()._SummonCat(resume);
	}

	void PushRodBox()
	{
		if (!FishingController.IsModeFishing())
		{
			FishingPoint._TapRodBox();
		}
	}

	//////////////////////////////////////////////////
	// public


	/// <summary> 猫に渡す経路を取得する
	/// </summary>
	public Vector3[] GetPath()
	{
		Vector3 basePosition = this.transform.position;
		// ExtendGoPath stores offsets from the box. For example, the offset (1,0,0) with the box
		// at (5,0,2) becomes the world point (6,0,2).
		return Array.ConvertAll(this.ExtendGoPath,
			delegate(Vector3 p) {
				return p + basePosition;
			}
		);
	}

	//////////////////////////////////////////////////
	// 修理進行中変数を保持

	bool _SummonCat(bool isResumed)
	{
		if (isResumed)
		{
			workingCat = CatController.ResumeRodBox(this);
			return true;
		}
		else if (PlayerController.GetFreeCatCount() > 0)
		{
			workingCat = CatController.RodBox(this);
			return true;
		}
		else
		{
			UIController.OpenCatEmptyDialog();
			return false;
		}
	}
	public void QuitRepair()
	{
		this.workingCat = null;
	}
}
