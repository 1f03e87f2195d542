/*
 * Each popup registers with UIController.sInstance in Awake, so that instance must exist first;
 * Close only deactivates the object.
 */
using UnityEngine;

/// <summary>
/// UIController にまとめて閉じてもらうポップアップの基底
/// </summary>
public class BeanPopupBase : MonoBehaviour
{
	protected virtual void Awake()
	{
		UIController.sInstance.RegisterPopup(this);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}
}
