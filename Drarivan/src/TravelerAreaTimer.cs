/*
 * Feeds a TravelerBasePoint's repair timer into a growth meter: remaining and total time come from
 * the parent, the meter is finished once remaining time is at or below zero, and using ruby
 * requests the repair.
 */
using UnityEngine;

// 回復時間　
public class TravelerAreaTimer : GrowMeterObjBase {
	[SerializeField]
	private TravelerBasePoint	m_parent;
	[SerializeField]
	private exAtlas				m_imageAtlas;

	public override string GetImageName() {
		return "TRAVENYA_SIGN";
	}

	public override exAtlas GetImageAtlas() {
		return m_imageAtlas;
	}

	public override string GetUseRubyText() {
		return "USE_RUBY_TEXT_0";
	}

	public override UseRubyType GetUseRubyType() {
		return UseRubyType.skiptime_repair_traveler;
	}

	public override bool IsFinished() {
		return m_parent.GetRepairRestTime() <= 0;
	}

	public override long GetRestTime() {
		return m_parent.GetRepairRestTime();
	}

	public override long GetGrowTime() {
		return m_parent.GetRepairTotalTime();
	}

	public override void OnUseRuby() {
		m_parent.RequestRepair();
	}
}
