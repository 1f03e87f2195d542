/*
 * Shows a discovered friend's island icon and name by playing the "OpenDiscovery" clip forward to
 * open and backward to close. Open and Close each store a callback for the two animation hooks to
 * run. Awake hides the object and builds the icon, so Open must not be called before Awake has
 * run.
 */
using UnityEngine;

/// <summary>
/// 発見演出.
/// </summary>
public class Discovery : MonoBehaviour {
	[SerializeField] GameObject		islandIconPrefab;
	[SerializeField] Transform		discoveryIslandParent;
	[SerializeField] TextMeshHelper	name;

	FriendIslandIcon				islandIcon;
	
	System.Action onFinishOpenAnimation;	// 開くアニメ終了時に叩く.
	System.Action onStartOpenAnimation;		// 閉じるアニメ開始時に叩く.

	void Awake()
	{
		gameObject.SetActive(false);
		
		// 島アイコンの非表示設定を使って島類を発見演出で使っている。.
		GameObject go	= GameObject.Instantiate( islandIconPrefab );
		Transform t		= go.transform;
		t.parent		= discoveryIslandParent;
		t.localPosition	= Vector3.zero;
		t.localScale	= Vector3.one;
		
		islandIcon = go.GetComponent<FriendIslandIcon>();
	}
	
	// 開くアニメ.
	void _PlayOpenAnimation()
	{
		_PlayAnimation(false);
	}
	
	// 閉じるアニメ.
	void _PlayCloseAnimation()
	{
		_PlayAnimation(true);
	}
	
	// アニメ処理.
	void _PlayAnimation(bool reverse)
	{
		// Both directions use the same clip; only its start point and speed change.
		AnimationState anim = GetComponent<Animation>()[ "OpenDiscovery" ];
		
		if( !reverse )
		{
			anim.normalizedTime = 0f;
			anim.speed		    = 1f;
		}
		else
		{
			// Starting at the end with speed -1.5 plays the clip backward, half again as fast as
			// the open.
			anim.normalizedTime = 1f;
			anim.speed		    = -1.5f;
		}
		
		GetComponent<Animation>().Play( anim.name );
		// Sample applies the pose at the time just set right away, so the first frame shows the
		// start of the clip and not the pose left by the last playback.
		GetComponent<Animation>().Sample();
	}
	
	// 開く.
	public void Open( FriendListInfoModel info, System.Action onFinishOpenAnimation )
	{
		islandIcon.SetupIconOnly( info, false );
		gameObject.SetActive(true);
		name.text = info.friendDetail.name;
		
		// Clearing this means a finished open never triggers a callback left over from an earlier
		// Close.
		onStartOpenAnimation	= null;
		this.onFinishOpenAnimation	= onFinishOpenAnimation;
		
		// 出し終わったアイコンをくるくるしながら大きくなるやつ。.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MakeFriend);
		_PlayOpenAnimation();
	}
	
	// 閉じる.
	public void Close( System.Action onFinishCloseAnimation )
	{
		_PlayCloseAnimation();
		
		onFinishOpenAnimation	= null;
		// Only Close fills onStartOpenAnimation, so _StartOpenAnimation runs the close callback
		// and nothing else; Open clears it again.
		onStartOpenAnimation	= onFinishCloseAnimation;
	}
	
	void _StartOpenAnimation()
	{
		if( onStartOpenAnimation != null )
		{
			onStartOpenAnimation();
		}
	}
	
	void _FinishOpenAnimation()
	{
		if( onFinishOpenAnimation != null )
		{
			onFinishOpenAnimation();
		}
	}
	
}
