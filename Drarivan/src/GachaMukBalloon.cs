/*
 * Balloon that adds a fly balloon for each entry and an on-top display, both addressed by the
 * RoutineParam index. Awake hides the on-top object, and Release hides it again once the part is
 * no longer busy.
 */
using UnityEngine;

/// <summary>
/// ガチャピン・ムックの気球: Balloon に、降りた後で風船につかまって飛ぶ演出を加えたもの
/// </summary>
public class GachaMukBalloon : Balloon
{
	[SerializeField] private GachaMuk_FlyBalloon[] m_FlyBalloons;	// 入口ごとの風船
	[SerializeField] private GameObject m_OnTopObject;				// 上空に着いた時の表示
	[SerializeField] private SoundManager.SE[] m_OnTopSE = { SoundManager.SE.gachayahho1, SoundManager.SE.mukuyeah1 };
	[SerializeField] private SoundManager.SE m_FlySE = SoundManager.SE.BALLOON;

	protected override void Awake()
	{
		// This is assigned before base.Awake runs, so anything the base does with changeState
		// during Awake sees this state.
		changeState = CharacterState.Decoparts_GachaMukBalloon;
		base.Awake();
		SetOnTop(false);
	}

	public void Assign(CharacterState_Decoparts_GachaMukBalloon chara, RoutineParam param)
	{
		// The partner is stored in the slot of its param index.
		m_Partners[param.index] = chara;
	}

	public void Release(CharacterState_Decoparts_GachaMukBalloon chara, RoutineParam param)
	{
		_Release(chara, param);
		if (!IsBusy()) {
			SetOnTop(false);
		}
	}

	public new CharacterState_Decoparts_GachaMukBalloon GetPartner(RoutineParam param)
	{
		// The as cast yields null when the stored partner is a different state type.
		return _GetPartner(param) as CharacterState_Decoparts_GachaMukBalloon;
	}

	public void SetOnTop(bool onTop)
	{
		if (m_OnTopObject != null) {
			m_OnTopObject.SetActive(onTop);
		}
	}

	public void PlayOnTopSE()
	{
		// Range excludes the length, so the voice is picked evenly from the whole array.
		EL_Singleton<SoundManager>.GetInstance().Play(m_OnTopSE[Random.Range(0, m_OnTopSE.Length)], -1);
	}

	public void PlayFlySE()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(m_FlySE, -1);
	}

	public void ShowBalloon(RoutineParam param, bool show)
	{
		m_FlyBalloons[param.index].Show(show);
	}

	public void SetBalloonLR(RoutineParam param, bool right)
	{
		m_FlyBalloons[param.index].SetLR(right);
	}

	public void SetBalloon(RoutineParam param, Vector3 position)
	{
		m_FlyBalloons[param.index].SetPos(position);
	}
}
