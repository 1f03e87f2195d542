/*
 * A parade car that steers and throttles a particle effect by its facing, mirrors its front and
 * back parts, and swaps shadow objects depending on whether it has left its start position. Awake
 * caches the emitter and animator from the particle object, and UpdateBase drives both on each
 * call: emission follows IsMoving, and the animator's X force follows the facing. UpdateSprite
 * uses nowDirection for mirroring and visibility, and UpdateCharaAnime forces the wait animation
 * only while moving.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParadeStarShooting : ParadeCarBase
{
	[SerializeField] private GameObject		m_frontObj;			// 前側
	[SerializeField] private GameObject		m_backObj;			// 後側
	[SerializeField] public GameObject particle;

	[SerializeField] private GameObject m_NonActiveShadows;	// 無効な影オブジェクト
	[SerializeField] private List<GameObject> m_Shadows;	// オブジェクト中にある影達

	private ParticleEmitter particleEmitter;
	private ParticleAnimator particleAnimator;

	public void	Awake()
	{
		// Both components are looked up once here, and UpdateBase dereferences them without null
		// checks, so the particle object must carry both.
		particleEmitter = particle.GetComponent<ParticleEmitter>();
		particleAnimator = particle.GetComponent<ParticleAnimator>();
	}

    public override void RootSearchAction() {
		// Returns early when no character rides; nothing else follows the check in either case.
		if(!CheckRideChara()) return;
	}

	/// <summary>
	/// スプライトを根っこから探し出すメソッド
	/// </summary>
	private void GetSprites(Transform _root, ref List<exSprite> _list)
	{
		// Depth-first walk: a node's own exSprite is appended before its children's, and the
		// caller's list is only added to, never cleared.
		exSprite sprite = _root.GetComponent<exSprite>();

		if(sprite != null)
		{
			_list.Add(sprite);
		}
		
		for(int i=0; i<_root.childCount; i ++)
		{
			Transform _child = _root.GetChild(i);

			GetSprites(_child, ref _list);
		}
	}

	public override void UpdateSprite()
	{
		// 反転フラグ
		bool hturn = !(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Left);

		// 前オブジェクトの位置修正
		Vector3 front = m_frontObj.transform.localPosition;
		// X is forced to its magnitude, positive when facing Back or Left and negative otherwise;
		// e.g. x = -0.4 facing Left becomes 0.4, and facing Right becomes -0.4.
		m_frontObj.transform.localPosition = new Vector3((
			(Mathf.Abs(front.x) * ((hturn == false) ? 1 : -1))),
			front.y,
			front.z);

		Vector3 back = m_backObj.transform.localPosition;
		m_backObj.transform.localPosition = new Vector3((
			(Mathf.Abs(back.x) * ((hturn == false) ? 1 : -1))),
			back.y,
			back.z);

		// Directions other than these four leave both objects' active state as it was.
		switch (nowDirection)
		{
			case Character.DIRECTION.Left:
			case Character.DIRECTION.Right:
				m_frontObj.SetActive(true);
				m_backObj.SetActive(false);
				
				break;

			case Character.DIRECTION.Back:
			case Character.DIRECTION.BackRight:
				m_frontObj.SetActive(false);
				m_backObj.SetActive(true);
				
				break;
		}
	}

	public override void UpdateCharaAnime(bool force = false)
	{
		if (IsMoving())
		{
			charaAnime = CharaAnime.Wait;
		}
	}

	public override void UpdateBase()
	{
		float targetForces = 0;

		if (IsMoving())
		{
			// Directions not handled below keep this starting value and a zero target force.
			float angle = particle.transform.localRotation.z;

			switch (nowDirection)
			{
				case Character.DIRECTION.Left:
					angle = -75f;
					targetForces = -3f;
					break;

				case Character.DIRECTION.Right:
					angle = 75f;
					targetForces = 3f;
					break;

				case Character.DIRECTION.Back:
					angle = 255f;
					targetForces = -3f;
					break;

				case Character.DIRECTION.BackRight:
					angle = -255f;
					targetForces = 3f;
					break;
			}

			particle.transform.localRotation = Quaternion.Euler(new Vector3(particle.transform.localRotation.x, particle.transform.localRotation.y, angle));

			particleEmitter.emit = true;
		}
		else
		{
			// 停止時は放出しない
			particleEmitter.emit = false;
		}

		// Only X is replaced, so a stopped car ends with zero sideways force while Y and Z keep
		// their current values.
		particleAnimator.force = new Vector3(targetForces, particleAnimator.force.y, particleAnimator.force.z);

		// 開始位置にいるときは無効な影を表示する
		if (startPos.x == transform.localPosition.x && startPos.y == transform.localPosition.y)
		{
			// Exact float equality on X and Y, so any drift from startPos, however small, switches
			// to the active shadows.
			m_NonActiveShadows.SetActive(true);

			for (int i = 0; i < m_Shadows.Count; i++)
			{
				m_Shadows[i].SetActive(false);
			}
		}
		else
		{
			m_NonActiveShadows.SetActive(false);

			for (int i = 0; i < m_Shadows.Count; i++)
			{
				m_Shadows[i].SetActive(true);
			}
		}
	}
}
