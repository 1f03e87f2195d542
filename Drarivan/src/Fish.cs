/*
 * Controls one fish: its shadow, ripple, swimming movers and the revealed body image. Setup
 * attaches the fish to a path, rolls a random size and fades the shadow in. Behave switches from
 * path swimming to the fight mover, Escape fades the fish out while moving it away, and
 * ResumeEscape brings it back. JumpToCat swaps the shadow for the body sprite and hands control to
 * FishJump. Behave, ResumeEscape and JumpToCat each leave at most one of the three movers enabled.
 */
using System;
using System.Linq;
using UnityEngine;


public class Fish : MonoBehaviour
{
    private FishMover2 mover2;
    private FishMover7 fightMover;
    private FishMover5 mover5;
    private LookToFront lookToFront;
    public FishListParam.InnerClass m_FishInfo;
    public float m_Size;    //魚の大きさ
    public int m_MissCount; //はずれた回数

    [SerializeField]
    exSprite body;
    [SerializeField]
    public FishShadow shadow;
    [SerializeField]
    FishJump jump;
    [SerializeField]
    FishShake shake;
    [SerializeField]
    float defaultSize;
	[SerializeField]
	GameObject ripple;

    public Character Cat;

    /// <summary>
    /// Set by Setup and passed to the fight mover in Behave, so Setup must run before Behave.
    /// </summary>
    FishingPoint point;

    [SerializeField]
    float escapeFadeTime = 1f;
    [SerializeField]
    float escapeSpeed = 5f;
    /// <summary>
    /// Set by Escape and cleared only by ResumeEscape, which does nothing while it is false.
    /// </summary>
    bool escape;
    bool escapeAfterDestroy = false;

    /// <summary>
    /// Per-item placement of the body sprite for _SetBody. anchor is a fraction of the displayed
    /// sprite size applied as its offset, and rotate is the z rotation in degrees.
    /// </summary>
    [Serializable]
    public class AnchorDef
    {
        public ItemList item;
        public Vector2 anchor = new Vector2(0.5f, 0f);
        public float rotate = 270f;
    }

    [SerializeField]
    AnchorDef[] anchorDefines;

    [SerializeField]
    AnchorDef defaultAnchor = new AnchorDef()
    {
        anchor = new Vector2(0.5f, 0f),
        rotate = 270f
    };



    #region PUBLIC_METHODS
    /// <summary>
    /// すべて消去
    /// </summary>
    public void Hide()
    {
        body.enabled = false;
        shadow.enabled = false;
        ripple.SetActive(false);
    }




    void Awake()
    {
        this.mover2 = this.GetComponent<FishMover2>();
        this.fightMover = this.GetComponent<FishMover7>();
        this.mover5 = this.GetComponent<FishMover5>();
        this.lookToFront = this.GetComponent<LookToFront>();
    }




    void Start()
    {
        // FishBlock reaches a fish through a FishHead's fish field, so the shadow's head object is
        // registered with FishHead for this fish.
        FishHead.Create(this, shadow.HeadTransform.gameObject);
    }




	/// <summary>
	/// 頭部を中心に変更する（泡演出の都合上）
	/// </summary>
	public void SetCenterToHead()
	{
		this.shadow.SetCenterToHead();
	}




    public void StopMove()
    {
        mover2.enabled = false;
        fightMover.enabled = false;
        mover5.enabled = false;
        iTween.Stop(gameObject);
    }






    /// <summary>
    /// 釣った魚の設定をする
    /// </summary>
    /// <param name="point">魚場</param>
    /// <param name="info">魚情報</param>
    /// <param name="parent">移動経路の親</param>
    /// <param name="path">移動経路</param>
    public void Setup(FishingPoint point, FishListParam.InnerClass info, Transform parent, FishPath path)
    {
        this.point = point;
        this.m_FishInfo = info;

        if (parent != null)
        {
            this.transform.parent = parent;
        }

        this.shadow.Setup();
        // The median and half-range come from the species' size bounds: MinSize 20 and MaxSize 40
        // give GetFishSize(30, 10).
        this.m_Size = this.GetFishSize((m_FishInfo.MaxSize + m_FishInfo.MinSize) / 2f, (m_FishInfo.MaxSize - m_FishInfo.MinSize) / 2f);

        var mover = this.GetComponent<FishMover2>();
        mover.Setup(path, m_FishInfo);

        lookToFront.enabled = false;

        mover5.SetParam(info);

        SetAnime(FishShadow.AnimeType.stay);

        _SetImageAlpha(0);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdatetarget", gameObject, "onupdate", "_SetImageAlpha", "time", 1f));
        // Requires a child named NamePlate carrying a TextMeshHelper.
        var namePlate = transform.FindChild("NamePlate").GetComponent<TextMeshHelper>();
        namePlate.SetText(GameString.GetString(m_FishInfo.Name.ToString(), false, true));
        if (DebugMenu.IsFishNamePlateEnabled)
        {
            namePlate.gameObject.SetActive(true);
        }
        else
        {
            namePlate.gameObject.SetActive(false);
        }
    }




    /// <summary>
    /// 魚影を切り替える
    /// </summary>
    public void SetAnime(FishShadow.AnimeType type)
    {
        shadow.SetAnime(type);
    }




    public bool IsEscaping
    {
        get { return escape; }
    }





    /// <summary>
    /// 魚が浮きから離れていく演出
    /// </summary>
    /// <param name="escapePoint">離れていく方向</param>
    public void Escape(Vector3 escapePoint, bool afterDestroy = false)
    {
        iTween.Stop(gameObject);

        escape = true;

        lookToFront.limitRotate = false;
        lookToFront.enabled = true;
        escapeAfterDestroy = afterDestroy;

        var current = this.transform.position;
        // The direction runs from escapePoint to the fish, flattened to the xy plane. A fish at
        // (2,0) with escapePoint at the origin and escapeSpeed 5 moves to (7,0). If the two points
        // coincide, Normalize yields zero and the fish fades where it stands.
        var delta = current - escapePoint;
        delta.z = 0;
        delta.Normalize();
        delta = delta * escapeSpeed + current;
        iTween.MoveTo(gameObject, iTween.Hash("position", delta, "time", escapeFadeTime));
        // Starting from the shadow's current alpha avoids a jump if a fade-in was still running.
        iTween.ValueTo(gameObject, iTween.Hash("from", shadow.color.a, "to", 0f, "onupdatetarget", gameObject, "onupdate", "_SetImageAlpha", "oncomplete", "_OnCompleteEscape", "time", escapeFadeTime));
    }




    void _OnCompleteEscape()
    {
        if (escapeAfterDestroy)
        {
            // Destroy takes effect at the end of the frame, so the SetActive call below still
            // runs.
            UnityEngine.Object.Destroy(gameObject);
        }
        gameObject.SetActive(false);
    }




    /// <summary>
    /// 浮きから離れていく演出キャンセル
    /// </summary>
    public void ResumeEscape()
    {
        if (!escape)
        {
            return;
        }

        gameObject.SetActive(true);

        // Stops the escape move and fade; the fish stays where the move had reached and its shadow
        // fades back in from its current alpha.
        iTween.Stop(gameObject);

        escape = false;
        mover2.enabled = true;
        fightMover.enabled = false;
        mover5.enabled = false;
        lookToFront.limitRotate = true;
        iTween.ValueTo(gameObject, iTween.Hash("from", shadow.color.a, "to", 1f, "onupdatetarget", gameObject, "onupdate", "_SetImageAlpha", "time", escapeFadeTime));
    }





    void _SetImageAlpha(float alpha)
    {
        shadow.color = new Color(1, 1, 1, alpha);
    }




    void _SetBody()
    {
        SpriteUtility.SetItemSprite(body, m_FishInfo.Name, ItemMaterialType.Default);

        AnchorDef anchorInfo = defaultAnchor;
        foreach (var def in anchorDefines)
        {
            if (def.item == m_FishInfo.Name)
            {
                anchorInfo = def;
                break;
            }
        }

        // The offset is the anchor fraction of the displayed size: a 100×50 sprite at scale 1 with
        // anchor (0.5, 0) gets offset (50, 0).
        body.offset = Vector2.Scale(Vector2.Scale(body.scale, new Vector2(body.width, body.height)),
                                    anchorInfo.anchor);
        body.anchor = exPlane.Anchor.MiddleRight;
        body.transform.localRotation = Quaternion.Euler(0f, 0f, anchorInfo.rotate);
		// ImageScale 20 gives unit scale.
		body.transform.localScale = Vector3.one * (m_FishInfo.ImageScale / 20f);
        body.gameObject.SetActive(true);
    }




    /// <summary>
    /// キャラにジャンプして食べられる
    /// </summary>
    public void JumpToCat(Vector3 targetPosition, Action onFinishJump)
    {
        this.shadow.gameObject.SetActive(false);
        this.ripple.SetActive(false);
        _SetBody();

        mover2.enabled = false;
        fightMover.enabled = false;
        mover5.enabled = false;
        lookToFront.enabled = true;
        lookToFront.limitRotate = false;

        jump.Setup(targetPosition, onFinishJump);
    }




    public Transform GetFishImageTransform()
    {
        return body.transform;
    }




    public float GetJumpTime()
    {
        return jump.jumpTime;
    }




    public float GetJumpProgress()
    {
        return jump.JumpProgress;
    }




    /// <summary>
    /// ゆれはじめる
    /// </summary>
    public void StartShake()
    {
        shake.enabled = true;
    }




    /// <summary>
    /// 浮きに近づいたり離れたりする演出
    /// </summary>
    /// <param name="enter">true=近づく|false=離れる</param>
    public void ApproachFloat(bool enter, Float fishingFloat = null, FishingPoint fishingPoint = null)
    {
        mover5.ApproachFloat(enter, fishingFloat, fishingPoint);
    }




    /// <summary>
    /// 魚人の移動を止めて浮きに近づく
    /// </summary>
    public void Behave(FishingCircleController circle, FishingRod rod)
    {
		ripple.gameObject.SetActive(true);

        fightMover.Setup(point, circle, m_FishInfo.FightTypes, Cat, rod);

        mover2.enabled = false;
        fightMover.enabled = true;
        mover5.enabled = false;
    }



    /// <summary>
    /// 魚の頭の座標
    /// </summary>
    public Transform GetHeadTransform()
    {
        return shadow.HeadTransform;
    }


	public Transform GetFishingLinePoint()
	{
		return shadow.FishingLinePoint;
	}


    /// <summary>
    /// 魚の種類を返す
    /// </summary>
    public ItemList GetItemList()
    {
        ItemList com = this.m_FishInfo.Name;
        // Looks up the item table entry whose ObjectName matches this species.
        var param = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == com);
        return param.ObjectName;
    }




    /// <summary>
    /// 頭がブロックにあたった
    /// </summary>
    public void CollideBlock()
    {
        // Block hits only count while the fight mover is running; during path swimming or an
        // escape they are ignored.
        if (fightMover.enabled)
        {
            fightMover.CollideBlock();
        }
    }




    /// <summary>
    /// 魚の長さ(cm)を正規乱数で設定 Box-Miller法
    /// </summary>
    /// <param name="def">中央値</param>
    /// <param name="rnd">ブレ幅</param>
    public int GetFishSize(float def, float rnd)
    {
        float r1 = UnityEngine.Random.value;
        float r2 = UnityEngine.Random.value;
        float target = Mathf.Sqrt(-2f * Mathf.Log(r1)) * Mathf.Sin(2f * Mathf.PI * r2);
        // Example: def 30, rnd 10 and a normal sample of 1.5 give (int)(30 + 5) = 35. Results
        // outside 20 to 40 are clamped to those bounds.
        var ret = (int)(def + rnd * target / 3f); //3σでレンジ中央値の±10%程度になる
        if (ret > def + rnd)
        {
            return (int)(def + rnd);
        }
        else if (ret < def - rnd)
        {
            return (int)(def - rnd);
        }
        else
        {
            return ret;
        }
    }

    #endregion PUBLIC_METHODS
}
