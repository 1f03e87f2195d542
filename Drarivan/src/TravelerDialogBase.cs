/*
 * Base for the traveler dialog pages. Subclasses supply Initialize and button handling. Open and
 * Close scale the page from 0 to 1, or back, over MENU_TIME with a cubic ease-out and then run an
 * optional callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class TravelerDialogBase : MonoBehaviour {
	protected Transform m_cacheTrans;

	protected readonly float MENU_TIME = 0.2f;
	private readonly Vector3 VECTOR3_ONE = Vector3.one;
	private readonly Vector3 VECTOR3_ZERO = Vector3.zero;

	//---------------------------------------------------------------------
	public virtual void AddScroll(Vector3 v){}
	public virtual void OnUpdate(){}
	protected abstract void OnPressed(ButtonManager btn);
	public abstract void Initialize();

	//---------------------------------------------------------------------
	void Awake() {
		m_cacheTrans = transform;
	}

	public void Open(System.Action _action = null) {
		StartCoroutine(OpenMenu(MENU_TIME, _action));
	}

	public void Close(System.Action _action = null) {
		StartCoroutine(CloseMenu(MENU_TIME, _action));
	}

	protected IEnumerator OpenMenu(float _time, System.Action _onComplete = null) {
		// The page is forced to zero scale first, so opening always starts from nothing.
		m_cacheTrans.localScale = VECTOR3_ZERO;

		float t = 0.0f;
		while (t < _time) {
			// At t = 0.1 of 0.2 the ease-out input is 0.5, so the scale is already past the
			// halfway point.
			m_cacheTrans.localScale = Util.EasingCubicOut(t / _time, 0.0f, 1.0f) * (VECTOR3_ONE);
			t += Time.deltaTime;
			yield return null;
		}
		// Sets the exact end scale, because the last eased frame stops short of it.
		m_cacheTrans.localScale = VECTOR3_ONE;

		if (_onComplete != null) {
			_onComplete();
		}
	}

	protected IEnumerator CloseMenu(float _time, System.Action _onComplete = null) {
		m_cacheTrans.localScale = VECTOR3_ONE;

		float t = 0.0f;
		while (t < _time) {
			m_cacheTrans.localScale = Util.EasingCubicOut(t / _time, 1.0f, 0.0f) * (VECTOR3_ONE);
			t += Time.deltaTime;
			yield return null;
		}
		m_cacheTrans.localScale = VECTOR3_ZERO;

		if (_onComplete != null) {
			_onComplete();
		}
	}
}
