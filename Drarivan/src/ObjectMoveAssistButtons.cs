/*
 * Holds the decide, cancel and turn buttons shown while an object is moved, reached through the
 * static sInstance. Both pattern methods set the same target and show all three buttons alike,
 * except that the turn button is hidden for items on GameController's no-turn list. Decide and
 * cancel are passed on to TouchController; turn mirrors the target and then tells its
 * DecopartsManager, if it has one.
 */
using UnityEngine;

/// <summary>
/// 配置物を動かしている間に出る決定/キャンセル/反転ボタン
/// </summary>
public class ObjectMoveAssistButtons : MonoBehaviour
{
	public static ObjectMoveAssistButtons sInstance;

	[SerializeField]
	private GameObject m_DecideButton;
	[SerializeField]
	private GameObject m_CancelButton;
	[SerializeField]
	private GameObject m_TurnButton;

	/// <summary>
	/// 動かしている配置物
	/// </summary>
	public ObjectManager TargetObject { get; set; }

	void Awake()
	{
		// sInstance is set before the object is hidden, so it still refers to this component while
		// it is inactive; a later Awake replaces it.
		sInstance = this;
		// UIController.OpenObjectMoveAssistButtons で表示する
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 購入中・再配置中の並び
	/// </summary>
	public void PurchasePattern(ObjectManager target)
	{
		SetPattern(target);
	}

	/// <summary>
	/// 配置済みの物を動かすときの並び
	/// </summary>
	public void MovePattern(ObjectManager target)
	{
		SetPattern(target);
	}

	private void SetPattern(ObjectManager target)
	{
		TargetObject = target;
		m_DecideButton.SetActive(true);
		m_CancelButton.SetActive(true);
		// 向きを変えられない物は反転ボタンを出さない
		m_TurnButton.SetActive(!GameController.NotTurnObjectList().Contains(target.m_Item));
	}

	public bool IsDecideActive()
	{
		return gameObject.activeSelf && m_DecideButton.activeSelf;
	}

	public Transform GetDecideTransform()
	{
		return m_DecideButton.transform;
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.gameObject == m_DecideButton)
		{
			TouchController.sInstance.OnPushDecideButton();
		}
		else if (iButton.gameObject == m_CancelButton)
		{
			TouchController.sInstance.OnPushCancelButton();
		}
		else if (iButton.gameObject == m_TurnButton && TargetObject != null)
		{
			TargetObject.ObjectTurn();
			DecopartsManager deco = TargetObject.GetComponent<DecopartsManager>();
			if (deco != null)
			{
				deco.OnObjectTurn();
			}
		}
	}
}
