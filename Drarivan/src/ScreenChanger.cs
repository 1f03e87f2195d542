/*
 * Plays a list of sprites as a slideshow by setting their alpha. StartScreen starts a coroutine
 * that can cross-fade from the previous picture to the next. It then shows only the next picture
 * for that picture's hold time and moves on. The shared m_IsEnable flag is the stop signal:
 * StopScreen clears it, and the loop also clears it after holding the last picture when looping is
 * off. Afterwards the finish callback runs, both callbacks are cleared, and every picture fades
 * from its current alpha to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenChanger : MonoBehaviour
{
	[System.Serializable]
	public class Pattern
	{
		public exSprite picture;
		/// <summary>
		/// Seconds this picture stays fully shown before the next transition starts.
		/// </summary>
		public float toNextInterval;
	}

	[System.Serializable]
	public class RandomMask
	{
		public bool enable;
		public exSprite mask;
		/// <summary>
		/// Used as a byte alpha (0 to 255) after truncation to int. With the defaults 0 and 30, the
		/// mask alpha is picked from 0 to 29, because the int Random.Range excludes its maximum.
		/// </summary>
		public float minAlpha = 0f;
		public float maxAlpha = 30f;
	}

	[SerializeField]
	private List<Pattern> m_Pattern;

	[SerializeField]
	private float m_SmoothInterval;

	[SerializeField]
	private bool m_IsSmoothEnable;

	[SerializeField]
	private bool m_IsLoop = true;

	[SerializeField]
	private float m_ToEndInterval = 1f;


	[SerializeField]
	private RandomMask m_RandomMask;


	private bool m_IsEnable;


	private System.Action<int> m_OnScreenChange;

	private System.Action m_OnFinish;


	public void StartScreen( System.Action onFinish, System.Action<int> onScreenChange )
	{
		// A call made during the closing fade-out still gets through, since the flag is already
		// false. StopAllCoroutines then cancels that fade-out and any running mask coroutine.
		if(m_IsEnable == false)
			{
				m_OnFinish = onFinish;
				m_OnScreenChange = onScreenChange;


				m_IsEnable = true;
				StopAllCoroutines();

				StartCoroutine (_ScreenChanger ());


				if(m_RandomMask != null && m_RandomMask.mask != null && m_RandomMask.enable)
					StartCoroutine(_ScreenMask());
			}
	}


	public void StartScreen()
	{
		StartScreen( null, null );
	}

	public void StopScreen()
	{
		m_IsEnable = false;
	}





	private IEnumerator _ScreenChanger()
	{
		yield return null;

		float interval = 0f;
		int prevIndex = -1;
		int nextIndex = 0;
		
		float time = 0f;
		while(m_IsEnable == true)
			{
				if(m_IsSmoothEnable == true)
					{
						time = 0f;
						interval = m_SmoothInterval;
						while(time < interval )
							{
								if(m_IsEnable == true)
									{
										// prevIndex starts at -1, so the first cycle only fades
										// the first picture in.
										if(0 <= prevIndex )
											m_Pattern[prevIndex].picture.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, time / interval));

										if(0 <= nextIndex )
											m_Pattern[nextIndex].picture.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, time / interval));
										
										time += Time.deltaTime;
										yield return null;
									}
								else
									break;
							}
					}

				if(m_OnScreenChange != null)
					m_OnScreenChange( nextIndex );



				// Snaps every alpha to exactly 0 or 1, because the fade ends at whatever fraction
				// the last frame reached.
				for(int i=0; i<m_Pattern.Count; i++)
								{
									if(nextIndex == i)
										m_Pattern[i].picture.color = new Color(1f, 1f, 1f, 1f);
									else
										m_Pattern[i].picture.color = new Color(1f, 1f, 1f, 0f);
								}
		
				
				time = 0f;
				interval = m_Pattern[nextIndex].toNextInterval;
				while(time < interval )
						{
							if(m_IsEnable == true)
								{
									time += Time.deltaTime;
									yield return null;
								}
							else
								break;
						}


				prevIndex = nextIndex;
				nextIndex ++;
				// With three patterns and looping off, pictures 0, 1 and 2 each get their hold
				// time, and then the loop ends.
				if(m_Pattern.Count <= nextIndex )
					{
						if(m_IsLoop == true)
							nextIndex = 0;
						else
							{
								m_IsEnable = false;
								break;
							}
					}
			}


		if(m_OnFinish != null)
			m_OnFinish();
		m_OnScreenChange = null;
		m_OnFinish = null;


		// Keyed by sprite name, so pattern sprites need distinct names or Add throws.
		Dictionary<string, float> cColorList = new Dictionary<string, float>();
		foreach(Pattern e in m_Pattern )
				cColorList.Add( e.picture.name, e.picture.color.a );

		time = 0f;
		while(time < m_ToEndInterval )
					{
						foreach(Pattern e in m_Pattern)
								{
									e.picture.color = new Color(1f, 1f, 1f, Mathf.Lerp( cColorList[e.picture.name], 0f, time / m_ToEndInterval));
								}
						time += Time.deltaTime;
						yield return null;
					}
		

		foreach(Pattern e in m_Pattern)
				e.picture.color = new Color(1f, 1f, 1f, 0f);
	}

	private IEnumerator _ScreenMask()
	{
		yield return null;
		while(m_IsEnable == true)
			{
				// This update runs every second frame, because of the two yields below.
				m_RandomMask.mask.color = new Color32( 255, 255, 255, (byte)Random.Range( (int)m_RandomMask.minAlpha, (int)m_RandomMask.maxAlpha ) );
				yield return null;
				yield return null;
			}
	}

}
