/*
 * Holds a pending app-update request in static state, and when polled, shows a confirm dialog
 * whose Yes button opens the store page. The request type decides between the force and recommend
 * dialogs. isOpened stops a second dialog from opening once one is shown.
 */
using System;
using UnityEngine;

public class ApvController
{
	public enum UpdateType
	{
		NONE = 0,
		RECOMMEND,
		FORCE,
	}

	static private UpdateType m_RequestUpdate = UpdateType.NONE;

	static public bool HasUpdateRequest()
	{
		return UpdateType.NONE != m_RequestUpdate;
	}
	
	static public void SetUpdateRequest(UpdateType type)
	{
		m_RequestUpdate = type;
	}

	static public bool isOpened = false;

	/// <summary>
	/// Waits while the game reports touches are not free, so the dialog does not interrupt play. It
	/// passes an empty completion callback.
	/// </summary>
	static public void UpdateInternal(MonoBehaviour routineParent)
	{
		if (UpdateType.NONE == m_RequestUpdate || isOpened) return;
		
		// controller is not ready or busy (Player is playing...)
		if (GameController.sInstance != null && GameController.sInstance.IsTouchFree()==false) return;

		Execute(() => {}, true);
	}

	/// <summary>
	/// With no pending request, onFinished runs at once. When blocking is true, Yes opens the store
	/// URL without calling onFinished, so the caller does not continue.
	/// </summary>
	static public void Execute(Action onFinished, bool blocking)
	{
		if (!HasUpdateRequest())
		{
			onFinished();
			return;
		}

		Action onYes = () =>
		{
			string url = Property.GetStoreURL();
			Application.OpenURL(url);
			if (!blocking)
			{
				onFinished();
			}
		};

		Action onNo = () =>
		{
			onFinished();
		};

		switch (m_RequestUpdate)
		{
		case UpdateType.FORCE:
			_OpenForceUpdateDialog(onYes, onNo, blocking);
			break;
		case UpdateType.RECOMMEND:
			_OpenRecommendUpdateDialog(onYes, onNo, blocking);
			break;
		}
	}

	static private void _OpenForceUpdateDialog(Action yesAct, Action noAct, bool blocking)
	{
		UIController.OpenConfirmDialog(GameString.GetString("FORCE_UPDATE", false, true), yesAct, noAct, true, false, false, blocking);
		isOpened = true;
	}

	
	static private void _OpenRecommendUpdateDialog(Action yesAct, Action noAct, bool blocking)
	{
		// Uses the same text key as the force dialog. The only difference is the fifth flag passed
		// to OpenConfirmDialog.
		UIController.OpenConfirmDialog(GameString.GetString("FORCE_UPDATE", false, true), yesAct, noAct, true, true, false, blocking);
		isOpened = true;
	}
}
