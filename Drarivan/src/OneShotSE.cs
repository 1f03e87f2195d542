/*
 * Plays the AudioSource's clip once on Start, then Update counts elapsed seconds against the clip
 * length. At that length it either replays the clip, when the AudioSource is set to loop, or
 * destroys the GameObject, which fires the registered completion delegate once from OnDestroy.
 */
using UnityEngine;

public class OneShotSE : MonoBehaviour
{
	public AudioClip	SE;	

	private float		mLength;
	private float 		mSeconds;

	//完成通知デリゲート(ゲームオブジェクトが破棄される前通知)
	public delegate void OnCompleteDelegate();

	private OnCompleteDelegate	onCompleteDelegate = null;

	private void Start()
	{
		mLength  = SE.length;
		mSeconds = 0f;

		GetComponent<AudioSource>().PlayOneShot(SE);
	}

	private void Update()
	{
		// The check runs before the increment, so a zero-length clip ends on the first Update.
		if(mSeconds >= mLength)
		{
			if (GetComponent<AudioSource>().loop) {
				LoopRestart();
			} else {
				Destroy(gameObject);
			}
		}
		mSeconds += Time.deltaTime;
	}

	private void LoopRestart()
	{	
		mSeconds = 0f;
		GetComponent<AudioSource>().PlayOneShot(SE);
	}	

	private void OnDestroy()
	{
		//完成通知デリゲート(ゲームオブジェクトが破棄される前に登録されていたら呼び出し)
		if (onCompleteDelegate != null) {
			onCompleteDelegate();
			onCompleteDelegate = null;
		}
	}

	public void SetCompleteDelegate(OnCompleteDelegate _handle){
		onCompleteDelegate = _handle;
	}
}
