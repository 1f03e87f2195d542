/*
 * A parade vehicle that shows either a front-facing or a back-facing sprite group depending on the
 * current direction and mirrors that group horizontally. While moving, it steps the tire sprites
 * through frames, turns its light on and sounds a horn at random intervals. ClearBase gathers
 * every exSprite under the two groups into the lists that UpdateSprite rescales, so those lists
 * are empty until ClearBase has run. UpdateBase reads IsMoving, moveTime and animeMax from the
 * base class to decide when the light, horn and tire frames change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParadeMiniCar2 : ParadeCarBase
{
    [SerializeField] private GameObject m_frontObj;
    [SerializeField] private GameObject m_backObj;

    [SerializeField] private GameObject m_lightObj;
    [SerializeField] private List<exSprite> m_frontTireUp;
    [SerializeField] private List<exSprite> m_backTireUp;
    [SerializeField] private List<exSprite> m_frontTireDown;
    [SerializeField] private List<exSprite> m_backTireDown;
    /// <summary>
    /// Seconds each tire frame stays shown before the next one is enabled.
    /// </summary>
    [SerializeField] private float m_animeSec    = 0.2f;

    private float m_animeTime = 0.0f;
    /// <summary>
    /// Index of the tire frame to enable on the next step; it wraps at the count of m_frontTireUp.
    /// </summary>
    private int m_tireIdx     = 0;

    private List<exSprite> m_frontSprites  = new List<exSprite>();
    private List<exSprite> m_backSprites   = new List<exSprite>();

    // 効果音
    [SerializeField] private SoundManager.SE s_seNo = SoundManager.SE.CAR_HORN;
    /// <summary>
    /// Bounds, in seconds, of the random wait between horn sounds while moving.
    /// </summary>
    [SerializeField] private float m_seMinTime      = 15.0f;
    [SerializeField] private float m_seMaxTime      = 20.0f;
    /// <summary>
    /// Starting at zero makes the horn sound on the first frame the car is moving.
    /// </summary>
    private float m_soundTimer                      = 0.0f;      // SE

    public override void ClearBase()
    {
        base.ClearBase();

        // スプライト取得
        this.GetSprites(m_frontObj.transform, ref m_frontSprites);
        this.GetSprites(m_backObj.transform,  ref m_backSprites);

        SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
        // The horn in UpdateBase is played with this same instance ID, so this stops any horn
        // still sounding from this car.
        sm.StopSE(this.gameObject.GetInstanceID());
    }  

    // 再帰でスプライトをすべて取得
    private void GetSprites(Transform _root, ref List<exSprite> _list)
    {
        // Depth-first walk: a node's own sprite is added before those of its children, down to
        // every descendant.
        exSprite spr = _root.GetComponent<exSprite>();
        if (spr != null) {
            _list.Add(spr);
        }

        for (int i = 0; i < _root.childCount; i++) {
            Transform t = _root.GetChild(i);
            GetSprites(t, ref _list);
        }
    }  

    // 頭上のキャラを探して動作開始
    public override void RootSearchAction()
    {
        if (! CheckRideChara()) {
            return;
        }
    }

    // スプライト更新
    public override void UpdateSprite()
    {
        bool isFlip = false;
        // The magnitude is fixed at 0.0315 and only the sign of x changes. Back and Left keep it
        // positive, while BackRight and Right make it negative and set isFlip. Any other direction
        // stays positive and unflipped.
        Vector2 scale = new Vector2(0.0315f, 0.0315f);
        if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.Left) {
            scale.x = Mathf.Abs(scale.x);
            isFlip  = false;
        }
        if (this.nowDirection == Character.DIRECTION.BackRight || this.nowDirection == Character.DIRECTION.Right) {
            scale.x = -Mathf.Abs(scale.x);
            isFlip  = true;
        }

        // プレイヤーフリップとスケールを合わせる
        foreach (exSprite spr in m_frontSprites) {
            spr.scale = scale;
        }
        foreach (exSprite spr in m_backSprites) {
            spr.scale = scale;
        }

        // 左右位置
        Vector3 frontPos = m_frontObj.transform.localPosition;
        // Taking Abs before applying the sign keeps this stable across repeated calls. For
        // example, an x of 0.4 becomes -0.4 facing Right and goes back to 0.4 facing Left.
        m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(frontPos.x) * (isFlip ? -1.0f : 1.0f), frontPos.y, frontPos.z);
        Vector3 backPos = m_backObj.transform.localPosition;
        m_backObj.transform.localPosition = new Vector3(Mathf.Abs(backPos.x) * (isFlip ? -1.0f : 1.0f), backPos.y, backPos.z);


        // Back and BackRight show only the back group, and Left and Right show only the front
        // group; any other direction leaves both groups as they were.
        if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
            m_frontObj.SetActive(false);
            m_backObj.SetActive(true);
        } else if (this.nowDirection == Character.DIRECTION.Left || this.nowDirection == Character.DIRECTION.Right) {
            m_frontObj.SetActive(true);
            m_backObj.SetActive(false);
        }
    }

    // キャラ移動アニメの設定
    public override void UpdateCharaAnime(bool force=false)
    {
        // 移動アニメ
        if (this.IsMoving()) {
            // Both branches pick Sit2, so the rider's pose does not depend on direction; when not
            // moving, charaAnime is left unchanged.
            if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
                charaAnime = CharaAnime.Sit2;
            } else {
                charaAnime = CharaAnime.Sit2;
            }
       }
    }

    public override void UpdateBase()
    {
        if (this.IsMoving()) {

            // SE
            m_soundTimer -= Time.deltaTime;
            // When the countdown reaches zero, the horn plays and the timer is re-armed with a
            // random wait, e.g. 17.3 s with the default 15–20 s range.
            if (m_soundTimer <= 0.0f) {
                EL_Singleton<SoundManager>.GetInstance().Play(s_seNo, 0.8f, this.gameObject.GetInstanceID());
                m_soundTimer = UnityEngine.Random.Range(m_seMinTime, m_seMaxTime);
            }

            // ライトオン
            m_lightObj.SetActive(true);

            // タイヤアニメ
            if (moveTime < animeMax) { // 移動完了後はタイヤアニメを停止
                // Subtracting m_animeSec instead of zeroing keeps the leftover time, e.g. 0.25 s
                // accumulated with a 0.2 s step leaves 0.05 s toward the next frame.
                m_animeTime += Time.deltaTime;
                if (m_animeTime >= m_animeSec) {
                    m_animeTime -= m_animeSec;

                    // In each of the four lists, only the sprite at m_tireIdx stays enabled; a
                    // list shorter than the index ends up with all its sprites off.
                    for (int i = 0; i < m_frontTireUp.Count; i++) {
                        m_frontTireUp[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_backTireUp.Count; i++) {
                        m_backTireUp[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_frontTireDown.Count; i++) {
                        m_frontTireDown[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_backTireDown.Count; i++) {
                        m_backTireDown[i].enabled = (i == m_tireIdx);
                    }

                    // With three frames the index runs 0, 1, 2, 0, and so on.
                    m_tireIdx = (m_tireIdx + 1) % m_frontTireUp.Count;
                }
            }

        } else {

            // ライトオフ
            m_lightObj.SetActive(false);
            // Zeroing the timer makes the horn sound at once when the car next starts moving.
            m_soundTimer = 0.0f;
        }
    }
}
