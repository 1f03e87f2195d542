/*
 * Shows the player's cat coin count. The object stays active only off the friend island and when
 * save data with second-island data exists. SetCount either writes the display-coin value at once
 * or starts a roughly one-second count-up that Update drives through Animate. sInstance points at
 * the most recently awakened instance.
 */
using UnityEngine;

public class CatCoinCounterManager : MonoBehaviour {
	
	public static CatCoinCounterManager sInstance;

	[SerializeField] private Transform	m_CountTransform;
	[SerializeField] private TextMeshHelper	m_CountFont;	// 高画質時はこちらを使う
	[SerializeField] private TextMesh	m_CountMesh;	// 通常画質の時はこちらを使う
	
	bool		m_IsAnimating;
	int			m_LastCount;
	int			m_TargetCount;
	float		m_Timer;
	
	public bool IsDisplayEnable() {
		return (!FriendIslandController.In()) && (SaveDataManager.GetSaveData() != null) && (SaveDataManager.GetSaveData().m_secondIslandData != null);
	}
	
	void Awake() {
		sInstance = this;
	}

	// Use this for initialization
	void Start () {
		if (IsDisplayEnable()) {
			gameObject.SetActive(true);

			m_LastCount = PlayerController.GetCatCoin();
			SetCountText(m_LastCount);
		}
		else {
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_IsAnimating) {
			Animate();
		}
	}
	
	private void Animate() {
		m_Timer += Time.deltaTime;
		// The count-up is linear. For example, with a last count of 100, a target of 300 and a
		// timer of 0.5, it shows 200. Only the text changes here, and size and position are left
		// until the final SetCountText.
		m_CountFont.SetText(Util.Number2StringComma(m_LastCount + (int)((m_TargetCount-m_LastCount) * m_Timer)));
		
		// The final value is written only after the timer passes 1, which also clears the
		// overshoot that the linear formula can produce.
		if (m_Timer > 1.0f) {
			SetCountText(m_TargetCount);
			
			m_LastCount = m_TargetCount;
			m_Timer = 0;
			m_IsAnimating = false;
		}
	}
	
	public void SetCount(bool isAnimate) {
		m_IsAnimating = isAnimate;
		
		if (m_IsAnimating) {
			m_TargetCount = PlayerController.GetDisplayCatCoin();
		}
		else {
			m_LastCount = PlayerController.GetDisplayCatCoin();
			SetCountText(m_LastCount);
		}
	}
	
	private void SetCountText(int _money) {
		string moneyText = Util.Number2StringComma (_money);
		
		// The thresholds count the formatted string, commas included. For example, "1,234,567" has
		// length 9, which gives character size 7 and y -11.
		if (moneyText.Length > 9) {
			// ９ケタまでなら表示
			m_CountMesh.characterSize = 6.5f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -10.0f, m_CountTransform.localPosition.z);
		}
		else if (moneyText.Length > 8) {
			// ９ケタまでなら表示
			m_CountMesh.characterSize = 7.0f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -11.0f, m_CountTransform.localPosition.z);
		}
		else if (moneyText.Length > 6) {
			// ７ケタまでなら表示
			m_CountMesh.characterSize = 8f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -13.0f, m_CountTransform.localPosition.z);
		}
		else {
			// 通常表示
			m_CountMesh.characterSize = 10.0f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -15.0f, m_CountTransform.localPosition.z);
		}

		m_CountFont.SetText(moneyText);
	}
}
