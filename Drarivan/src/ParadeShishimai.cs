/*
 * A parade entry whose front and back body parts each have an Animation and a set of sprites.
 * While walking, the animation of the visible part plays and the other is held at its first frame;
 * when stopped, both are held. Awake records each exSprite with its starting local position, and
 * UpdateSprite mirrors from those recorded positions rather than from the current ones. ClearBase
 * resets both animations and copies offsetPosition into the base class's movement and parade
 * offsets. UpdateBase sets the rider to Walk or Wait and plays seNo at random 5–10 s intervals
 * while moving.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParadeShishimai : ParadeCarBase
{
    public GameObject frontObj;

    public GameObject backObj;

    
    public SoundManager.SE seNo;
    
    public Vector3 offsetPosition;


    public Animation frontAnim;

    public Animation backAnim;

    /// <summary>
    /// Countdown to the next sound while moving; zero means the sound plays on the next moving
    /// frame.
    /// </summary>
    private float m_soundTimer = 0.0f;

    private List<SpriteData> m_frontSprites = new List<SpriteData>();
    private List<SpriteData> m_backSprites = new List<SpriteData>();

    private Vector3 m_offsetPosition = Vector3.zero;

    public override void ClearBase()
    {
        base.ClearBase();

        PlayAnimation(this.backAnim, "NEWYEAR17SHISHIMAI_Base_Back", false);
        PlayAnimation(this.frontAnim, "NEWYEAR17SHISHIMAI_Base_Front", false);

        // The offset set in the inspector replaces both base-class offsets each time the entry is
        // cleared.
        this.m_moveOffset = this.offsetPosition;
        this.m_paradeOffset = this.offsetPosition;
    }
    
    /// <summary>
    /// Sprites and their positions are gathered once, when the component awakes, so the recorded
    /// positions are the layout as built.
    /// </summary>
    private void Awake()
    {
        // スプライト取得
        this.GetSprites(frontObj.transform, ref this.m_frontSprites);
        this.GetSprites(backObj.transform,  ref this.m_backSprites);
    }

    // 再帰でスプライトをすべて取得
    private void GetSprites(Transform _root, ref List<SpriteData> _list)
    {
        exSprite spr = _root.GetComponent<exSprite>();
        if (spr != null) {
            SpriteData data = new SpriteData();
            data.sprite = spr;
            // Keeping the original position lets UpdateSprite compute the mirrored x from a fixed
            // base each call instead of flipping a value it has already flipped.
            data.pos = spr.transform.localPosition;
            _list.Add(data);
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
        // Direction table: Left gives x +1 and isFlip true, Back gives +1 and false, Right gives
        // -1 and false, and BackRight gives -1 and true. Any other direction stays at +1 and
        // false.
        Vector3 scale = new Vector3(1.0f,1.0f,1.0f);
        if (this.nowDirection == Character.DIRECTION.Left) {
            scale.x = Mathf.Abs(scale.x);
            isFlip  = true;
        }
        if (this.nowDirection == Character.DIRECTION.Back) {
            scale.x = Mathf.Abs(scale.x);
            isFlip  = false;
        }
        if (this.nowDirection == Character.DIRECTION.Right) {
            scale.x = -Mathf.Abs(scale.x);
            isFlip  = false;
        }
        if (this.nowDirection == Character.DIRECTION.BackRight) {
            scale.x = -Mathf.Abs(scale.x);
            isFlip  = true;
        }

        foreach (SpriteData sprData in this.m_frontSprites) {
            // Each sprite keeps its own size and only takes the sign, e.g. a scale.x of 0.03
            // becomes -0.03 facing Right. The y scale stays positive because scale.y is always 1.
            sprData.sprite.scale = 
                new Vector2(Mathf.Abs(sprData.sprite.scale.x) * scale.x, Mathf.Abs(sprData.sprite.scale.y) * scale.y);
            var pos = sprData.pos;
            // Front sprites use the recorded x when isFlip is set and -x otherwise, so Left keeps
            // the layout and Right mirrors it. Back sprites below use the opposite rule, so
            // BackRight mirrors and Back keeps.
            sprData.sprite.transform.localPosition = new Vector3(pos.x * (isFlip ? 1f : -1f), pos.y, pos.z);
        }

        foreach (SpriteData sprData in this.m_backSprites) {
            sprData.sprite.scale = 
                new Vector2(Mathf.Abs(sprData.sprite.scale.x) * scale.x, Mathf.Abs(sprData.sprite.scale.y) * scale.y);
            var pos = sprData.pos;
            sprData.sprite.transform.localPosition = new Vector3(pos.x * (isFlip ? -1f : 1f), pos.y, pos.z);
        }

        // Back and BackRight show the back part, and Left and Right show the front part; other
        // directions leave both as they were.
        if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
            frontObj.SetActive(false);
            backObj.SetActive(true);
        } else if (this.nowDirection == Character.DIRECTION.Left || this.nowDirection == Character.DIRECTION.Right) {
            frontObj.SetActive(true);
            backObj.SetActive(false);
        }
    }

    // キャラ移動アニメの設定
    public override void UpdateCharaAnime(bool force=false)
    {
        // 移動アニメ
        if (this.IsMoving()) { // 移動中
            // The rider walks in both branches; what differs is which body part's animation runs.
            if (this.nowDirection == Character.DIRECTION.Back || this.nowDirection == Character.DIRECTION.BackRight) {
                charaAnime = CharaAnime.Walk;

                this.PlayAnimation(this.backAnim, "NEWYEAR17SHISHIMAI_Base_Back", true);
                this.PlayAnimation(this.frontAnim, "NEWYEAR17SHISHIMAI_Base_Front", false);
            } else {
                charaAnime = CharaAnime.Walk;

                this.PlayAnimation(this.backAnim, "NEWYEAR17SHISHIMAI_Base_Back", false);
                this.PlayAnimation(this.frontAnim, "NEWYEAR17SHISHIMAI_Base_Front", true);
            }
       } else {
            // When stopped, the rider waits and both body animations are held at their first
            // frame.
            charaAnime = CharaAnime.Wait;

            this.PlayAnimation(this.backAnim, "NEWYEAR17SHISHIMAI_Base_Back", false);
            this.PlayAnimation(this.frontAnim, "NEWYEAR17SHISHIMAI_Base_Front", false);
        }
    }

    public override void UpdateBase()
    {
        if (IsMoving()) {

            // Once moveTime reaches 1 with the state at MOVE_COMPLETE, the rider is set to Wait
            // even though IsMoving still holds.
            if (this.moveTime >= 1 && this.IsState(STATE.MOVE_COMPLETE)) {
                charaAnime = CharaAnime.Wait;
            }
            else {
                charaAnime = CharaAnime.Walk;

            }

            this.m_soundTimer -= Time.deltaTime;
            if (this.m_soundTimer <= 0.0f) {
                // With SE.None nothing is played, but the timer below is still re-armed.
                if (seNo != SoundManager.SE.None)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(seNo, -1);
                }
                this.m_soundTimer = UnityEngine.Random.Range(5.0f, 10.0f);
            }
        } else {
            charaAnime = CharaAnime.Wait;
            // Zeroing the timer makes the sound play on the first frame of the next move.
            this.m_soundTimer = 0.0f;
        }
    }

     /// <summary>
     /// With play true, the Animation starts and the named state is rewound to time 0 at speed 1.
     /// With play false, it stops and the state is parked at time 0 with speed 0. A null Animation
     /// is ignored.
     /// </summary>
     private void PlayAnimation(Animation anim, string animName, bool play) 
    {
        if (null != anim) 
        {
            if (play) 
            {
                anim.Play();
                anim[animName].normalizedTime = 0.0f;
                anim[animName].speed          = 1.0f;
            }
            else 
            {
                anim.Stop();
                anim[animName].normalizedTime = 0.0f;
                anim[animName].speed          = 0.0f;
            }
        }
    }

    /// <summary>
    /// Pairs a sprite with the local position it had when it was gathered.
    /// </summary>
    public class SpriteData
    {
        public exSprite sprite;
        public Vector3 pos;
    }

}
