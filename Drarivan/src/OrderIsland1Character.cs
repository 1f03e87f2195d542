/*
 * Drives one shop cat's sprite through a per-frame state machine: walking along a queue of points,
 * idling at the shop, a glad motion and a goodbye motion. Update dispatches on m_CharaState;
 * WAITDEFAULT, MOVEEND and NONE do nothing. Movement pops targets from m_TargetPosList and, when
 * the queue is empty, switches to m_AfterMoveState. The glad and goodbye motions set WAITDEFAULT
 * as that final state. Each state picks a facing and clip through SetCatAnimationVector, which
 * mirrors the body and every visible option part in m_CatManager.m_ActiveOptions.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderIsland1Character : MonoBehaviour
{
	public enum State
	{
		NONE = -1,
		WAITDEFAULT,
		MOVESTART,
		WAITSHOP,
		MOVEEND,
		CLEARMOTION,
		BYEBYEMOTION
	}

	protected enum AnimationType
	{
		NONE = -1,
		WAIT,
		WALK,
		RUN,
		GLAD
	}

	private const float m_GetAxRate = 0.04f;

	private const float m_GetPickaxeRate = 0.04f;

	public State m_CharaState;

	/// <summary>
	/// State entered once MoveStart runs out of targets.
	/// </summary>
	public State m_AfterMoveState = State.WAITSHOP;

	public OrderIsland1CatManager m_CatManager;

	public Transform m_OptionList;

	public exSprite m_Sprite;

	public exSpriteAnimation m_SpriteAnimation;

	public Vector3 m_LastPos;

	public Vector3 m_TargetPos;

	protected float m_AnimationTimer;

	public List<Vector3> m_TargetPosList = new List<Vector3>();

	/// <summary>
	/// Seconds until the waiting cat next changes facing; it starts at 5 and is then rerolled
	/// between 2 and 10.
	/// </summary>
	protected float m_ChangeTime = 5f;

	/// <summary>
	/// While set, the cat walks at speed 1 instead of running at 3. It is cleared on arrival.
	/// </summary>
	protected bool m_ByeByeFlag;

	/// <summary>
	/// Point the cat faces while waiting; only its direction relative to the cat matters.
	/// </summary>
	protected Vector3 m_RandomVector;

	private exSpriteAnimClip m_NowPlaying;

	public State CharaState => m_CharaState;

	private void Awake()
	{
		m_Sprite = GetComponent<exSprite>();
		m_SpriteAnimation = GetComponent<exSpriteAnimation>();
		m_OptionList = base.transform.FindChild("Option");
	}

	private void Update()
	{
		switch (m_CharaState)
		{
		case State.MOVESTART:
			MoveStart();
			break;
		case State.WAITSHOP:
			WaitShop();
			break;
		case State.CLEARMOTION:
			ClearMotion();
			break;
		case State.BYEBYEMOTION:
			ByeByeMotion();
			break;
		}
	}

	/// <summary>
	/// Positions are normalized through CharacterStateBase unless the caller says they already are.
	/// </summary>
	public void AddTargetPos(Vector3 position, bool noNormalize = false)
	{
		if (!noNormalize)
		{
			position = CharacterStateBase.NormalizePosition(position);
		}
		m_TargetPosList.Add(position);
	}

	/// <summary>
	/// positions must be non-empty: its first point becomes the current target, and the list itself
	/// becomes the queue. Entering the goodbye motion also makes SPECIAL option parts visible.
	/// </summary>
	public void SetCharaParam(State state, List<Vector3> positions)
	{
		m_AnimationTimer = 0f;
		SetCharaState(state);
		m_LastPos = base.transform.localPosition;
		m_TargetPosList = positions;
		m_TargetPos = m_TargetPosList[0];
		m_TargetPosList.RemoveAt(0);
		if (state == State.BYEBYEMOTION)
		{
			m_ByeByeFlag = true;
			Transform mabuta = m_OptionList.FindChild("MABUTA");
			if (mabuta != null)
			{
				mabuta.GetComponent<CatOptionManager>().m_ViewSpecialFlag = true;
			}
		}
		else
		{
			m_AfterMoveState = State.WAITSHOP;
		}
	}

	/// <summary>
	/// Entering WAITSHOP refreshes the order line list, but only while that dialog is open or in
	/// front.
	/// </summary>
	public void SetCharaState(State state)
	{
		m_CharaState = state;
		if (m_CharaState == State.WAITSHOP)
		{
			GameObject dialog = UIController._GetDialog("DialogOrderLine");
			if (dialog != null)
			{
				OrderLineDialog orderLineDialog = dialog.GetComponent<OrderLineDialog>();
				if (Singleton<DialogManager>.I.IsForefront(orderLineDialog) || Singleton<DialogManager>.I.HasOpenedDialog(orderLineDialog))
				{
					UIController.UpdateOrderLineList();
				}
			}
		}
	}

	protected void MoveStart()
	{
		// Progress is divided by the leg length, so the speed stays constant. Example: a 6-unit
		// leg while running takes 6/3 = 2 seconds.
		m_AnimationTimer += Time.deltaTime * ((!m_ByeByeFlag) ? 3f : 1f) / Vector3.Distance(m_LastPos, m_TargetPos);
		base.transform.localPosition = Vector3.Lerp(m_LastPos, m_TargetPos, m_AnimationTimer);
		SetCatAnimationVector(m_LastPos, m_TargetPos, (!m_ByeByeFlag) ? AnimationType.RUN : AnimationType.WALK);
		// At each arrival the next queued point starts a new leg from the current target. With no
		// points left, the cat gets a default facing point down-left and switches to the stored
		// final state.
		if (m_AnimationTimer >= 1f)
		{
			if (0 < m_TargetPosList.Count)
			{
				m_LastPos = m_TargetPos;
				m_TargetPos = m_TargetPosList[0];
				m_TargetPosList.RemoveAt(0);
				SetCharaState(State.MOVESTART);
			}
			else
			{
				m_TargetPos = default(Vector3);
				m_RandomVector = new Vector3(base.transform.localPosition.x - 1f, base.transform.localPosition.y - 1f, m_LastPos.z);
				SetCharaState(m_AfterMoveState);
				m_ByeByeFlag = false;
			}
			// Stopping the clip lets SetCatAnimationVector choose a new one on the next frame,
			// because it skips while a clip is playing.
			m_SpriteAnimation.Stop();
			m_AnimationTimer = 0f;
		}
	}

	protected void WaitShop()
	{
		m_AnimationTimer += Time.deltaTime;
		SetCatAnimationVector(base.transform.localPosition, m_RandomVector, AnimationType.WAIT);
		if (m_AnimationTimer >= m_ChangeTime)
		{
			m_AnimationTimer = 0f;
			m_ChangeTime = Random.Range(2f, 10f);
			Vector3 localPosition = base.transform.localPosition;
			List<OrderIsland1CatManager> visitCats = ShopLineManager.sInstance.m_VisitCats;
			// The cat at the head of the line faces up-right 95% of the time; the other cats face
			// down-left with the same odds.
			if (0 < visitCats.Count && base.name == visitCats[0].name)
			{
				m_RandomVector = new Vector3(localPosition.x + ((!(Random.value < 0.05f)) ? 1f : (-1f)), localPosition.y + ((!(Random.value < 0.05f)) ? 1f : (-1f)), localPosition.z);
			}
			else
			{
				m_RandomVector = new Vector3(localPosition.x + ((!(Random.value < 0.05f)) ? (-1f) : 1f), localPosition.y + ((!(Random.value < 0.05f)) ? (-1f) : 1f), localPosition.z);
			}
		}
	}

	protected void ClearMotion()
	{
		m_AnimationTimer += Time.deltaTime;
		Vector3 localPosition = base.transform.localPosition;
		SetCatAnimationVector(localPosition, new Vector3(localPosition.x - 1f, localPosition.y - 1f, localPosition.z), AnimationType.GLAD);
		// Plays glad for 4 seconds, then walks using whatever m_LastPos, m_TargetPos and
		// m_TargetPosList hold, and ends in WAITDEFAULT.
		if (m_AnimationTimer >= 4f)
		{
			m_AnimationTimer = 0f;
			m_AfterMoveState = State.WAITDEFAULT;
			SetCharaState(State.MOVESTART);
		}
	}

	protected void ByeByeMotion()
	{
		m_AnimationTimer += Time.deltaTime;
		Vector3 localPosition = base.transform.localPosition;
		SetCatAnimationVector(localPosition, new Vector3(localPosition.x - 1f, localPosition.y - 1f, localPosition.z), AnimationType.WAIT);
		// After a 3-second pause the cat leaves at walking speed and ends in WAITDEFAULT.
		if (m_AnimationTimer >= 3f)
		{
			m_AnimationTimer = 0f;
			m_ByeByeFlag = true;
			m_AfterMoveState = State.WAITDEFAULT;
			SetCharaState(State.MOVESTART);
		}
	}

	protected void SetCatAnimationVector(Vector3 pos1, Vector3 pos2, AnimationType type)
	{
		// Facing and clip change only between clips, so a playing animation is never cut off.
		if (m_SpriteAnimation.IsPlaying())
		{
			return;
		}
		bool isFirstWaiting = false;
		List<OrderIsland1CatManager> visitCats = ShopLineManager.sInstance.m_VisitCats;
		if (0 < visitCats.Count)
		{
			isFirstWaiting = (visitCats[0] == base.gameObject && m_CharaState == State.WAITSHOP);
		}
		bool isRight = pos1.x < pos2.x && !isFirstWaiting;
		// A negative x scale mirrors the sprite to face left. The same scale is applied to the
		// option parts.
		m_Sprite.scale = ((!isRight) ? new Vector2(-0.01062f, 0.01062f) : new Vector2(0.01062f, 0.01062f));
		// The front-facing clips are used when the target lies lower on screen.
		bool isFront = pos1.y > pos2.y;
		string animationName = string.Empty;
		switch (type)
		{
		case AnimationType.WALK:
			animationName = ((!isFront) ? "backwalk" : "walk");
			break;
		case AnimationType.RUN:
			animationName = ((!isFront) ? "runBack" : "runFlont");
			break;
		case AnimationType.GLAD:
			animationName = "glad";
			break;
		default:
			animationName = ((!isFront) ? "waitback" : "waitflont");
			break;
		}
		m_SpriteAnimation.Play(animationName);
		SetOptionVector(isFront, isRight, animationName);
	}

	protected void SetOptionVector(bool isFront, bool isRight, string animationName)
	{
		List<CatOptionManager> activeOptions = m_CatManager.m_ActiveOptions;
		int i = 0;
		for (int count = activeOptions.Count; i < count; i++)
		{
			CatOptionManager catOptionManager = activeOptions[i];
			// Null parts are skipped, and so are SPECIAL parts until m_ViewSpecialFlag is set.
			if (!(catOptionManager != null) || (catOptionManager.m_OptionType == CatOptionManager.PartType.SPECIAL && !catOptionManager.m_ViewSpecialFlag))
			{
				continue;
			}
			catOptionManager.SetAnimation(isFront, animationName);
			catOptionManager.GetComponent<exSprite>().scale = ((!isRight) ? new Vector2(-0.01062f, 0.01062f) : new Vector2(0.01062f, 0.01062f));
		}
	}

	private void AnimeEvent()
	{
	}
}
