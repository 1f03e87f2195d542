/*
 * Animates a buoy appearing on the water. Show activates it and starts a coroutine that drops the
 * wave object from popHeight to zero while fading the shadow in. It then turns the mask on, spawns
 * one ripple per configured position and begins an endless iTween ping-pong that bobs the buoy
 * between the two WaveMotion points. Hide stops the bobbing and deactivates the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ブイ
/// </summary>
public class Buoy : MonoBehaviour
{
    #region インスペクタ設定欄

    /// <summary>
    /// ブイ
    /// </summary>
    [SerializeField]
    GameObject WaveObject;

    /// <summary>
    /// 影
    /// </summary>
    [SerializeField]
    GameObject Shadow;

    /// <summary>
    /// マスク
    /// </summary>
    [SerializeField]
    GameObject Mask;

    /// <summary>
    /// [影]色:出現前
    /// </summary>
    [SerializeField]
    Color StartShadowColor;

    /// <summary>
    /// [影]色:出現後
    /// </summary>
    [SerializeField]
    Color EndShadowColor;

    /// <summary>
    /// 波紋エフェクト
    /// </summary>
    [SerializeField]
    GameObject Ripple;

    /// <summary>
    /// 波紋エフェクトのポジション設定
    /// </summary>
    [SerializeField]
    Vector3[] RipplePosition;

    /// <summary>
    /// 波紋エフェクト(小)
    /// </summary>
    [SerializeField]
    GameObject SubRipple;

    /// <summary>
    /// 波紋エフェクト(小)のポジション設定
    /// </summary>
    [SerializeField]
    Vector3[] SubRipplePosition;

    /// <summary>
    /// 上下動するブイの波の位置
    /// </summary>
    [SerializeField]
    Vector3[] WaveMotion = { new Vector3(0f, -0.25f, 0f), new Vector3(0f, -0.5f, 0f) };

    /// <summary>
    /// ブイの高さ
    /// </summary>
    [SerializeField]
    float popHeight = 1f;

    /// <summary>
    /// 落下にかかる時間
    /// </summary>
    [SerializeField]
    float fallTime = 0.1f;

    #endregion

    #region メソッド

    void Start()
    {
    }

    /// <summary>
    /// ブイを出現させる
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        // The mask stays off during the fall and is turned on again only after landing.
        Mask.SetActive(false);

        Shadow.SetActive(true);
        exSprite shadow = Shadow.GetComponent<exSprite>();
        // The shadow starts fully transparent, so the fade in _FallBuoy begins from nothing.
        shadow.color = new Color(1f, 1f, 1f, 0f);
        SpriteUtility.SetSpriteFromName(shadow, "buoy_shadow", ItemMaterialType.Default);

        // StartBobbing is passed as the callback, so bobbing begins only after the fall and the
        // ripples are done.
        StartCoroutine(_FallBuoy(StartBobbing));
    }

    /// <summary>
    /// ブイを落下させる
    /// </summary>
    IEnumerator _FallBuoy(System.Action callBack)
    {
        float diffTime = 0f;
        float t2 = 0f;

        while (diffTime < fallTime)
        {
            float t1 = diffTime / fallTime;
            // Squaring the progress gives a quadratic ease-in. With fallTime 0.1 at 0.05 s, t1 is
            // 0.5 and t2 is 0.25, so the buoy is at y 0.75 when popHeight is 1.
            t2 = t1 * t1;
            WaveObject.transform.localPosition = Vector3.Lerp(new Vector3(0f, popHeight, 0f), new Vector3(0f, 0f, 0f), t2);
            Shadow.GetComponent<exSprite>().color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), t2);

            // Time advances after the position is set, so the loop exits before t2 reaches 1.
            diffTime += Time.deltaTime;
            yield return null;
        }

        Mask.SetActive(true);

        // This snaps the buoy exactly to rest, because the loop never applies the final position.
        WaveObject.SetlocalPosition(Vector3.zero);

        // 着地した時のエフェクトを再生する
        for (int idx = 0; idx < RipplePosition.Length; idx++)
        {
            // Each ripple is parented to the buoy at its local offset; an empty position array
            // spawns none.
            GameObject particle = Instantiate(Ripple);
            particle.transform.parent = transform;
            particle.transform.localPosition = RipplePosition[idx];
        }

        for (int idx = 0; idx < SubRipplePosition.Length; idx++)
        {
            GameObject particle = Instantiate(SubRipple);
            particle.transform.parent = transform;
            particle.transform.localPosition = SubRipplePosition[idx];
        }

        callBack();
    }

    public void Hide()
    {
        StopBobbing();
        // Deactivating the object also stops any running _FallBuoy coroutine.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ブイの上下動を開始する
    /// </summary>
    void StartBobbing()
    {
        // ValueTo is attached to this game object and sends 0 to 1 over 1.5 s, back and forth
        // without end, calling _Bobbing by name each update.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 1.5f,
            "easetype", "easeInQuad",
            "looptype", iTween.LoopType.pingPong,
            "onupdate", "_Bobbing"
        ));
    }

    /// <summary>
    /// ブイの上下動を制御する
    /// </summary>
    void _Bobbing(float value)
    {
        // With the default WaveMotion, a value of 0.5 puts the buoy at y -0.375. The array needs
        // at least two entries.
        WaveObject.transform.localPosition = Vector3.Lerp(WaveMotion[0], WaveMotion[1], value);
    }

    /// <summary>
    /// ブイの上下動を停止する
    /// </summary>
    void StopBobbing()
    {
        iTween.Stop(WaveObject);
        iTween it = transform.GetComponent<iTween>();
        if (it != null)
        {
            // This removes the iTween component that StartBobbing added to this object.
            Destroy(transform.GetComponent<iTween>());
        }
    }

    #endregion
}
