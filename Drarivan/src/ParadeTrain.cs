/*
 * A parade train with front and back sprite roots, each holding body sprites and a "LightOn" child
 * whose children are light sprites. ClearBase rebuilds the four sprite lists, shows only the front
 * root and turns the lights off. While moving, UpdateBase ramps a value up and down over
 * ColorTiming seconds and feeds it to SetLightColor as a triangle wave. Smoke lights fade in and
 * out with that wave, and the other lights blink on for its upper half. SetSpriteColor tints all
 * four lists, while UpdateSprite and ClearSpriteColor put the lights back to off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParadeTrain : ParadeCarBase
{
    public GameObject frontRoot;
    public GameObject backRoot;

    public List<exSprite> frontSprite = new List<exSprite>(); // 本体
    public List<exSprite> frontLightSprite = new List<exSprite>(); // ライト
    public List<exSprite> backSprite = new List<exSprite>(); // 本体
    public List<exSprite> backLightSprite = new List<exSprite>(); // ライト
    /// <summary>
    /// True while the flash value is ramping down, false while it is ramping up.
    /// </summary>
    private bool m_ColorFlag;
    private float m_ColorTime;
    /// <summary>
    /// Seconds for one half of the flash cycle, so a full on-and-off cycle takes twice this.
    /// </summary>
    public float ColorTiming = 0.5f;

    public override void ClearBase()
    {
        m_ColorFlag = false;
        m_ColorTime = 0.0f;

        // The lists are emptied first, so repeated clears rebuild them instead of adding the same
        // sprites again.
        frontSprite.Clear();
        frontLightSprite.Clear();
        backSprite.Clear();
        backLightSprite.Clear();

        // The root's own exSprite is added first, followed only by its direct children; deeper
        // descendants are not collected here.
        frontSprite.Add(frontRoot.GetComponent<exSprite>());

        for (int i = 0; i < frontRoot.transform.childCount; i++) {
            exSprite spr = frontRoot.transform.GetChild(i).GetComponent<exSprite>();
            if (spr != null) {
                frontSprite.Add(spr);
            }
        }
        // Only the children of LightOn go into the light list; LightOn's own sprite, if it has
        // one, is picked up by the loop above as a direct child of the root.
        Transform lightTr = frontRoot.transform.FindChild("LightOn");
        for (int i = 0; i < lightTr.transform.childCount; i++) {
            exSprite spr = lightTr.transform.GetChild(i).GetComponent<exSprite>();
            if (spr != null) {
                frontLightSprite.Add(spr);
            }
        }

        backSprite.Add(backRoot.GetComponent<exSprite>());

        for (int i = 0; i < backRoot.transform.childCount; i++) {
            exSprite spr = backRoot.transform.GetChild(i).GetComponent<exSprite>();
            if (spr != null) {
                backSprite.Add(spr);
            }
        }
        lightTr = backRoot.transform.FindChild("LightOn");
        for (int i = 0; i < lightTr.transform.childCount; i++) {
            exSprite spr = lightTr.transform.GetChild(i).GetComponent<exSprite>();
            if (spr != null) {
                backLightSprite.Add(spr);
            }
        }

        // The train starts with only the front root showing.
        backRoot.SetActive(false);
        this.SetLightColor(0.0f);
    }

    public override void RootSearchAction()
    {
       
    }
    
    public override void ClearSpriteColor()
    {
        this.SetLightColor(0.0f);
    }
    
    // スプライト更新
    public override void UpdateSprite()
    {
        // Only the scale sign changes with direction; unlike the other vehicles, no positions are
        // mirrored.
        Vector2 scale = new Vector2(0.0315f, 0.0315f);
        if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.Left) {
            scale.x = Mathf.Abs(scale.x);
        }
        if (this.nowDirection == Character.DIRECTION.BackRight || this.nowDirection == Character.DIRECTION.Right) {
            scale.x = -Mathf.Abs(scale.x);
        }

        // These are two independent checks, so a direction outside both pairs leaves the roots as
        // they were.
        if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
            frontRoot.SetActive(false);
            backRoot.SetActive(true);
        } 
        if (this.nowDirection == Character.DIRECTION.Left || this.nowDirection == Character.DIRECTION.Right) {
            frontRoot.SetActive(true);
            backRoot.SetActive(false);
        }

        this.SetLightScale(scale);
        // This turns the lights off on every sprite update; the next UpdateBase while moving
        // restores them from m_ColorTime.
        this.SetLightColor(0.0f);
    }

    // キャラ移動アニメの設定
    public override void UpdateCharaAnime(bool force=false)
    {
        // 移動アニメ
        if (this.IsMoving()) {
            if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
                // While moving, the rider uses GladMute2 when the train faces back and Dance
                // otherwise.
                charaAnime = CharaAnime.GladMute2;
            } else {
                charaAnime = CharaAnime.Dance;
            }
       }
    }

    public override void SetSpriteColor(Color col, float per)
    {
        for (int i = 0; i < this.frontSprite.Count; ++i)
        {
            // Lerp from white toward col by per: 0 leaves sprites white, 1 gives full col and 0.5
            // gives a halfway blend. The light sprites are tinted too, which overwrites what
            // SetLightColor last set.
            this.frontSprite[i].color = Color.Lerp(Color.white, col, per);
        }

        for (int i = 0; i < this.frontLightSprite.Count; ++i)
        {
            this.frontLightSprite[i].color = Color.Lerp(Color.white, col, per);
        }

        for (int i = 0; i < this.backSprite.Count; ++i)
        {
            this.backSprite[i].color = Color.Lerp(Color.white, col, per);
        }

        for (int i = 0; i < this.backLightSprite.Count; ++i)
        {
            this.backLightSprite[i].color = Color.Lerp(Color.white, col, per);
        }
    }

    public override void UpdateBase()
    {
        if (IsMoving()) {
            // With ColorTiming 0.5, m_ColorTime climbs from 0 to 0.5 in half a second, the flag
            // flips, and it falls back to 0, so per goes 0 to 1 to 0 each second.
            if (!m_ColorFlag)
            {
                m_ColorTime += Time.deltaTime;
                if (m_ColorTime >= ColorTiming)
                {
                    // Clamping keeps per inside 0 to 1 at the turning points.
                    m_ColorTime = ColorTiming;
                    m_ColorFlag = true;
                }

            }
            else
            {
                m_ColorTime -= Time.deltaTime;
                if (m_ColorTime <= 0.0f)
                {
                    m_ColorTime = 0.0f;
                    m_ColorFlag = false;
                }
            }

            // When the train is not moving, the lights keep whatever was last set.
            this.SetLightColor(m_ColorTime / ColorTiming);
        }
    }

    /// <summary>
    /// Applies the scale to the body sprites as well as the lights, in all four lists.
    /// </summary>
    private void SetLightScale(Vector2 scale)
    {
        for (int i = 0; i < this.frontSprite.Count; ++i)
        {
            this.frontSprite[i].scale = scale;
        }

        for (int i = 0; i < this.frontLightSprite.Count; ++i)
        {
            this.frontLightSprite[i].scale = scale;
        }

        for (int i = 0; i < this.backSprite.Count; ++i)
        {
            this.backSprite[i].scale = scale;
        }

        for (int i = 0; i < this.backLightSprite.Count; ++i)
        {
            this.backLightSprite[i].scale = scale;
        }
    }

    private void SetLightColor(float per)
    {
        // Despite its name, this is transparent white, so a Lerp from it to white changes only
        // alpha.
        Color black = Color.white;
        black.a = 0.0f;

        var name = string.Empty;

        for (int i = 0; i < this.frontLightSprite.Count; ++i)
        {
            name = this.frontLightSprite[i].name;
            // Smoke sprites fade with per, e.g. per 0.25 gives alpha 0.25. Every other light is
            // fully on at per 0.5 or above and transparent below that, so it blinks for half of
            // each cycle.
            if (name.StartsWith("Light_Smoke_Blue") || name.StartsWith("Light_Smoke_Red"))
            {
                this.frontLightSprite[i].color = Color.Lerp(black, Color.white, per);
            } else
            {
                if (per >= 0.5f)
                {
                    this.frontLightSprite[i].color = Color.white;
                } else
                {
                    this.frontLightSprite[i].color = black;
                }
            }
        }

        for (int i = 0; i < this.backLightSprite.Count; ++i)
        {
            name = this.backLightSprite[i].name;
            // Back lights follow the same rule: smoke sprites fade, and the rest switch at per
            // 0.5.
            if (name.StartsWith("Light_Smoke_Blue") || name.StartsWith("Light_Smoke_Red"))
            {
                this.backLightSprite[i].color = Color.Lerp(black, Color.white, per);
            } else
            {
                if (per >= 0.5f)
                {
                    this.backLightSprite[i].color = Color.white;
                } else
                {
                    this.backLightSprite[i].color = black;
                }
            }

            
        }
    }
}
