/*
 * Sends the character to a building under construction and repeats a cycle while a processing
 * facility or amusement building reports IsBuilding. In each cycle it climbs from a low offset to
 * a high offset above the building, hammers there, then drops back to the building's coordinate
 * and cheers. The hammer loop keeps the character on the work offset and re-applies its facing
 * whenever the object's turned flag changes. It also triggers the building cover animation
 * whenever the hammer sprite shows the "hamme02" frame. A processing facility is checked before an
 * amusement building.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Build : CharacterStateBase
{
	private const float MOVE_TIME = 1f;

	private bool m_IsBuilding;

	private GameObject m_GameObject;

	/// <summary>
	/// Offsets are added to the building's local position: the 2x2 pair for processing facilities,
	/// the 3x3 pair for amusement buildings. Up is the working spot and down is where the climb
	/// starts.
	/// </summary>
	private Vector3 m_2x2UpPosition = new Vector3(-0.2f, 4.7f, -0.1f);

	private Vector3 m_2x2DownPosition = new Vector3(-0.2f, 1.9f, -0.1f);

	private Vector3 m_3x3UpPosition = new Vector3(-0.3f, 5.7f, -0.05f);

	private Vector3 m_3x3DownPosition = new Vector3(-0.3f, 2.9f, -0.05f);

	private AmuseBuildingManager m_Amuse;

	private ProcessingFacilityManager m_Facility;

	private ObjectManager m_ObjManager;

	private Transform facilityTransform;

	public CharacterState_Build(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Build, CharacterStateType.Work)
	{
	}

	private Vector3 _GetFacilityPosition()
	{
		return facilityTransform.localPosition;
	}

	/// <summary>
	/// The facility is checked first; if the object has neither component, this logs an error and
	/// returns the origin.
	/// </summary>
	private Vector3 _GetWorkPosition()
	{
		if (m_Facility != null)
		{
			return facilityTransform.localPosition + m_2x2UpPosition;
		}
		if (m_Amuse != null)
		{
			return facilityTransform.localPosition + m_3x3UpPosition;
		}
		Debug.LogError("Invalid facility or amusement.");
		return Vector3.zero;
	}

	private void _SetWorkingDirection()
	{
		// Faces Left, passed through Character.IfLRTurn with the object's turned flag.
		character.Direction = Character.IfLRTurn(Character.DIRECTION.Left, _IsTurned());
	}

	private bool _IsTurned()
	{
		return m_ObjManager.HasTurned;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		m_GameObject = (param as GameObject);
		facilityTransform = m_GameObject.transform;
		m_ObjManager = m_GameObject.GetComponent<ObjectManager>();
		m_Facility = m_GameObject.GetComponent<ProcessingFacilityManager>();
		m_Amuse = m_GameObject.GetComponent<AmuseBuildingManager>();
		Vector2Int entryCoord = m_ObjManager.m_Coord;
		// The object is the move target only while the character walks to it; on resume the
		// character is placed at the object's coordinate instead.
		RegisterMoveTarget(m_ObjManager);
		if (resumed)
		{
			SetPosition(MapController.sInstance.GetPositionByCoord(entryCoord));
		}
		else
		{
			int size = m_ObjManager.EdgeLength();
			// Two candidate offsets are derived from the edge length; a 2-tile edge gives (-1,1)
			// and (0,2).
			GotoRunning(m_ObjManager, new Vector2Int[] { new Vector2Int(-size + 1, size - 1), new Vector2Int(-size + 2, size) }, false);
			yield return null;
		}
		UnregisterMoveTarget();
		if (m_Facility != null)
		{
			while (m_Facility.IsBuilding)
			{
				RunAsyncAndBlockedResume(_GotoWorkPoint(resumed, m_2x2UpPosition, m_2x2DownPosition), null, null);
				yield return null;
				RunAsyncAndBlockedResume(_PlayFacilityWorkAnimation(m_Facility), null, null);
				yield return null;
				RunAsyncAndBlockedResume(_BackToEntry(), null, null);
				yield return null;
				// Only the first pass can be a resumed one; later passes animate the climb.
				resumed = false;
			}
		}
		else if (m_Amuse != null)
		{
			while (m_Amuse.IsBuilding)
			{
				RunAsyncAndBlockedResume(_GotoWorkPoint(resumed, m_3x3UpPosition, m_3x3DownPosition), null, null);
				yield return null;
				RunAsyncAndBlockedResume(_PlayAmuseWorkAnimation(m_Amuse), null, null);
				yield return null;
				RunAsyncAndBlockedResume(_BackToEntry(), null, null);
				yield return null;
				resumed = false;
			}
		}
		yield return null;
	}

	private IEnumerator _GotoWorkPoint(bool resumed, Vector3 upPosition, Vector3 downPosition)
	{
		if (resumed)
		{
			SetPosition(m_GameObject.transform.localPosition + upPosition);
		}
		else
		{
			character.SetFront();
			PlayLoop(CharaAnime.Wait);
			yield return null;
			float now = 0f;
			Vector3 fromPos = m_GameObject.transform.localPosition + downPosition;
			Vector3 toPos = m_GameObject.transform.localPosition + upPosition;
			// Climbs over about one second. Clamp01 stops overshoot on the last frame, and the
			// position is set exactly afterwards.
			while (now < 1f)
			{
				now += Time.deltaTime;
				SetPosition(Vector3.Lerp(fromPos, toPos, Mathf.Clamp01(now)));
				yield return null;
			}
			SetPosition(m_GameObject.transform.localPosition + upPosition);
		}
	}

	private IEnumerator _PlayFacilityWorkAnimation(ProcessingFacilityManager facility)
	{
		bool isTurned = _IsTurned();
		_SetWorkingDirection();
		animeManager.PlayLoop(CharaAnime.Hammer);
		yield return null;
		// Looks up the child named "hamme" after the hammer loop has started.
		exSprite hammeSprite = character.transform.FindChild("hamme").GetComponent<exSprite>();
		while (facility.IsBuilding)
		{
			if (isTurned != _IsTurned())
			{
				_SetWorkingDirection();
				isTurned = _IsTurned();
			}
			SetPosition(_GetWorkPosition());
			if (hammeSprite.textureName == "hamme02" && facility.m_BuildingCoverAnimationManager != null)
			{
				facility.m_BuildingCoverAnimationManager.AnimateChildren(facility.m_BuildingCoverAnimationManager.transform);
			}
			yield return null;
		}
	}

	private IEnumerator _PlayAmuseWorkAnimation(AmuseBuildingManager amuse)
	{
		bool isTurned = _IsTurned();
		_SetWorkingDirection();
		animeManager.PlayLoop(CharaAnime.Hammer);
		yield return null;
		exSprite hammeSprite = character.transform.FindChild("hamme").GetComponent<exSprite>();
		while (amuse.IsBuilding)
		{
			if (isTurned != _IsTurned())
			{
				_SetWorkingDirection();
				isTurned = _IsTurned();
			}
			SetPosition(_GetWorkPosition());
			if (hammeSprite.textureName == "hamme02")
			{
				amuse.m_BuildingCoverAnimationManager.AnimateChildren(amuse.m_BuildingCoverAnimationManager.transform);
			}
			yield return null;
		}
	}

	private IEnumerator _BackToEntry()
	{
		SetPosition(GetPositionByCoord(m_ObjManager.m_Coord));
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
	}
}
