using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// すれ違いキャラのパラメータ: the traveller model, its parachute and its speech state.
/// </summary>
public class TravelerParam : OtherParamBase
{
	public GameObject Parachute;

	private bool m_isSpeech = false;
	private Transform m_speechAnchor;
	private float m_speechWait;
	private const float GOTO_UI_TIME = 0.3f;

	private TravelerCharaModel Model
	{
		get { return (TravelerCharaModel)m_param; }
	}

	/// <summary>
	/// The traveller's own words, or the common greeting naming its island when it has none.
	/// </summary>
	public List<string> GetSpeechText()
	{
		string text = Model.talkText;
		if (string.IsNullOrEmpty(text))
		{
			text = string.Format(GameString.GetString("TRAVELER_SPEECH"), Model.islandName, string.Empty);
		}
		return new List<string> { text };
	}

	/// <summary>
	/// Starts speaking: after the wait the traveller turns to the front and stays so until EndSpeech.
	/// </summary>
	public void SetSpeechState(Transform anchor, float wait)
	{
		m_isSpeech = true;
		m_speechAnchor = anchor;
		m_speechWait = wait;
	}

	public void EndSpeech()
	{
		m_isSpeech = false;
		m_speechAnchor = null;
	}

	public bool CanLike()
	{
		return Model.canLike;
	}

	public void SetLike()
	{
		Model.canLike = false;
		Model.likeCount++;
	}

	public override void UpdateParam()
	{
		if (!m_isSpeech)
		{
			return;
		}
		if (m_speechWait > 0f)
		{
			m_speechWait -= Time.deltaTime;
			if (m_speechWait <= 0f)
			{
				// The traveller comes up to the speech (or the screen's corner) and stays there until the speech ends.
				m_chara.ChangeState(CharacterState.GotoUI, new CharacterState_GotoUI.Parameter { time = GOTO_UI_TIME, target = m_speechAnchor, isComplete = () => !m_isSpeech });
			}
			return;
		}
		m_chara.SetFront();
		if (m_speechAnchor != null && m_speechAnchor.gameObject.activeInHierarchy == false)
		{
			// 吹き出しが閉じられた
			EndSpeech();
		}
	}
}
