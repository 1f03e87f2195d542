/*
 * A parade bike that works like the other parade vehicles. ClearBase collects every exSprite under
 * the front and back groups, and UpdateSprite mirrors those sprites and their group offsets and
 * shows the group that matches the direction. UpdateCharaAnime picks the rider's pose while
 * moving, and UpdateBase turns the lights on while moving and off otherwise. There is no sound or
 * tire animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParadePostBike : ParadeCarBase
{
    [SerializeField] private GameObject m_frontObj;
    [SerializeField] private GameObject m_backObj;

    [SerializeField] private GameObject m_frontLightObj;
    /// <summary>
    /// Either light may be left unassigned, because UpdateBase checks both for null before using
    /// them.
    /// </summary>
    [SerializeField] private GameObject m_backLightObj;

    private List<exSprite> m_frontSprites  = new List<exSprite>();
    private List<exSprite> m_backSprites   = new List<exSprite>();

    public override void ClearBase()
    {
        base.ClearBase();

        // スプライト取得
        this.GetSprites(m_frontObj.transform, ref m_frontSprites);
        this.GetSprites(m_backObj.transform,  ref m_backSprites);
    }  

    // 再帰でスプライトをすべて取得
    private void GetSprites(Transform _root, ref List<exSprite> _list)
    {
        // Recursive depth-first walk; a node's own sprite is added before the sprites of its
        // children.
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
        // The magnitude is fixed at 0.0315. Back and Left keep x positive and unflipped, while
        // BackRight and Right make x negative and set isFlip.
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
        // Each group's x offset keeps its size but takes the sign from isFlip, e.g. 0.3 becomes
        // -0.3 when flipped; using Abs first makes repeated calls give the same result.
        m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(frontPos.x) * (isFlip ? -1.0f : 1.0f), frontPos.y, frontPos.z);
        Vector3 backPos = m_backObj.transform.localPosition;
        m_backObj.transform.localPosition = new Vector3(Mathf.Abs(backPos.x) * (isFlip ? -1.0f : 1.0f), backPos.y, backPos.z);


        // Back and BackRight show the back group, and Left and Right show the front group; other
        // directions leave visibility as it was.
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
            // While moving, the rider uses PianoPause when the bike faces Back or BackRight and
            // DrumsetPauseNoTool in every other direction; when stopped, the pose is left
            // unchanged.
            if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
                charaAnime = CharaAnime.PianoPause;
            } else {
                charaAnime = CharaAnime.DrumsetPauseNoTool;
            }
       }
    }

    public override void UpdateBase()
    {
        // Lights are set every frame from IsMoving, so they switch off in the first frame after
        // the bike stops.
        if (this.IsMoving()) {
            if (m_frontLightObj != null) {
                m_frontLightObj.SetActive(true);
            }
            if (m_backLightObj  != null) {
                m_backLightObj.SetActive(true);
            }

        } else {
            if (m_frontLightObj != null) {
                m_frontLightObj.SetActive(false);
            }
            if (m_backLightObj  != null) {
                m_backLightObj.SetActive(false);
            }
        }
    }
}
