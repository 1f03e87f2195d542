/*
 * A decoration part that lets up to m_MaxEnteringCount characters in through one entry point and
 * drives the house's lift, swing, door and light visuals. IsUsable checks capacity and the
 * character's distance to the turned entry point, counts the character in, and returns a
 * RoutineParam whose entry, threshold and wait points go through TransformPoint. Finish frees
 * every place at once by zeroing the count, and every busy query compares that count with the
 * maximum. PlaySwingAnimation starts the swing; StopSwingAnimation waits until the clip is at time
 * zero before stopping it. ResetAll stops both animations and returns the balloons, shadow and
 * plane offset to their defaults.
 */
using UnityEngine;
using System.Collections;

public class BalloonHouse : DecopartsManager
{
	private static string ANIM_BALLOON_LIFT = "BalloonHouseAnimation";
	private static string ANIM_BALLOON_SWING = "BalloonSwing";
	
	[SerializeField]
	protected Vector3 m_EntryPoint;
	[SerializeField]
	protected Vector3[] m_ThresholdPoint;
	[SerializeField]
	protected Vector3 m_WaitPoint;
	[SerializeField]
	protected int m_MaxEnteringCount = 1;

	[SerializeField]
	public float m_CharaOffsetY = 2f;

	private int m_EnteringCount;

	[SerializeField]
	public Transform m_BalloonObjects;
	[SerializeField]
	public exSprite m_Shadow;
	[SerializeField]
	private Animation m_SwingAnimation;
	[SerializeField]
	public float m_SwingStartTime = 3f;
	[SerializeField]
	public float m_SwingStopTime = 7f;
	
	private bool m_IsSwinging;

	[SerializeField]
	private GameObject m_OpenDoor;
	[SerializeField]
	private GameObject m_CloseDoor;
	[SerializeField]
	private GameObject m_Light;
	
	/// <summary>
	/// Filled lazily by GetLiftAnimation from the Animation component on this same GameObject.
	/// </summary>
	private Animation m_LiftAnimation;
	/// <summary>
	/// Taken in Awake so the stop coroutine can read the swing clip's playback time;
	/// m_SwingAnimation must already be set in the inspector when Awake runs.
	/// </summary>
	private AnimationState m_BalloonSwingAnimationState;

	private Vector3 m_BalloonDefaultLocalPosition = new Vector3(0f, 0f, 0f);
	private Vector2 m_ShadowDefaultScale = new Vector2(0.027f,0.027f);

	private Animation GetLiftAnimation()
	{
		if (m_LiftAnimation == null) {
			m_LiftAnimation = GetComponent<Animation>();
		}
		return m_LiftAnimation;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] thresholdPoint;
		public Vector3 waitPoint;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{m_EntryPoint});
	}

	/// <summary>
	/// True as soon as one character has been counted in, whereas IsAllBusy needs full capacity;
	/// with the default maximum of 1 the two agree.
	/// </summary>
	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// There is only one entry point, so every index reports the whole house's capacity.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount = 0;
	}

	protected override void Awake()
	{
		base.Awake();

		m_BalloonSwingAnimationState = m_SwingAnimation[ANIM_BALLOON_SWING];
		m_EnteringCount = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}
		Vector3 vec = chara.transform.localPosition - transform.localPosition;

		Vector3 pos = RevisionTurn(m_EntryPoint);
		// A maximum of zero or less means the house never takes anyone.
		if (0 < m_MaxEnteringCount) {
			if ((pos - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			if (m_MaxEnteringCount <= m_EnteringCount) {
				return null;
			}
			// The place is counted when the character is accepted, before it walks in; only Finish
			// gives it back, and it does so for all entrants together.
			m_EnteringCount++;
			RoutineParam param = new RoutineParam();
			param.entryPoint	= TransformPoint(m_EntryPoint);
			param.thresholdPoint = TransformPoint(m_ThresholdPoint);
			param.waitPoint		= TransformPoint(m_WaitPoint);
			return CreateParam(CharacterState.Decoparts_BalloonHouse, param);
		}
		return null;
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating()) {
			// If both clips exist, the second Play stops the first under Unity's default play
			// mode, so DecopartsTap2 is the one that stays playing.
			if (GetLiftAnimation().GetClip("DecopartsTap") != null) {
				GetLiftAnimation().Play("DecopartsTap");
			}
			if (GetLiftAnimation().GetClip("DecopartsTap2") != null) {
				GetLiftAnimation().Play("DecopartsTap2");
			}
		}
	}
	public virtual void PlayAnimation()
	{
	}

	public void PlayLiftAnimation()
	{
		GetLiftAnimation().Play(ANIM_BALLOON_LIFT);
	}
	public bool IsPlayingLiftAnimation()
	{
		return GetLiftAnimation().IsPlaying(ANIM_BALLOON_LIFT);
	}

	public void PlaySwingAnimation()
	{
		// The flag makes StopSwingAnimation start its stop coroutine only once for each start.
		m_IsSwinging = true;
		m_SwingAnimation.Play(ANIM_BALLOON_SWING);
	}
	public bool IsPlayingSwingAnimation()
	{
		return m_SwingAnimation.IsPlaying(ANIM_BALLOON_SWING);
	}
	public void StopSwingAnimation()
	{
		if (m_IsSwinging) {
			m_IsSwinging = false;
			StartCoroutine(_StopSwingAnimation());
		}
	}
	/// <summary>
	/// Checks once per frame and stops the swing only on a frame where the state's time reads
	/// exactly 0, so the balloons come to rest at the start pose.
	/// </summary>
	private IEnumerator _StopSwingAnimation()
	{
		while (true)
		{
			if(m_BalloonSwingAnimationState.time == 0f)
			{
				m_SwingAnimation.Stop(ANIM_BALLOON_SWING);
				break;
			}
			yield return null;
		}
		yield return null;
	}

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes this true for a destroyed object, so a destroyed house
		// reports that it is animating and PlayTapAnimation does nothing.
		if (this == null) {
			return true;
		}
		return GetLiftAnimation().isPlaying;
	}

	public void LightUp()
	{
		m_Light.SetActive(true);
	}

	public void LightDown()
	{
		m_Light.SetActive(false);
	}

	public void OpenDoor()
	{
		m_OpenDoor.SetActive(true);
		m_CloseDoor.SetActive(false);
	}

	public void CloseDoor()
	{
		m_OpenDoor.SetActive(false);
		m_CloseDoor.SetActive(true);
	}

	public void ResetAll()
	{
		GetLiftAnimation().Stop(ANIM_BALLOON_LIFT);
		m_IsSwinging = false;
		m_SwingAnimation.Stop(ANIM_BALLOON_SWING);
		// Needs a child named "Base" under the swing transform; its world rotation is set back to
		// identity.
		m_SwingAnimation.transform.FindChild("Base").rotation = Quaternion.Euler(Vector3.zero);
		m_BalloonObjects.localPosition = m_BalloonDefaultLocalPosition;
		m_Shadow.scale = m_ShadowDefaultScale;

		// The sprite on the house itself, if any, gets its offset set back to (0, 1).
		var plane = GetComponent<exSprite>();
		if (plane != null) {
			plane.offset = new Vector2(0f,1f);
		}
	}
}
