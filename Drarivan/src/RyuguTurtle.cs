/*
 * Drives a parade car that switches between front-facing and back-facing sprite rigs. ClearBase
 * collects every exSprite under both rigs. UpdateSprite then uses those lists to flip the sprites
 * and mirror the rig offsets for right-facing directions. It also shows only the rig that matches
 * the facing and starts or stops the two dust animations according to IsMoving.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 竜宮タートルの独自クラス
/// </summary>
public class RyuguTurtle : ParadeCarBase
{
	#region
	//　インスペクター
	[SerializeField] private GameObject m_frontObj;
	[SerializeField] private GameObject m_backObj;
	[SerializeField] private exSpriteAnimation m_frontSprite;
	[SerializeField] private exSpriteAnimation m_backSprite;
	#endregion
	
	#region
	//　private
	/// <summary>反転用 </summary>
	private List<exSprite>m_frontSprites = new List<exSprite>();
	/// <summary>反転用2 </summary>
	private List<exSprite>m_backSprites = new List<exSprite>();

	private bool flag;
	#endregion
	
	
	/// <summary>
	/// Clears the base.
	/// </summary>
	public override void ClearBase()
	{
		base.ClearBase();
		// Filled after base.ClearBase so that UpdateSprite can flip every sprite on both rigs;
		// GetSprites appends and does not clear the lists first.
		GetSprites (m_frontObj.transform, ref m_frontSprites);
		GetSprites (m_backObj.transform, ref m_backSprites);
	}
	
	
	/// <summary>
	/// Depth-first walk: adds the root's exSprite if it has one, then recurses into each child in
	/// index order, so parents come before their children.
	/// </summary>
	private void GetSprites(Transform _root, ref List<exSprite> _list)
	{
		exSprite _sprite = _root.GetComponent<exSprite>();
		if (_sprite != null)
		{
			_list.Add (_sprite);
		}
		for(int r=0;r<_root.childCount;r++)
		{
			Transform _child = _root.GetChild (r);
			GetSprites (_child, ref _list);
		}
	}
	
	/// <summary>
	/// 搬送対象を検索。見つけた場合は、射出アナウンスを開始する。
	/// </summary>
	public override void RootSearchAction()
	{
		if (!CheckRideChara())
		{
			return;
		}
	}
	
	/// <summary>
	/// Updates the sprite. 向き画像切り替え
	/// </summary>
	public override void UpdateSprite()
	{
		bool _lrFlag = false;
		
		// 座標反転：最初が非反転
		Vector2 _revScale = new Vector2(0.0315f, 0.0315f);
		// Directions other than these four keep the positive default scale and an unflipped
		// offset.
		if (nowDirection == Character.DIRECTION.Back  || nowDirection == Character.DIRECTION.Front)
		{
			_revScale.x = Mathf.Abs(_revScale.x);
			_lrFlag = false;
		}
		if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right)
		{
			// A negative x scale mirrors each sprite horizontally, giving (-0.0315, 0.0315).
			_revScale.x = -Mathf.Abs(_revScale.x);
			_lrFlag = true;
		}
		
		
		// 左右フリップ
		foreach(exSprite _sprite in m_frontSprites)
		{
			_sprite.scale = _revScale;
		}
		foreach(exSprite _sprite in m_backSprites)
		{
			_sprite.scale = _revScale;
		}
		
		
		Vector3 _apos = m_frontObj.transform.localPosition;
		// Taking the absolute value first keeps the result stable across calls: an offset of 2
		// becomes -2 while facing right and returns to 2 otherwise, instead of toggling on every
		// call.
		m_frontObj.transform.localPosition = new Vector3 ((Mathf.Abs(_apos.x) * (_lrFlag ? -1 : 1)), _apos.y, _apos.z);
		
		Vector3 _bpos = m_backObj.transform.localPosition;
		m_backObj.transform.localPosition = new Vector3 ((Mathf.Abs(_bpos.x) * (_lrFlag ? -1 : 1)), _bpos.y, _bpos.z);
		
		// Back and BackRight show only the back rig; the back dust plays while moving and the
		// front dust is stopped.
		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
		{
			m_frontObj.SetActive(false);
			m_backObj.SetActive(true);
			
			// 砂煙
			if (IsMoving())
			{	// 歩行なので、砂煙表示
				if(m_frontSprite != null)
				{
					m_frontSprite.Stop();
				}
				if(m_backSprite != null)
				{
					m_backSprite.PlayDefault();
				}
			}
			else
			{	// 砂煙消す
				if(m_backSprite != null)
				{
					m_backSprite.Stop();
				}
			}
		}
		// Front and Right show only the front rig, with the roles of the two dust animations
		// swapped.
		if (nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right)
		{
			m_frontObj.SetActive(true);
			m_backObj.SetActive(false);
			
			// 砂煙
			if(IsMoving())
			{
				if(m_frontSprite != null)
				{
					m_frontSprite.PlayDefault();
				}
				if(m_backSprite != null)
				{
					m_backSprite.Stop();
				}
			}
			else
			{
				if(m_frontSprite != null)
				{
					m_frontSprite.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Updates the chara anime.
	/// </summary>
	public override void UpdateCharaAnime(bool force = false)
	{
		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
		{
			charaAnime = CharaAnime.Sit2;
		}else{
			charaAnime = CharaAnime.Sit2;
		}
	}
	
	/// <summary>
	/// Updates the base.
	/// </summary>
	public override void UpdateBase()
	{
	}
}
