using UnityEngine;

/// <summary>
/// ミッション一覧の1行: the mission's text, its progress, once at its goal the complete button and, once achieved, the
/// achieved mark.
/// </summary>
public class MissionObject : MonoBehaviour
{
	[SerializeField] private TextMeshHelper m_Description;	// 説明
	[SerializeField] private TextMeshHelper m_Progress;		// 進捗 "3/5"
	[SerializeField] private GameObject m_NewIcon;			// 新規
	[SerializeField] private GameObject m_AchievedIcon;		// 達成済み
	[SerializeField] private GameObject m_CompleteButton;	// 達成ボタン

	[HideInInspector] public MissionModel mission;
	private MissionDialog m_Dialog;
	private Transform m_Transform;

	public Transform cTransform
	{
		get
		{
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}

	public void SetUI(MissionDialog dialog, MissionModel model)
	{
		m_Dialog = dialog;
		mission = model;
		m_Description.SetText(model.description);
		// Progress is shown capped at the target, for example 7 of 5 shows 5/5.
		m_Progress.SetText(System.Math.Min(model.displayCount, model.targetCount) + "/" + model.targetCount);
		m_NewIcon.SetActive(model.isNew);
		m_AchievedIcon.SetActive(false);
		m_CompleteButton.SetActive(model.displayCount >= model.targetCount);
	}

	public void SetAchieved()
	{
		m_NewIcon.SetActive(false);
		m_AchievedIcon.SetActive(true);
		m_CompleteButton.SetActive(false);
		m_Progress.SetText(mission.targetCount + "/" + mission.targetCount);
	}

	// 達成ボタン: sent once; the server completes the mission (its answer opens the accept dialog), then the board shows
	// its list again.
	private void OnPressedComplete(ButtonManager button)
	{
		m_CompleteButton.SetActive(false);
		WebRequest.sInstance.ReqCompleteMission(FacilityUtil.CountFacilityBits(), mission, m_Dialog.UpdateCurrentMissionList, m_Dialog.UpdateCurrentMissionList);
	}
}
