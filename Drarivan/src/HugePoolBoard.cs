/*
 * Keeps a waiting line of character ids for the pool plus one current user, with -1 meaning none,
 * and turns wait-point offsets into positions beside the board, mirrored on x when the
 * ObjectManager on the same object reports a turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class HugePoolBoard : MonoBehaviour 
{
	[SerializeField]
	private Vector3[]	waitPoints;
	private ObjectManager	m_objManager = null;
	
	private int			currentChara = -1;
	private List<int>	waitCharas	=	new List<int>();

	public ObjectManager objManager
	{
		get
		{
			if(m_objManager == null)
			{
				m_objManager = GetComponent<ObjectManager>();
			}
			return m_objManager;
		}
	}
	private Transform	m_Trans = null;
	public Transform CacheTrans
	{
		get
		{
			if(m_Trans == null) m_Trans = transform;
			return m_Trans;
		}
	}

	// つかわれていないか
	public bool IsUsable()
	{
		return currentChara == -1;
	}
	// 現在のキャラを返す -1 は該当キャラなし
	public int GetCurrentCharacter()
	{
		return currentChara;
	}
	// 初期化処理
	public void Initialize()
	{
		currentChara = -1;

		if(waitCharas != null)
		{
			waitCharas.Clear();
		}
	}
	// リストからchara番のidを削除（現在のキャラなら解除。使用終了時
	public void Complete(int chara)
	{
		// Complete also frees the current slot, while Cancel only removes the id from the waiting
		// line.
		if(chara == currentChara)
		{
			currentChara = -1;
		}

		waitCharas.Remove(chara);
	}
	public void AddWaitChara(int chara)
	{
		waitCharas.Add(chara);
	}
	// currentCharacterを変更する
	public void SetChara(int chara)
	{
		currentChara	=	chara;
	}
	public int	GetNextIndex()
	{
		// Returns 0 for an empty line and Count+1 otherwise; for example, two waiting ids give 3.
		return	waitCharas.Count == 0	? 0 : waitCharas.Count+1;
	}
	// waitListの先頭
	public int	GetNextChara()
	{
		return	waitCharas.Count == 0	? -1 : waitCharas[0];
	}
	public void	Cancel(int id)
	{
		waitCharas.Remove(id);
	}
	public bool IsTurned()
	{
		return (objManager != null) && objManager.HasTurned;
	}
	public Vector3	GetNextPoint(int index)
	{
		// An out-of-range index falls back to waitPoints[0]; the offset is mirrored before it is
		// added to the board's local position.
		return	CacheTrans.localPosition + RevisionTurn( (index >= 0 && index < waitPoints.Length) ? waitPoints[index] : waitPoints[0] );
	}
	public Vector3	RevisionTurn(Vector3 p)
	{
		if(!IsTurned())
		{
			return p;
		}

		p.x	= -p.x;
		return	p;
	}
	public Vector3[]	RevisionTurn(Vector3[] p)
	{
		return System.Array.ConvertAll(p, RevisionTurn);
	}
}
