/*
 * Registers its GameObject in UIController's dialog list on Awake, then hides it.
 */
using UnityEngine;

public class AddToDialogList : MonoBehaviour
{
	private void Awake()
	{
		UIController.m_DialogList.Add(base.gameObject);
		base.gameObject.SetActive(false);
	}
}
