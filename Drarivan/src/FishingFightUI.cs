/*
 * Drives the fishing HUD: it shows a level number and an experience meter, and a fight gauge that
 * appears only during a fight. A lazily found singleton lets other code reach the HUD. OpenUI
 * activates the panel with the gauge hidden and then asks FishingController.sInstance to refresh
 * the fishing UI.
 */
using UnityEngine;

/// <summary>
/// 釣り中のUI（釣りレベル・経験値と、ファイト中のゲージ）
/// </summary>
public class FishingFightUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, or found under the "UI" object when read before then. Stays null when neither
	/// is present, so sInstance can return null.
	/// </summary>
	private static FishingFightUI _sInstance;

	/// <summary>
	/// "UI/UIFishingFight"から探して保持する
	/// </summary>
	public static FishingFightUI sInstance
	{
		get
		{
			if (_sInstance == null)
			{
				GameObject ui = GameObject.Find("UI");
				Transform fight = (ui != null) ? ui.transform.FindChild("UIFishingFight") : null;
				if (fight != null)
				{
					_sInstance = fight.GetComponent<FishingFightUI>();
				}
			}
			return _sInstance;
		}
	}

	[SerializeField] private GameObject		m_FishGauge;
	[SerializeField] private GameObject		m_FishingExp;
	[SerializeField] private TextMeshHelper	m_LevelText;
	[SerializeField] private exSpriteBorder	m_ExpMeter;

	private void Awake()
	{
		_sInstance = this;
	}

	public void OpenUI()
	{
		gameObject.SetActive(true);
		if (m_FishingExp != null)
		{
			m_FishingExp.SetActive(true);
		}
		if (m_FishGauge != null)
		{
			m_FishGauge.SetActive(false);
		}
		FishingController.sInstance.UpdateFishingUI();
	}

	public void CloseUI()
	{
		gameObject.SetActive(false);
	}

	public void OpenFightGauge()
	{
		if (m_FishGauge != null)
		{
			m_FishGauge.SetActive(true);
		}
	}

	public void CloseFightGauge()
	{
		if (m_FishGauge != null)
		{
			m_FishGauge.SetActive(false);
		}
	}

	/// <summary>
	/// レベルと、次のレベルまでの経験値の割合
	/// </summary>
	public void SetExp(int level, int exp, int nextExp)
	{
		if (m_LevelText != null)
		{
			m_LevelText.SetText(level.ToString());
		}
		if (m_ExpMeter != null)
		{
			// Meter width is exp/nextExp clamped to 0..1; for example, 30 of 120 gives 0.25. A
			// nextExp of 0 or less shows a full meter instead of dividing by zero.
			m_ExpMeter.scale = new Vector2((nextExp > 0) ? Mathf.Clamp01((float)exp / nextExp) : 1f, 1f);
		}
	}
}
