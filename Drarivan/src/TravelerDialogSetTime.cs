/*
 * Turns three buttons into departure durations and passes them to the parent's Departure.
 */
using UnityEngine;

/// <summary>
/// トラベラー お出かけ時間設定画面
/// </summary>
public class TravelerDialogSetTime : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private MyTravelerDialog m_parent;
	#endregion

	#region Fields
	// お出かけ時間
	private int m_departMin = 3600;
	/// <summary>
	/// The three durations are in the ratio 1:4:8.
	/// </summary>
	private int m_departMid = 14400;
	private int m_departMax = 28800;
	#endregion


	#region PublicMethods
	public override void Initialize()
	{
	}
	#endregion

	#region ButtonMethods

	protected override void OnPressed(ButtonManager btn)
	{
		// Buttons 0, 1 and 2 pick the short, middle and long duration; other numbers are ignored.
		if (btn.ButtonNo == 0)
		{
			this.m_parent.Departure(m_departMin);
		}
		else if (btn.ButtonNo == 1)
		{
			this.m_parent.Departure(m_departMid);
		}
		else if (btn.ButtonNo == 2)
		{
			this.m_parent.Departure(m_departMax);
		}		
	}
	#endregion
}
