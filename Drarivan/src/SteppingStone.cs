/*
 * A stepping stone used by one character at a time that sends a character from one entry point
 * across a shared jump point to a paired exit. IsUsable refuses while busy or during a cooldown
 * after the same character last used it, then claims the stone; Finish releases it.
 */
using UnityEngine;

public class SteppingStone : DecopartsManager
{
	[SerializeField] public Vector3[] entryPoint;	// 入場 / 退場座標
	[SerializeField] public Vector3[] runningPoint;			// 助走地点
	[SerializeField] public Vector3 jumpPoint;			// ジャンプ地点

	private bool busy;

	/// <summary>
	/// 入場 / 退場座標
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	/// <summary>
	/// 使用中かチェック
	/// </summary>
	public override bool IsBusy() { return busy; }
	public override bool IsAllBusy() { return IsBusy(); }
	public override bool IsPlayingAnimation() { return IsBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsBusy(); }

	public void Finish()
	{
		busy = false;
	}

	/// <summary>
	/// 使用可能かチェック
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		// The same character is refused while GetDiffTime on its last use returns less than 10.
		if (chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10)
		{
			return null;
		}

		if (busy)
		{
			return null;
		}

		// GetEntryPointのほうは反転してるので、二点取られると反転して帰ってくるので一定の位置に訂正する化()
		Vector3 revPart = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		
		// エントリポイントが複数あるなら回す
		for (int i = 0; i < entryPoint.Length; i++)
		{
			// キャラクターがターゲットの入場位置から遠い？
			Vector3 entryPoint = this.entryPoint[i];
			if ((entryPoint - revPart).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 使用できるようにルーチンを設定
			RoutineParam routine = new RoutineParam();
			routine.entryPoint = TransformPoint(entryPoint);
			// Entries pair up as 0↔1 and 2↔3: i = 0 ends at 1, i = 3 ends at 5 - 3 = 2.
			if (i < 2)
			{
				routine.runningPath		= null;
				routine.jumpPoint		= TransformPoint(jumpPoint);
				routine.endPoint		= TransformPoint(this.entryPoint[1 - i]);
			}
			else
			{
				routine.runningPath		= null;
				routine.jumpPoint		= TransformPoint(jumpPoint);
				routine.endPoint		= TransformPoint(this.entryPoint[5 - i]);
			}

			// Set before returning so the next character in the same frame is refused.
			busy = true;
			
			return CreateParam(CharacterState.Decoparts_SteppingStone, routine);
		}
		
		return null;
	}

	/// <summary>
	/// ルーチンパラメータ
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3[] runningPath;
		public Vector3 jumpPoint;
		public Vector3 endPoint;
	}
}
