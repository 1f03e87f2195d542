/*
 * Adds swinging transforms to the ParadeTukTuk behaviour. While the unit moves, each transform
 * gets its own coroutine that rocks it around z. The coroutines stop when movement stops, and each
 * rotation is reset to zero. UpdateSprite also mirrors the parent of each transform to the facing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ParadeWedding2Car : ParadeTukTuk
{
	[SerializeField]
	private List<Transform> m_CanWhenMoving;
	[SerializeField]
	private float m_MinRotate;
	[SerializeField]
	private float m_MaxRotate;
	[SerializeField]
	private float m_MinTime;
	[SerializeField]
	private float m_MaxTime;

	private List<Coroutine>	m_CanCroutine = new List<Coroutine>();
	
	public override void UpdateSprite()
	{
		base.UpdateSprite();

		bool right = false;
		if( nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Front )
		{
			right = false;
		}
		else if( nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right )
		{
			right = true;
		}

		// Sets each parent's x to its absolute value, negative when facing Right or BackRight;
		// each listed transform must have a parent.
		for( int i=0; i<m_CanWhenMoving.Count; i++ )
		{
			Vector3 p = m_CanWhenMoving[i].parent.localPosition;
			m_CanWhenMoving[i].parent.localPosition = new Vector3( Mathf.Abs(p.x) * ( right? -1: 1 ), p.y, p.z );
		}
	}

	/// <summary>
	/// 基本うごき
	/// </summary>
	public override void UpdateBase()
	{
		base.UpdateBase();

		// 移動中に処理いれる
		if( IsMoving() )
		{
			// Coroutines start only while the list is empty, which gives one set per movement;
			// entry i of m_CanCroutine belongs to transform i.
			if( m_CanCroutine.Count == 0 )
			{
				for( int i=0; i<m_CanWhenMoving.Count; i++ )
				{
					m_CanCroutine.Add( StartCoroutine( _CanCroutine( i ) ) );
				}
			}
		}
		else
		{
			if( 0 < m_CanCroutine.Count )
			{
				for( int i=0; i<m_CanWhenMoving.Count; i++ )
				{
					StopCoroutine( m_CanCroutine[i] );
					m_CanWhenMoving[i].localRotation = Quaternion.Euler( Vector3.zero );
				}
				
				m_CanCroutine.Clear();
			}
		}
	}

	/// <summary>
	/// Each cycle picks a random target angle and duration, rotates from 0 to the target over the
	/// first half and back to 0 over the second half; for example target 10 and 1 second give 5
	/// degrees at 0.25 and again at 0.75.
	/// </summary>
	private IEnumerator _CanCroutine( int index )
	{
		yield return null;

		float toRotate = 0;
		float fromRotate = 0;

		float nowTime = 0;
		float halfTime = 0;
		float maxTime = 0;
		while( true )
		{
			toRotate = Random.Range( m_MinRotate, m_MaxRotate );
			maxTime = Random.Range( m_MinTime, m_MaxTime );
			halfTime = maxTime / 2;
			nowTime = 0;

			while( nowTime < maxTime )
			{
				nowTime += Time.deltaTime;

				float percent = 0;
				if( nowTime < halfTime )
				{
					percent = nowTime / halfTime;
					m_CanWhenMoving[ index ].localRotation = Quaternion.Euler( new Vector3( 0, 0, Mathf.Lerp( fromRotate, toRotate, percent ) ) );
				}
				else
				{
					percent = ( nowTime - halfTime ) / halfTime;
					m_CanWhenMoving[ index ].localRotation = Quaternion.Euler( new Vector3( 0, 0, Mathf.Lerp( toRotate, fromRotate, percent ) ) );
				}

				yield return null;
			}

			yield return null;
		}
	}
}
