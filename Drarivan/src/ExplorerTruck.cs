/*
 * A MonoBehaviour that drives the mine truck's three sprite layers (back, front and wheel) and the
 * sandbag it drops. Awake and ResetParam start loading each layer's first frame with its renderer
 * hidden, and Update shows a layer only after its load completes and its blit is reported done.
 * Setup must run before any sandbag method, because it fetches the sandbag's Animation component
 * and records the start position that ResetParam restores. Clip 0 of each layer plays when the
 * truck enters the cave and clip 1 when it leaves, so every layer's exSpriteAnimation needs at
 * least two clips.
 */
using UnityEngine;

public class ExplorerTruck : MonoBehaviour
{
    [SerializeField]
    public Vector3  targetPoint;		// 目標地点(トラックを出現させる位置)
    [SerializeField]
    public Vector3  middlePoint;		// トラックの中継地点(石運び猫を連れていく時の帰り地点)
    [SerializeField]
    public Vector3  charaOffset;		// 石運び猫の位置調整
    [SerializeField]
    public Vector3  sandbagPoint;		// 砂袋の位置
    [SerializeField]
    public float    truckSpeed;			// トラックの移動スピード
    [SerializeField]
    public float    charaMaxRotate;		// 石運び猫の最大回転量
    [SerializeField]
    public float    charaRotateCoefficient;	// 石運び猫の回転係数
    [SerializeField]
    public float    roundTime;			// トラックの回転にかかる時間
    [SerializeField]
    public GameObject sandbag;			// 砂袋
    [SerializeField]
    private exSprite m_TruckParent;
    [SerializeField]
    private exSpriteAnimation m_TruckParentAnim;
    [SerializeField]
    private exSprite m_TruckFront;
    [SerializeField]
    private exSpriteAnimation m_TruckFrontAnim;
    [SerializeField]
    private exSprite m_TruckWheel;
    [SerializeField]
    private exSpriteAnimation m_TruckWheelAnim;
    
    
    /// <summary>
    /// Taken from the truck's local position when Setup runs.
    /// </summary>
    public Vector3  startPoint;		// トラックの始まりの位置
    private Character       chara;                  // 出発地点までトラックを誘導するキャラクター
    private Vector3         charaPoint;             // 出発時の石運び猫の位置
    /// <summary>
    /// Stays null until Setup, and the sandbag methods use it without checking.
    /// </summary>
    private Animation       sandbagAnim;		    // 砂袋を落とす時のアニメーション
    

    private void Awake()
    {
        AwakeSprite(m_TruckParent, "truck_back1");
        AwakeSprite(m_TruckFront,   "truck_front1");
        AwakeSprite(m_TruckWheel,   "truck_wheel1");
    }

    /// <summary>
    /// Cancels any pending load, assigns the named frame from its atlas, turns the renderer off and
    /// queues a high-priority dynamic load. The renderer stays off until UpdateSprite sees that
    /// load finish.
    /// </summary>
    private void AwakeSprite(exSprite sprite, string name)
    {
        var info = SpriteUtility.GetSpriteInfo(sprite, name);
        sprite.loadAsync = true;
        sprite.dynamicAtlasAutoLoad = false;
        sprite.CancelLoad();
        sprite.SetSprite(info.atlas, info.index, false);
        sprite.GetComponent<MeshRenderer>().enabled = false;
        sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateSprite(m_TruckParent);
        UpdateSprite(m_TruckFront);
        UpdateSprite(m_TruckWheel);
    }

    private void UpdateSprite(exSprite sprite)
    {
        // Checked every frame, so a layer goes dark again whenever a load is restarted (for
        // example by ResetParam) or its blit is not reported complete.
        if (sprite.IsLoadComplete())
        {
            if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
            {
                sprite.GetComponent<MeshRenderer>().enabled = true;
            }
            else
            {
                sprite.GetComponent<MeshRenderer>().enabled = false;
            }
        }
        else
        {
            sprite.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// 毎回開幕時に初期化するもの
    /// </summary>
    public void Setup(Character chara, Vector3 pos)
    {
        // キャラクター登録、位置の初期化
        this.chara      = chara;
        this.charaPoint = pos;
        // ResetParam moves the truck back to this point.
        startPoint      = transform.localPosition;

        // アニメーションを又する為にAnimation取得
        sandbagAnim     = sandbag.GetComponent<Animation>();

    }

    /// <summary>
    /// 再起動時の初期化
    /// </summary>
    public void ResetParam()
    {
        //座標の値を初期化
        transform.localPosition = startPoint;

        //石運びの猫の初期化
        chara		= null;
        charaPoint	= Vector3.zero;

        // Each layer's clip is stopped first, and then its first frame is reassigned and reloaded,
        // hidden until loaded, the same way as in Awake.
        m_TruckParentAnim.Stop();
        m_TruckFrontAnim.Stop();
        m_TruckWheelAnim.Stop();
        AwakeSprite(m_TruckParent, "truck_back1");
        AwakeSprite(m_TruckFront, "truck_front1");
        AwakeSprite(m_TruckWheel, "truck_wheel1");
    }

    /// <summary>
    /// トラックが坑に入る時のアニメーションを再生
    /// </summary>
    public void PlayIntoCaveAnimation()
    {
        // All three layers start their clip together so they stay in step.
        m_TruckParentAnim.Play(m_TruckParentAnim.animations[0].name);
        m_TruckFrontAnim.Play(m_TruckFrontAnim.animations[0].name);
        m_TruckWheelAnim.Play(m_TruckWheelAnim.animations[0].name);
    }

    /// <summary>
    /// トラックが坑から出る時のアニメーションを再生
    /// </summary>
    public void PlayOutOfCaveAnimation()
    {
        m_TruckParentAnim.Play(m_TruckParentAnim.animations[1].name);
        m_TruckFrontAnim.Play(m_TruckFrontAnim.animations[1].name);
        m_TruckWheelAnim.Play(m_TruckWheelAnim.animations[1].name);
    }

    /// <summary>
    /// トラックが砂袋を落とすときのアニメーションを再生
    /// </summary>
    public void PlayThrowSandbagAnimation()
    {
        // 再生中なら、途中で止める
        if (sandbagAnim.isPlaying)
        {
            // Stopping the clip leaves the sandbag wherever the clip had moved it, so it is put
            // back at sandbagPoint before the clip replays from the start.
            sandbagAnim.Stop();
            sandbag.transform.localPosition = sandbagPoint;
        }
        // 砂袋を落とすアニメーションを再生
        sandbagAnim.Play(sandbag.name + "_animation");
    }

    /// <summary>
    /// トラックが砂袋を落とすアニメーションを止めて、初期位置に戻す
    /// </summary>
    public void ResetSandbag()
    {
        sandbagAnim.Stop();
        sandbag.transform.localPosition = sandbagPoint;
    }


    public void SetActiveSandbag(bool active)
    {
        // 砂袋を何回消しても、初期位置に戻す
        if (active)
        {
            // The reset happens only on activation, so a sandbag shown again always starts at
            // sandbagPoint with no clip running. Hiding it leaves its position unchanged.
            ResetSandbag();
        }
        sandbag.SetActive(active);
    }

    /// <summary>
    /// 砂袋を落とすアニメーションが再生中かを確認
    /// </summary>
    public bool IsSandbagAnimation()
    {
        // Callers can poll this to wait until the drop has finished.
        return sandbagAnim.isPlaying;
    }
    
  
}
