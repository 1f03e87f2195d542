/*
 * A level-up result dialog for a facility decoration. SetParam resets it, fills the item name and
 * the production-time difference between the two levels, and shows the level objects up to the old
 * level. Once opening finishes, Opened runs a state machine each frame. EFFECT reveals one more
 * level object, with smoke and a sound, every 0.2 seconds until the new level is reached.
 * EFFECT_FINISH then waits about half a second and plays a sound, and COMPLETE idles.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogFacilityDecoLevelUp : DialogBase
{
	/// <summary>状態</summary>
	public enum STATE
	{
		/// <summary>待機中</summary>
		WAIT,
		/// <summary>演出</summary>
		EFFECT,
		/// <summary>エフェクト後の余白</summary>
		EFFECT_FINISH,
		/// <summary>完了</summary>
		COMPLETE,
		/// <summary>個数</summary>
		NUM,
	}

	public GameObject SmokeParticlePrefab;

	public TextMeshHelper m_NameText;			//!< 名前
	public TextMeshHelper m_AccountText;		//!< 生産時間（左）
	public TextMeshHelper m_AccountText1;		//!< 生産時間（右）
	public TextMeshHelper m_AccountText2;		//!< 生産時間（右）
	public GameObject     m_BonusObj;			//!< ボーナスフレーム

	public System.Action m_OnClose;

	/// <summary>
	/// Starts at WAIT; FinishOpen moves it to EFFECT.
	/// </summary>
	private STATE m_State2 = STATE.WAIT;
	/// <summary>
	/// Shared by EFFECT and EFFECT_FINISH, and reset to zero at each reveal.
	/// </summary>
	private float m_Time;						//!< 演出用時間

	/// <summary>
	/// Offset above m_PrevLevel of the next level object to reveal.
	/// </summary>
	private int m_Count = 1;
	private int m_PrevLevel;					//!< 前回のレベル
	private int m_NowLevel;						//!< 今回のレベル
	public GameObject[] m_LevelObj;				//!< レベル毎のオブジェクト

	/// <summary>
	/// Smoke instances are kept so that Clear can destroy them on the next SetParam.
	/// </summary>
	private List<GameObject> m_ParticleList = new List<GameObject>();

	//------------------------------------------------------------
	/// <summary>
	/// クリア
	/// </summary>
	//------------------------------------------------------------
	private void Clear()
	{
		m_State2 = STATE.WAIT;
		m_Time = 0.0f;
		m_Count = 1;
		m_PrevLevel = 0;
		m_NowLevel = 0;
		//!< リスト削除
		for(int i = 0; i < m_ParticleList.Count; ++i)
		{
			if(m_ParticleList[i] != null)
			{
				Destroy(m_ParticleList[i]);
			}
		}
		//!< リストクリア
		m_ParticleList.Clear();
	}

	//------------------------------------------------------------
	/// <summary>
	/// パラメータの設定
	/// </summary>
	/// <param name="item">アイテムの種類</param>
	/// <param name="prevLevel">前回のレベル</param>
	/// <param name="nowLevel">今回のレベル</param>
	//------------------------------------------------------------
	public void SetParam(ItemList item, int prevLevel, int nowLevel)
	{
		// Clear runs first, so a reused dialog drops the old state and smoke.
		Clear();
		m_PrevLevel = prevLevel;
		m_NowLevel = nowLevel;

		string str = GameString.GetString(item.ToString());

		//!< 名前設定
		if(m_NameText != null)
		{
			m_NameText.SetText(str);
			// Places m_AccountText2 at an x equal to the byte count GetByteCount reports for the
			// name.
			m_AccountText2.transform.localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_NameText.m_TextMesh), 0, -0.01f);
		}

		//!< パラメータレコードの取得
		FacilityDecoCsv.LevelParam record1 = GameController.GetFacilityDecoLevelParam(item, prevLevel);
		FacilityDecoCsv.LevelParam record2 = GameController.GetFacilityDecoLevelParam(item, nowLevel);

		// Hidden by default; it is shown for a new level of 3 or more only when both level records
		// exist.
		if(m_BonusObj != null) m_BonusObj.SetActive(false);

		if(record1 != null && record2 != null)
		{
			//!< ボーナスフレーム表示
			if(nowLevel >= 3 && m_BonusObj != null)
			{
				m_BonusObj.SetActive(true);
			}

			if(m_AccountText != null)
			{
				//!< 生産時間
				m_AccountText.text = FacilityDecoCsv.LevelParam.GetTime(record1.ProductionTime - record2.ProductionTime);
			}

			if(m_AccountText1 != null)
			{
				str = m_AccountText.text;
				// m_AccountText1 is placed after the time text, using the same byte-count offset.
				m_AccountText1.transform.localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_AccountText.m_TextMesh), 0, -0.01f);
			}
		}
		for(int i = 0; i < m_LevelObj.Length; ++i)
		{
			if(m_LevelObj[i] == null) continue;
			// Objects 0 through prevLevel are shown; for example, prevLevel 2 shows indexes 0, 1
			// and 2.
			if(i <= prevLevel)
			{
				m_LevelObj[i].SetActive(true);
			}
			else
			{
				m_LevelObj[i].SetActive(false);
			}
		}
	}

	//------------------------------------------------------------
	/// <summary>
	/// コールバック設定
	/// </summary>
	/// <param name="onClose">終了した時の処理</param>
	//------------------------------------------------------------
	public void SetCallback(System.Action onClose)
	{
		m_OnClose = onClose;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if(iButton.name != null)
		{
			switch(iButton.name)
			{
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
			}
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		m_State2 = STATE.EFFECT;
	}

	protected override void Opened()
	{
		CheckTouch();
		switch (m_State2)
		{
		case STATE.WAIT:
			StateWait();
			break;
		case STATE.EFFECT:
			StateEffect();
			break;
		case STATE.EFFECT_FINISH:
			StateEffectFinish();
			break;
		case STATE.COMPLETE:
			StateComplete();
			break;
		}
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		if(m_OnClose != null)
		{
			// The callback is cleared after the call, so it runs once per SetCallback.
			m_OnClose();
			m_OnClose = null;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	//------------------------------------------------------------
	/// <summary>
	/// 待機
	/// </summary>
	//------------------------------------------------------------
	private void StateWait()
	{
	}

	//------------------------------------------------------------
	/// <summary>
	/// エフェクト中
	/// </summary>
	//------------------------------------------------------------
	private void StateEffect()
	{
		// Goes straight to EFFECT_FINISH when the level did not rise, when the old level is
		// already at or past the last object, or when no smoke prefab is set.
		if(m_PrevLevel >= m_NowLevel || m_PrevLevel >= m_LevelObj.Length - 1 || SmokeParticlePrefab == null)
		{
			m_State2 = STATE.EFFECT_FINISH;
			return;
		}

		m_Time += Time.deltaTime;
		if(m_Time >= 0.2f)
		{
			m_Time = 0.0f;
			GameObject smoke = GameObject.Instantiate(SmokeParticlePrefab);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GoddessTap);
			// Reveals object m_PrevLevel + m_Count. For example, going from 1 to 3 reveals index 2
			// and then index 3, 0.2 seconds apart, and then switches state.
			m_LevelObj[m_PrevLevel + m_Count].SetActive(true);
			if(smoke != null)
			{
				m_ParticleList.Add(smoke);
				Vector3 pos = m_LevelObj[m_PrevLevel + m_Count].transform.position;
				pos.z -= 1.0f;
				// The local position is reset before the world position is set beside the revealed
				// object, one unit nearer on z.
				smoke.transform.localPosition = Vector3.zero;
				smoke.transform.position = pos;
			}

			if(m_PrevLevel + m_Count >= m_NowLevel)
			{
				m_State2 = STATE.EFFECT_FINISH;
			}
			else
			{
				m_Count++;
			}
		}
	}

	//------------------------------------------------------------
	/// <summary>
	/// エフェクト終了後の余白中
	/// </summary>
	//------------------------------------------------------------
	private void StateEffectFinish()
	{
		// Counts on from the last reveal's reset, giving a pause of about 0.5 seconds before the
		// sound.
		m_Time += Time.deltaTime;
		if(m_Time >= 0.5f)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet);
			m_State2 = STATE.COMPLETE;
		}
	}

	//------------------------------------------------------------
	/// <summary>
	/// 完了
	/// </summary>
	//------------------------------------------------------------
	private void StateComplete()
	{
	}
}
