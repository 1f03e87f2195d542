/*
 * Lets one character at a time run a ring course: IsUsable matches the character to a nearby entry
 * and builds world-space entry, path and exit points. It then sets a single busy flag, which every
 * busy query reports until Finish clears it.
 */
using System;
using UnityEngine;

public class CircusFireRing : DecopartsManager {
	[SerializeField] public Vector3[] entryPoint;
	[SerializeField] public Vector3[] movePoint;
	[SerializeField] public Vector3[] exitPoint;
	[SerializeField] public CharaAnime movingAnime;

	bool busy;
	[SerializeField] public float moveSpeed = 4;

	[Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3[] movePath;
		public Vector3 endPoint;
		public CharaAnime anime;
		public float speed;
	}

	public override Vector3[] GetEntryPoints() { 
		return RevisionTurn(entryPoint); 
	}

	public override bool IsBusy() { 
		return busy; 
	}

	public override bool IsAllBusy() {
		return IsBusy ();
	}

	public override bool IsPlayingAnimation() {
		return IsBusy ();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsBusy ();
	}

	public void Finish() {
		busy = false;
	}

	/// <summary>
	/// Refuses a character that used this ring less than 10 GetDiffTime units ago. Entry and exit
	/// points are paired by index.
	/// </summary>
	protected override Param IsUsable(Character chara) {
		if (chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10)
			return null;

		if (busy)
			return null;

		// The character's offset from the ring is turned with RevisionTurn so it can be compared
		// with the unturned entry points.
		Vector3 charaLocalPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for (int i = 0; i < entryPoint.Length; i++) {
			Vector3 entryPos = entryPoint[i];
			Vector3 exitPos = exitPoint[i];

			if ((entryPos - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPos);
			param.movePath = TransformPoint(movePoint);
			// From entry 1 the shared path is walked backwards.
			if (i == 1)
				Array.Reverse(param.movePath);
			param.endPoint = TransformPoint(exitPos);
			param.anime = movingAnime;
			param.speed = moveSpeed;

			// Set before returning, so no second character starts until Finish.
			busy = true;
			return CreateParam(CharacterState.Decoparts_CircusFireRing, param);
		}

		return null;
	}
}
