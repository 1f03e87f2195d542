/*
 * Gives other code the inspector-assigned ExtendFieldManager list itself, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class BushManager : MonoBehaviour
{
	[SerializeField]
	private List<ExtendFieldManager> m_signBoardList;
	
	public List<ExtendFieldManager> GetSignBoards()
	{
		return m_signBoardList;
	}
}
