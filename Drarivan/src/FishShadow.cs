/*
 * Plays a bone-rotation animation for a fish shadow sprite. SetAnime swaps the active frame list
 * by matching enum names. Update advances one frame every frameTime seconds, looping, and pushes a
 * frame's rotations to FishShadowAnimeSprite only when the index changes. The sprite is fetched in
 * OnEnable, and the other members read it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FishのSpriteアニメ処理
/// </summary>
public class FishShadow : MonoBehaviour {

    //-----------------------------------------------
    // Property

    [SerializeField]
    public List<Frame> frames;
    [SerializeField]
    public List<Anime> animes = new List<Anime>();
    [SerializeField]
    private float frameTime = 0.5f;
    private FishShadowAnimeSprite sprite;
    private float time;
    private int frameCount;
    private int beforeFrameCount = -1;
    private float[] baseBone;
    private float[] bone;

    //-----------------------------------------------
    // Get

    public Color color {
        set {
            this.sprite.color = value;
        }
        get {
            return this.sprite.color;
        }
    }

    public Transform HeadTransform {
        get {
            return this.sprite.HeadTransform;
        }
    }

    public Transform FishingLinePoint {
        get {
            return this.sprite.FishingLinePoint;
        }
    }

    //-----------------------------------------------
    // Function

    public void SetCenterToHead() {
        this.sprite.SetCenterToHead();
    }

    void OnEnable() {
        this.sprite = this.GetComponent<FishShadowAnimeSprite>();
    }

    /// <summary>
    /// Prefab内の骨情報を取得
    /// </summary>
    public void Setup() {
        this.sprite.Setup();
    }

	/// <summary>
	/// アニメセット
	/// </summary>
	public void SetAnime( AnimeType animeType ) { 
		// 作られたアニメリストを走査する
		foreach( Anime data in this.animes ){
			// 設定されたアニメ名を参照し入れ替える
			if( data.animeName == animeType.ToString() ){
				// The loop does not break, so the last matching name wins; an unmatched name keeps
				// the current frames.
				frames	= data.frames;
			}
		}
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update () { 
		time += Time.deltaTime;
		if( this.frames != null && this.frames.Count > 0 ){
			// フレームを飛ばす
			if( time >= frameTime ){
				// At most one frame advances per Update, and leftover time carries over to later
				// updates.
				this.frameCount = ( this.frameCount + 1 ) % this.frames.Count;
				time -= frameTime;
			}

			// 配列範囲内検知
			if( this.frameCount < this.frames.Count ){
				// 前と異なるポーズだと検知した場合ジョイントを更新する
				if( beforeFrameCount != frameCount ){
					bone = frames[ this.frameCount ].rotateArray;
					this.beforeFrameCount = this.frameCount;
					sprite.boneRotate = bone;
					sprite.UpdateBone();
				}
			}
		}
	}

    /// <summary>
    /// フレーム情報
    /// </summary>
    [System.Serializable]
    public class Frame {
        public float[] rotateArray;
    }

    /// <summary>
    /// アニメ情報
    /// </summary>
    [System.Serializable]
    public class Anime {
        [SerializeField]
        public string animeName;
        [SerializeField]
        public List<Frame> frames;
    }

    /// <summary>
    /// アニメ種別
    /// </summary>
    public enum AnimeType {
        stay,
        swim,
    }
}
