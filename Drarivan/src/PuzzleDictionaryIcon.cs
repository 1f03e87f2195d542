/*
 * Shows one puzzle tile in the dictionary list. Initialize stores the puzzle id, item ids and tap
 * callback, sets the title, shows the thumbnail only when the puzzle is complete, and then calls
 * SetEnable. SetEnable switches between the locked and unlocked roots and the event highlights.
 * The event particle is created the first time a locked tile is shown in an event, then kept and
 * stopped whenever the tile is unlocked or not in an event. A tap passes the tile's id to the
 * callback.
 */
using System;
using UnityEngine;

public class PuzzleDictionaryIcon : MonoBehaviour
{
	[SerializeField]
	private GameObject m_lockRoot;

	[SerializeField]
	private GameObject m_unlockRoot;

	[SerializeField]
	private ItemIconSprite m_icon;

	[SerializeField]
	private TextMeshHelper m_noText;

	[SerializeField]
	private TextMeshHelper m_titleText;

	[SerializeField]
	private exSprite m_lockedBG;

	[SerializeField]
	private GameObject m_backLight;

	[SerializeField]
	private GameObject m_lightPiece;

	[SerializeField]
	private ItemIconSprite m_pieceIcon;

	[SerializeField]
	private TextMeshHelper m_pieceCountText;

	[SerializeField]
	private TextMeshHelper m_maxCountText;

	[SerializeField]
	private UnityEngine.Object m_eventParticle;

	private readonly Color EVENT_BG_COLOR = new Color(1f, 223f / 255f, 234f / 255f);

	private readonly Color LOCKED_BG_COLOR = new Color(216f / 255f, 226f / 255f, 240f / 255f);

	private readonly Color EVENT_TEXT_COLOR = new Color(1f, 83f / 255f, 101f / 255f);

	private readonly Color LOCKED_TEXT_COLOR = new Color(85f / 255f, 222f / 255f, 1f);

	private int m_id;

	private ItemList m_thumbnailID;

	private ItemList m_pieceID;

	private Action<int> m_onTapped;

	private bool m_isComplete;

	/// <summary>
	/// Created at most once per tile, as a child of it, and reused by later SetEnable calls.
	/// </summary>
	private ParticleSystem m_particle;

	public int GetID()
	{
		return m_id;
	}

	public void Initialize(int _id, ItemList _thumbnailId, ItemList _pieceID, string _title, bool _isComplete, bool isEvent, Action<int> _onTapped)
	{
		m_id = _id;
		m_thumbnailID = _thumbnailId;
		m_pieceID = _pieceID;
		m_onTapped = _onTapped;
		m_isComplete = _isComplete;
		m_titleText.SetText(_title);
		SetData();
		SetEnable(m_isComplete, isEvent);
	}

	public void SetEnable(bool isEnable, bool isEvent)
	{
		m_lockRoot.SetActive(!isEnable);
		m_unlockRoot.SetActive(isEnable);
		m_backLight.SetActive(isEvent);
		// The light piece shows only when the tile is unlocked and in an event.
		m_lightPiece.SetActive(isEnable ? isEvent : false);
		if (!isEnable)
		{
			m_lockedBG.color = ((!isEvent) ? LOCKED_BG_COLOR : EVENT_BG_COLOR);
			if (isEvent)
			{
				if (m_particle == null)
				{
					GameObject particleObject = (GameObject)UnityEngine.Object.Instantiate(m_eventParticle);
					particleObject.transform.parent = base.transform;
					particleObject.transform.localPosition = new Vector3(0f, 0f, -10f);
					particleObject.transform.localScale = Vector3.one;
					m_particle = particleObject.GetComponent<ParticleSystem>();
				}
			}
			else if (m_particle != null)
			{
				m_particle.Stop();
			}
		}
		else if (m_particle != null)
		{
			m_particle.Stop();
		}
	}

	public void SetPieceCount(int cnt, int max, bool isEvent)
	{
		// The count is clamped to max, so 30 of 24 shows "24" beside "/24".
		m_pieceCountText.SetText((cnt <= max) ? cnt.ToString() : max.ToString());
		m_pieceCountText.Color = ((!isEvent) ? LOCKED_TEXT_COLOR : EVENT_TEXT_COLOR);
		m_maxCountText.SetText("/" + max);
		m_maxCountText.Color = Color.white;
		m_pieceIcon.SetSprite(m_pieceID);
	}

	/// <summary>
	/// Passes this tile's id to the callback given to Initialize, if one was set.
	/// </summary>
	private void ButtonReleased(ButtonManager btn)
	{
		if (m_onTapped != null)
		{
			m_onTapped(m_id);
		}
	}

	private void SetData()
	{
		if (m_isComplete)
		{
			m_icon.gameObject.SetActive(true);
			m_icon.SetSprite(m_thumbnailID);
		}
		else
		{
			m_icon.gameObject.SetActive(false);
		}
	}
}
