/*
 * Cross-fades in turn through the exSprite components of this object's direct children, wrapping
 * back to the first. StartScreen collects the children once and starts a coroutine. The coroutine
 * fades the previous sprite out and the next one in over m_ChangeTimeInterval, holds for
 * m_StayTimeInterval, then advances. StopScreen only clears m_IsEnable, which is checked after the
 * current fade and hold; every sprite then fades from its current alpha to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ScreenChangerSmooth : MonoBehaviour {

	[SerializeField]
	private float m_ChangeTimeInterval = 1.0f;		//次の背景に切り替わるまでの時間
	[SerializeField]
	private float m_StayTimeInterval = 2.0f;		//次の背景をキープするまでの時間

	
	private List<exSprite> m_PatternList = null;


	exSprite m_PrevPattern = null;
	exSprite m_NextPattern = null;


	private bool m_IsEnable;
	
	public void StartScreen()
	{
		// Children are read only on first use, so children added later are not included.
		if(m_PatternList == null)
			{
				m_PatternList = new List<exSprite>();
				foreach(Transform t in transform)
					m_PatternList.Add( t.GetComponent<exSprite>() );
			}

		if(m_IsEnable == false)
			{
				m_IsEnable = true;
				StartCoroutine( _ScreenChanger() );
			}
	}


	public void StopScreen()
	{
		if(m_PatternList == null)
			{
				m_PatternList = new List<exSprite>();
				foreach(Transform t in transform)
					m_PatternList.Add( t.GetComponent<exSprite>() );
			}

		m_IsEnable = false;
	}




	private IEnumerator _ScreenChanger()
	{
		yield return null;

		float time = 0f;
		int prevIndex = 0;
		int nextIndex = 0;

		m_PrevPattern = null;
		// With no previous sprite, the first fade only brings child 0 in; an object with no
		// children throws here.
		m_NextPattern = m_PatternList[ nextIndex ];

		while(m_IsEnable == true)
			{
				time = 0f;
				while(time < m_ChangeTimeInterval )
						{
							if(m_PrevPattern != null)
								m_PrevPattern.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, time / m_ChangeTimeInterval));

							if(m_NextPattern != null)
								m_NextPattern.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, time / m_ChangeTimeInterval));

							time += Time.deltaTime;
							yield return null;
						}

				if(m_PrevPattern != null)
					m_PrevPattern.color = new Color(1f, 1f, 1f, 0f);
				if(m_NextPattern != null)
					m_NextPattern.color = new Color(1f, 1f, 1f, 1f);
				


				time = 0f;
				while(time < m_StayTimeInterval )
					{
						time += Time.deltaTime;
						yield return null;
					}
				
				
				prevIndex = nextIndex;
				// With three children the order is 0, 1, 2, 0, and the sprite just shown becomes
				// the one faded out.
				if(nextIndex +1 < m_PatternList.Count )
					nextIndex ++;
				else
					nextIndex = 0;
				
				m_PrevPattern = m_PatternList[prevIndex];
				m_NextPattern = m_PatternList[nextIndex];
			}
		

		// Keyed by GameObject name, so child names must be distinct or Add throws.
		Dictionary<string, float> cColorList = new Dictionary<string, float>();
		foreach(exSprite e in m_PatternList )
				cColorList.Add( e.name, e.color.a );

		time = 0f;
		while(time < m_ChangeTimeInterval )
					{
						foreach(exSprite e in m_PatternList)
								{
									e.color = new Color(1f, 1f, 1f, Mathf.Lerp( cColorList[e.name], 0f, time / m_ChangeTimeInterval));
								}
						time += Time.deltaTime;
						yield return null;
					}
	}
}
