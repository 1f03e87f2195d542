/*
 * Shows or hides four fence pieces and five soil patches on a placed flower bed so it matches
 * same-type objects around it. Awake caches the ObjectManager from the same GameObject. While the
 * object is fixed, each Update asks MapController which sides hold the same object type and
 * whether one lies under it. That pair of answers is cached, and the pieces are rewritten only
 * when the pair changes. While the object is not fixed, the standalone layout is applied every
 * frame and the cache is reset to NONE and False.
 */
using UnityEngine;

public class FlowerBedConnectFence2 : MonoBehaviour
{
	/// <summary>
	/// Three-state flag so the cache can hold an unset value; IsSameObjectTypeUnder results are
	/// only ever mapped to True or False, never None.
	/// </summary>
	private enum BoolCache
	{
		None,
		True,
		False,
	}
	
	/// <summary>
	/// The four fence pieces switched by Update, AllEnable and AllDisable; all must be assigned in
	/// the Inspector because they are dereferenced without null checks.
	/// </summary>
	[SerializeField]
	Transform	m_RU, m_LU, m_RD, m_LD;

	/// <summary>
	/// m_SoilCenter is the only patch whose visibility depends on the under result, and only in the
	/// DOWN_ALL, NON_LEFT_UP, NON_RIGH_UP and ALL cases; it is hidden in every other case.
	/// </summary>
	[SerializeField]
	Transform	m_SoilRD, m_SoilLD, m_SoilCenter, m_SoilRU, m_SoilLU;

	ObjectManager	m_ObjectManager;

	/// <summary>
	/// Starts at int.MinValue, and m_CachedUnderDirection starts at None, which Update never
	/// produces, so the first fixed frame can never match the cache and the pieces are always set
	/// once.
	/// </summary>
	DIRECTION	m_CachedDirection = (DIRECTION)int.MinValue;
	BoolCache	m_CachedUnderDirection;

	/// <summary>
	/// The ObjectManager must be on the same GameObject, otherwise the first Update throws when it
	/// calls IsFixed on null.
	/// </summary>
	void Awake()
	{
		m_ObjectManager = this.GetComponent<ObjectManager>();
	}

	void Update ()
	{
		if (m_ObjectManager.IsFixed ()) {
			DIRECTION coord = MapController.sInstance.GetSameCoordForDecoparts(m_ObjectManager.m_Coord, m_ObjectManager.m_ObjectType);
			BoolCache underCoord = MapController.sInstance.IsSameObjectTypeUnder(m_ObjectManager.m_Coord, m_ObjectManager.m_ObjectType) ? BoolCache.True : BoolCache.False;

			// Skips all SetActive calls when neither answer changed; a change in only the under
			// flag still re-runs the switch, even for directions that ignore it.
			if (coord == m_CachedDirection && underCoord == m_CachedUnderDirection)
				return ;

			m_CachedDirection = coord;
			m_CachedUnderDirection = underCoord;

			// Every case sets all nine pieces, with NONE and ALL setting the fences through
			// AllEnable or AllDisable, because pieces keep whatever state the previous case left;
			// a new case must do the same. For example, LEFT_UP hides only m_LU and shows only
			// m_SoilLU.
			switch (coord)
			{
			// Same layout as the not-fixed branch, so a bed that becomes fixed with this result
			// looks unchanged.
			case DIRECTION.NONE:
			{
				this.AllEnable();

				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (true);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			case DIRECTION.LEFT_UP:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);

			}
			break;
			case DIRECTION.LEFT_DOWN:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);

			}
			break;

			case DIRECTION.RIGHT_UP:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (true);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			case DIRECTION.RIGHT_DOWN:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (true);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;

			case DIRECTION.LEFT_ALL:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			case DIRECTION.UP_ALL:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (true);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);
			}	
			break;

			case DIRECTION.LEFT_UP_SYM:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (true);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			case DIRECTION.RIGHT_UP_SYM:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;

			// Worked case: with the same type under it, DOWN_ALL hides m_LD and m_RD and shows all
			// five soil patches; without it, m_SoilCenter stays hidden.
			case DIRECTION.DOWN_ALL:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (true);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (true);
				if (underCoord == BoolCache.True)
					m_SoilCenter.gameObject.SetActive (true);
				else
					m_SoilCenter.gameObject.SetActive (false);
			}	
			break;
			case DIRECTION.RIGHT_ALL:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (true);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;

			// -------------------------------------------

			case DIRECTION.NON_LEFT_UP:
			{
				m_LU.gameObject.SetActive (true);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (true);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (true);
				if (underCoord == BoolCache.True)
					m_SoilCenter.gameObject.SetActive (true);
				else
					m_SoilCenter.gameObject.SetActive (false);

			}
			break;
			case DIRECTION.NON_LEFT_DOWN:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (true);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (false);
				m_SoilRD.gameObject.SetActive (true);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;

			case DIRECTION.NON_RIGH_UP:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (true);
				m_RD.gameObject.SetActive (false);

				m_SoilRU.gameObject.SetActive (true);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (true);
				if (underCoord == BoolCache.True)
					m_SoilCenter.gameObject.SetActive (true);
				else
					m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			case DIRECTION.NON_RIGH_DOWN:
			{
				m_LU.gameObject.SetActive (false);
				m_LD.gameObject.SetActive (false);
				m_RU.gameObject.SetActive (false);
				m_RD.gameObject.SetActive (true);

				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (false);
				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (false);
				m_SoilCenter.gameObject.SetActive (false);
			}
			break;
			// -------------------------------------------
			case DIRECTION.ALL:
			{
				// All fences go; only m_SoilLD, m_SoilRD and, when underCoord is True,
				// m_SoilCenter stay visible.
				this.AllDisable ();

				m_SoilLD.gameObject.SetActive (true);
				m_SoilRD.gameObject.SetActive (true);
				m_SoilRU.gameObject.SetActive (false);
				m_SoilLU.gameObject.SetActive (false);
			
				if (underCoord == BoolCache.True)
					m_SoilCenter.gameObject.SetActive (true);
				else
					m_SoilCenter.gameObject.SetActive (false);

			}
			break;
			}
		} else {

			// Reapplied every frame without the cache check. The cache is then set to NONE and
			// False, so once the object is fixed with that same result, Update returns early,
			// because this layout already equals the NONE case.
			AllEnable();
			
			m_SoilLD.gameObject.SetActive (false);
			m_SoilRD.gameObject.SetActive (false);

			m_SoilRU.gameObject.SetActive (true);
			m_SoilLU.gameObject.SetActive (true);
			m_SoilCenter.gameObject.SetActive (false);

			m_CachedDirection = DIRECTION.NONE;
			m_CachedUnderDirection = BoolCache.False;
		}
	}

	/// <summary>
	/// Touches only the four fences; callers set the soil patches themselves afterwards.
	/// </summary>
	void AllEnable()
	{
		m_LU.gameObject.SetActive (true);
		m_LD.gameObject.SetActive (true);
		m_RU.gameObject.SetActive (true);
		m_RD.gameObject.SetActive (true);
	}

	/// <summary>
	/// Counterpart of AllEnable, called only by the ALL case.
	/// </summary>
	void AllDisable()
	{
		m_LU.gameObject.SetActive (false);
		m_LD.gameObject.SetActive (false);
		m_RU.gameObject.SetActive (false);
		m_RD.gameObject.SetActive (false);
	}
}
