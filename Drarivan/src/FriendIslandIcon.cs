/*
 * Shows one island on the friend island map. SetupIconOnly fills in the owner's name, the
 * own-island mark and fireworks from a friend list entry, while Setup also scales the island and
 * keeps the IslandBox that taps need. The open animation can be snapped to its end or played,
 * optionally after a random delay held in one coroutine. That coroutine is cancelled before any
 * restart. A tap opens the own-island menu, or a friend menu whose callbacks visit the island
 * through the box or remove the friend.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 友達の島マップに浮かぶ島ひとつ。名前と花火を出し、タップで島のメニューを開く。
/// </summary>
public class FriendIslandIcon : MonoBehaviour
{
	[SerializeField]
	private Transform m_IslandRoot;
	[SerializeField]
	private TextMeshHelper m_NameText;
	[SerializeField]
	private GameObject m_MyIslandMark;
	[SerializeField]
	private Transform m_FireworksParent;
	[SerializeField]
	private float m_OpenDelayMax = 0.5f;

	private IslandBox m_Box;
	private FriendListInfoModel m_Info;
	private GameObject m_Fireworks;
	private Coroutine m_OpenRoutine;

	public int userId { get; private set; }
	public bool MyIsland { get; private set; }
	public FriendListDetailModel DetailInfo { get { return m_Info != null ? m_Info.friendDetail : null; } }

	/// <summary>
	/// 島マップに置く。iconOnly ならタップを受けない。
	/// </summary>
	public void Setup(IslandBox box, FriendListInfoModel info, bool my, Vector3 scale, bool iconOnly)
	{
		// A null m_Box makes ButtonReleased ignore taps.
		m_Box = iconOnly ? null : box;
		SetupIconOnly(info, my);
		m_IslandRoot.localScale = scale;
	}

	/// <summary>
	/// 見た目だけ作る(メニューや発見演出で使う)
	/// </summary>
	public void SetupIconOnly(FriendListInfoModel info, bool my)
	{
		m_Info = info;
		MyIsland = my;
		// info and info.friendDetail are read without null checks, so both must be set.
		userId = info.friendDetail.userId;
		m_NameText.SetText(info.friendDetail.name);
		m_MyIslandMark.SetActive(my);
		SetFireworks(info.fireworks);
	}

	public void ShowName(bool show)
	{
		m_NameText.gameObject.SetActive(show);
	}

	/// <summary>
	/// 花火が打ち上がっている間だけ島の上に出す
	/// </summary>
	public void SetFireworks(FireworksInfoModel fireworks)
	{
		// Writes the new state back into the stored entry, so the model matches what is shown.
		if (m_Info != null)
		{
			m_Info.fireworks = fireworks;
		}
		// The previous fireworks object is destroyed first, so at most one exists. Off, missing,
		// zero-limit or out-of-range fireworks leave none.
		DisableFireworksTrail();
		if (fireworks == null || !fireworks.on || fireworks.limit <= 0)
		{
			return;
		}
		GameObject[] prefabs = FriendIslandController.GetFireworkPrefabs();
		if (fireworks.typeId < 0 || prefabs.Length <= fireworks.typeId || prefabs[fireworks.typeId] == null)
		{
			return;
		}
		m_Fireworks = Object.Instantiate(prefabs[fireworks.typeId]);
		m_Fireworks.transform.parent = m_FireworksParent;
		m_Fireworks.transform.localPosition = Vector3.zero;
		m_Fireworks.transform.localScale = Vector3.one;
	}

	public void DisableFireworksTrail()
	{
		if (m_Fireworks != null)
		{
			Object.Destroy(m_Fireworks);
			m_Fireworks = null;
		}
	}

	/// <summary>
	/// 開くアニメの最後の姿にする
	/// </summary>
	public void ResetOpenAnimation()
	{
		StopOpenRoutine();
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim["OpenIsland"] != null)
		{
			// Setting the time to 1, then playing and sampling, jumps the island to the final pose
			// without playing through the animation.
			anim["OpenIsland"].normalizedTime = 1f;
			anim.Play("OpenIsland");
			anim.Sample();
		}
	}

	/// <summary>
	/// delay なら島ごとに少しずらして出す
	/// </summary>
	public void PlayOpenAnimation(bool delay)
	{
		StopOpenRoutine();
		if (delay)
		{
			// Each island waits a random 0 to m_OpenDelayMax seconds (0.5 by default), so the
			// openings are staggered.
			m_OpenRoutine = StartCoroutine(_DelayOpenAnimation(Random.Range(0f, m_OpenDelayMax)));
		}
		else
		{
			_PlayOpenAnimation();
		}
	}

	void StopOpenRoutine()
	{
		if (m_OpenRoutine != null)
		{
			StopCoroutine(m_OpenRoutine);
			m_OpenRoutine = null;
		}
	}

	IEnumerator _DelayOpenAnimation(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Cleared before playing, so a later StopOpenRoutine does not act on a finished coroutine.
		m_OpenRoutine = null;
		_PlayOpenAnimation();
	}

	void _PlayOpenAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim["OpenIsland"] != null)
		{
			anim["OpenIsland"].normalizedTime = 0f;
			anim.Play("OpenIsland");
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		if (m_Box == null || m_Info == null)
		{
			return;
		}
		if (MyIsland)
		{
			UIController.OpenDialog("DialogMyIslandMenu");
			return;
		}
		// Copied into locals so the menu callbacks keep this tap's box and id, even if Setup later
		// changes the fields.
		IslandBox box = m_Box;
		int id = userId;
		FriendIslandMenuDialog.SetUp(m_Info, () => box.Visit(this), () => MoveFriendIslandDialog.RemoveFriend(id));
		UIController.OpenDialog("DialogFriendIslandMenu");
	}
}
