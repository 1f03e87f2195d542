/*
 * Moves a fishing float through a cast: Reset readies it for a fishing point, Throw arcs it onto
 * the water and reports landing, and CreateRipple starts it attracting fish. Hit and Catchup stop
 * it attracting. While it floats, fish heads entering its trigger are told to approach and kept in
 * a set, so they can be released on exit or by ClearApproachFish. Reset, Throw and Catchup each
 * stop all running coroutines first, so only one movement runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 釣りの浮き。投げて着水したら、近くの魚（FishHeadの当たり）を寄せる
/// </summary>
public class Float : MonoBehaviour
{
	[SerializeField] private float		m_ThrowTime = 0.8f;
	[SerializeField] private float		m_ThrowHeight = 3f;
	[SerializeField] private float		m_CatchupSpeed = 15f;
	[SerializeField] private GameObject	m_RipplePrefab;

	private FishingPoint	m_Point;
	private bool			m_IsFloating;
	/// <summary>
	/// Fish currently told to approach. The set stops one fish from being registered twice on
	/// repeated trigger entries.
	/// </summary>
	private HashSet<Fish>	m_ApproachFish = new HashSet<Fish>();

	/// <summary>
	/// 投げる前の状態に戻す
	/// </summary>
	public void Reset(FishingPoint point)
	{
		StopAllCoroutines();
		ClearApproachFish();
		m_Point = point;
		m_IsFloating = false;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// fromからtoへ山なりに投げ、着水したらonLandingを呼ぶ
	/// </summary>
	public void Throw(Vector3 from, Vector3 to, Action onLanding)
	{
		StopAllCoroutines();
		StartCoroutine(_Throw(from, to, onLanding));
	}

	IEnumerator _Throw(Vector3 from, Vector3 to, Action onLanding)
	{
		float time = 0f;
		while (time < m_ThrowTime)
		{
			float t = time / m_ThrowTime;
			Vector3 p = Vector3.Lerp(from, to, t);
			// Parabolic arc whose height peaks at m_ThrowHeight halfway: at t = 0.5 it adds 3 with
			// the default.
			p.y += m_ThrowHeight * 4f * t * (1f - t);
			transform.position = p;
			time += Time.deltaTime;
			yield return null;
		}
		// Snaps exactly onto the target, because the loop ends before t reaches 1.
		transform.position = to;
		if (onLanding != null)
		{
			onLanding();
		}
	}

	/// <summary>
	/// 着水の波紋。ここから魚が寄ってくる
	/// </summary>
	public void CreateRipple()
	{
		m_IsFloating = true;
		if (m_RipplePrefab != null)
		{
			GameObject ripple = Instantiate(m_RipplePrefab);
			ripple.transform.position = transform.position;
			OneShot oneShot = ripple.GetComponent<OneShot>();
			if (oneShot != null)
			{
				oneShot.SetOneShot(1.0f);
			}
		}
	}

	/// <summary>
	/// 魚が食いついた：沈めて、他の魚は寄せない
	/// </summary>
	public void Hit()
	{
		m_IsFloating = false;
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim["Hit"] != null)
		{
			anim.Play("Hit");
		}
	}

	/// <summary>
	/// 竿先へ巻き上げる
	/// </summary>
	public void Catchup(FishingRod rod)
	{
		m_IsFloating = false;
		StopAllCoroutines();
		StartCoroutine(_Catchup(rod.GetTopPointTransform()));
	}

	IEnumerator _Catchup(Transform target)
	{
		// Moves toward the rod tip at m_CatchupSpeed units per second, snapping when a step would
		// overshoot. Stops within 0.1 units (squared distance 0.01) or when the target is gone.
		while (target != null && (transform.position - target.position).sqrMagnitude > 0.01f)
		{
			Vector3 delta = target.position - transform.position;
			float step = m_CatchupSpeed * Time.deltaTime;
			transform.position = (delta.magnitude <= step) ? target.position : transform.position + delta.normalized * step;
			yield return null;
		}
	}

	/// <summary>
	/// 寄ってきている魚を離す
	/// </summary>
	public void ClearApproachFish()
	{
		foreach (Fish fish in m_ApproachFish)
		{
			if (fish != null)
			{
				fish.ApproachFloat(false);
			}
		}
		m_ApproachFish.Clear();
	}

	void OnTriggerEnter(Collider collider)
	{
		FishHead head = collider.gameObject.GetComponent<FishHead>();
		// Ignores non-head colliders, a float that has not landed or has already been hit, and
		// escaping fish.
		if (head == null || !m_IsFloating || head.fish.IsEscaping) return;
		// HashSet.Add returns false for a fish already in the set, so ApproachFloat(true) is sent
		// once per fish.
		if (m_ApproachFish.Add(head.fish))
		{
			head.fish.ApproachFloat(true, this, m_Point);
		}
	}

	void OnTriggerExit(Collider collider)
	{
		FishHead head = collider.gameObject.GetComponent<FishHead>();
		// Only fish that were registered get released.
		if (head == null || !m_ApproachFish.Remove(head.fish)) return;
		head.fish.ApproachFloat(false);
	}
}
