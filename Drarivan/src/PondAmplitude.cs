/*
 * Bobs the object up and down around its starting local position on every other physics step.
 */
using UnityEngine;

public class PondAmplitude : MonoBehaviour
{
	private	int			frameCnt;
	private Transform	trans_;
	
	private Vector3 BasePosition;

	public float AmplitudeDiff = 30f;//振幅周期
	public float AmplitudeDecrement = 30f;
	public float amplitude = 0.04f;//振れ幅
	
	[SerializeField]
	private int	m_MaxFrameCount = 1000;//最大フレーム数
	
	// Use this for initialization
	void Start ()
	{
		trans_		= transform;
		BasePosition = trans_.localPosition;// 初期位置保存
	}

	public Transform BaseTransform
	{
		get 
		{
			if( trans_ == null )
			{
				trans_	= transform;
			}
			
			return	( trans_ );
		}
	}

	public float Diff
	{
		get;
		set;
	}

	private void FixedUpdate()
	{
		frameCnt++;
		if( m_MaxFrameCount <= frameCnt )
		{
			frameCnt	= 0;
		}

		if( frameCnt % 2 == 0 )
		{
			
			// With the defaults, frameCnt 10 gives sin(2π·10/29) ≈ 0.83 and a lift of about 0.033.
			// The phase restarts every 30 frames, and frameCnt wraps to 0 at m_MaxFrameCount.
			float offset = Mathf.Sin(2.0f * Mathf.PI * (frameCnt % AmplitudeDiff) / (AmplitudeDecrement - 1f));//引数を変えて周期的な値の入れ替えも可能(フラクタルに使いたくて。。。)

			Diff			= amplitude * offset;
			BaseTransform.localPosition = new Vector3(BasePosition.x, BasePosition.y + Diff, BasePosition.z);
		}
	}
}
