/*
 * Drives one hide-and-seek character placed at a map coordinate through a per-frame state machine.
 * It arrives with a particle effect, idles for the model's lifeTime and leaves; if tapped, it
 * sends a seek request, plays reward and tap animations and then leaves. The generator supplies
 * the event id, model, coordinate and seek callback through SetParam. The object registers with
 * the generator on arrival and unregisters from the generator and MapController when destroyed.
 * Sprite clips for each phase are chosen through Util.GetRandom from inspector lists of percent
 * and clip-name pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using System.Collections;

public class HideSeekEventObjectManager : TransientObjectManager
{
    /// <summary>
    /// ARRIVE_START, TAP_START and LEAVE_START do a one-time action and switch to their partner
    /// state in the same Update; WAIT_START, REQUEST_START and EXIT_START only add a one-frame
    /// step.
    /// </summary>
    public enum STATE
    {
        ARRIVE_START,
        ARRIVE,
        WAIT_START,
        WAIT,
        REQUEST_START,
        REQUEST,
        TAP_START,
        TAP,
        LEAVE_START,
        LEAVE,
        EXIT_START,
        EXIT,
    }

    [Serializable]
    public class SpriteAnimationNames
    {
        [Serializable]
        public class Percent
        {
            public float percent;
            public String animation;
        }
        public List<Percent> arrives;
        public List<Percent> waits;
        public List<Percent> taps;
        public List<Percent> leaves;
    }

    /// <summary>
    /// Seconds between random facing flips while waiting.
    /// </summary>
    private static float DIRECTION_UPDATE_INTERVAL = 1.0f;

    private float m_DirectionUpdateTime = 0.0f;
    private Vector2Int m_Coord = Vector2Int.zero;
    private HideSeekEventGenerator m_Generator;
    private int m_EventId;
    private UserHideSeekEventObjectModel m_Model;
    private System.Action<int, List<UserHideSeekEventRemainingModel>> m_OnSeek;
    private exSprite m_Sprite;
    private MeshRenderer m_Renderer;
    private MeshRenderer m_ShadowRenderer;
    private float m_WaitTime = 0.0f;
    /// <summary>
    /// Not initialised, so every object starts in ARRIVE_START, the enum's first value.
    /// </summary>
    public STATE m_State;
    private Animation m_Animatiion;
    private exSpriteAnimation m_SpriteAnimation;
    /// <summary>
    /// Cleared on the first tap and on leaving, so each object can have only one seek request in
    /// flight; only a failed request sets it back.
    /// </summary>
    private bool m_IsTapEnable = true;

    [SerializeField]
    private SpriteAnimationNames m_SpriteAnimationNames;

    [SerializeField]
    private float m_ArriveParticleDelay;
    [SerializeField]
    private ParticleSystem m_ArriveParticlePrefab;
    private ParticleSystem m_ArriveParticle;

    [SerializeField]
    private float m_LeaveParticleDelay;
    [SerializeField]
    private ParticleSystem m_LeaveParticlePrefab;
    private ParticleSystem m_LeaveParticle;

    [SerializeField]
    private List<SoundManager.SE> m_TapSEList;

    [SerializeField]
    private bool m_IsRandomDirectionEnable;

    [SerializeField]
    private GetItemAnimation m_GetItemAnimationPrefab;

    [SerializeField]
    private string m_TapActionName;

    /// <summary>
    /// Must run before the first Update, because ARRIVE_START uses m_Generator and WAIT reads
    /// m_Model.lifeTime.
    /// </summary>
    public void SetParam(HideSeekEventGenerator generator, int eventId, UserHideSeekEventObjectModel model, Vector2Int coord, System.Action<int, List<UserHideSeekEventRemainingModel>> onSeek)
    {
        m_Generator = generator;
        m_EventId = eventId;
        m_Model = model;
        m_Coord = coord;
        m_OnSeek = onSeek;
    }

    public override void DestoryObject()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Frees this object's coordinate in both the generator and the map registry, whatever
        // caused the destruction.
        m_Generator.UnregisterObjectManager(this, m_Coord);
        MapController.sInstance.UnregisterTransientCoords(m_Coord);
    }

    public void OnTouch()
    {
        if (!m_IsTapEnable)
        {
            return;
        }

        // Taps are disabled before the request, so repeated touches during the network round trip
        // are ignored.
        m_IsTapEnable = false;
        m_State = STATE.REQUEST_START;
        PlayTapSound();

        // The map type index is sent offset by one.
        HideSeekEventSeek HideSeekEventSeek = new HideSeekEventSeek(m_Model, (int)PlayerController.I.GetMapType() + 1);
        HideSeekEventSeek.SetWaitSignal(false);
        HideSeekEventSeek.Request(
            (error, seek) =>
            {
                if (error.hasError)
                {
                    // エラー時用フォールバック
                    m_IsTapEnable = true;
                    // Returns to waiting without resetting m_WaitTime, so the lifetime countdown
                    // resumes where it stopped.
                    m_State = STATE.WAIT_START;
                    UIController.OpenNetworkErrorDialog(null, null);
                }
                else
                {
                    // ミッション用処理
                    MissionController.I.AddCount(MissionType.HIDESEEK, 1, -1);

                    // The reward coroutine runs on this object, so destroying the object at EXIT
                    // also stops any spawns still pending.
                    StartCoroutine(_GetAnimation(seek.reward));

                    // Reports the server's updated seeks through the callback given in SetParam.
                    m_OnSeek(m_EventId, seek.seeks);
                    m_State = STATE.TAP_START;
                }
            });
    }

    /// <summary>
    /// Spawns one GetItemAnimation per reward item, 0.2 s apart, at this object's world position
    /// under HideSeekBox; itemCount 3 gives spawns at 0, 0.2 and 0.4 s. Each shows the reward's
    /// count, except for the listed items, which show a fixed 100 or 10.
    /// </summary>
    private IEnumerator _GetAnimation(ItemRewardModel reward)
    {
        int i = 0;
        while (i < reward.itemCount)
        {
            GetItemAnimation itemAnimation = UnityEngine.Object.Instantiate(m_GetItemAnimationPrefab);
            itemAnimation.transform.parent = GameController.sInstance.HideSeekBox.transform;
            // World position is set after parenting, so the animation starts exactly where this
            // object stands.
            itemAnimation.transform.position = transform.position;
            itemAnimation.transform.localScale = UnityEngine.Vector3.one;
            itemAnimation.gameObject.SetActive(true);

            int rewardItemCount = reward.itemCount;
            if (reward.item == ItemList.NYANOVAL || reward.item == ItemList.EASTER17COIN || reward.item == ItemList.HIDESEEKSTARFESPOINT)
            {
                rewardItemCount = 100;
            }
            else if (reward.item == ItemList.PANDACOIN)
            {
                rewardItemCount = 10;
            }

            itemAnimation.SetItem(reward.item, rewardItemCount, new Vector2(0.013f, 0.013f));
            itemAnimation.StartToShutterAnimation(reward);

            yield return new WaitForSeconds(0.2f);

            i++;
        }
    }

    /// <summary>
    /// Caches components of the required Sprite child; the Shadow child is optional and leaves
    /// m_ShadowRenderer null when absent.
    /// </summary>
    void Awake()
    {
        m_Animatiion = gameObject.transform.FindChild("Sprite").GetComponent<Animation>();
        m_SpriteAnimation = gameObject.transform.FindChild("Sprite").GetComponent<exSpriteAnimation>();
        m_Sprite = gameObject.transform.FindChild("Sprite").GetComponent<exSprite>();
        m_Renderer = gameObject.transform.FindChild("Sprite").GetComponent<MeshRenderer>();
        Transform shadow = gameObject.transform.FindChild("Shadow");
        if (shadow != null)
        {
            m_ShadowRenderer = shadow.GetComponent<MeshRenderer>();
        }

    }

    void Start()
    {
        // Sprite and shadow stay hidden until _ArriveEffect reveals them after the arrive delay.
        m_Renderer.enabled = false;
        if (m_ShadowRenderer != null)
        {
            m_ShadowRenderer.enabled = false;
        }
    }

    void Update()
    {
        switch (m_State)
        {
            case STATE.ARRIVE_START:
                // Registration with the generator happens on the first Update, not in SetParam.
                m_Generator.RegisterObjectManager(this, m_Coord);
                StartCoroutine(_ArriveEffect());
                m_State = STATE.ARRIVE;
                break;
            case STATE.ARRIVE:
                ArriveSpriteAnimation();
                // Waiting begins when the arrive particle stops, not when the sprite clip ends.
                if (!IsArriveParticle())
                {
                    m_State = STATE.WAIT_START;
                }
                break;
            case STATE.WAIT_START:
                m_State = STATE.WAIT;
                break;
            case STATE.WAIT:
                WaitSpriteAnimation();
                m_WaitTime += UnityEngine.Time.deltaTime;
                // With lifeTime 10 the object leaves after about 10 s spent in WAIT; time spent in
                // REQUEST is not counted.
                if (m_Model.lifeTime <= m_WaitTime)
                {
                    m_WaitTime = 0.0f;
                    m_State = STATE.LEAVE_START;
                }
                // Facing flips at most once per second, and only in the WAIT state.
                if (m_IsRandomDirectionEnable)
                {
                    m_DirectionUpdateTime += UnityEngine.Time.deltaTime;
                    if (m_IsRandomDirectionEnable && DIRECTION_UPDATE_INTERVAL <= m_DirectionUpdateTime)
                    {
                        m_DirectionUpdateTime = 0.0f;
                        UpdateCharacterDirection();
                    }
                }
                break;
            case STATE.REQUEST_START:
                m_State = STATE.REQUEST;
                break;
            case STATE.REQUEST:
                WaitSpriteAnimation();
                break;
            case STATE.TAP_START:
                m_State = STATE.TAP;
                // Tap clips start at once and interrupt any wait clip.
                TapAnimation();
                TapSpriteAnimation();
                break;
            case STATE.TAP:
                if (!IsTapSpriteAnimation())
                {
                    m_State = STATE.LEAVE_START;
                    // A leave clip starts this frame, so the LEAVE_START call finds it playing and
                    // does not restart it.
                    LeaveSpriteAnimation();
                }
                break;
            case STATE.LEAVE_START:
                LeaveSpriteAnimation();
                // Taps stay blocked from here on, including when the object leaves because its
                // lifeTime ran out.
                m_IsTapEnable = false;
                StartCoroutine(_LeaveEffect());
                m_State = STATE.LEAVE;
                break;
            case STATE.LEAVE:
                LeaveSpriteAnimation();
                // EXIT follows once the leave particle stops; by then _LeaveEffect has hidden the
                // renderers after m_LeaveParticleDelay.
                if (!IsLeaveParticle())
                {
                    m_State = STATE.EXIT_START;
                }
                break;
            case STATE.EXIT_START:
                m_State = STATE.EXIT;
                break;
            case STATE.EXIT:
                // Destruction triggers OnDestroy, which releases the coordinate.
                DestoryObject();
                break;
        }
    }

    private void UpdateCharacterDirection()
    {
        // Random.Range(0, 2) with int arguments yields 0 or 1, so about half of the checks negate
        // the x scale; each flip toggles the facing rather than choosing a side.
        m_Sprite.scale = new UnityEngine.Vector2(UnityEngine.Random.Range(0, 2) != 0 ? m_Sprite.scale.x * -1 : m_Sprite.scale.x, m_Sprite.scale.y);
    }

    private void ArriveSpriteAnimation()
    {
        // A new random clip starts only after the current one ends, so calling this every frame
        // chains clips.
        if (!m_SpriteAnimation.IsPlaying())
        {
            m_SpriteAnimation.Play(Util.GetRandom<String>(Convert(m_SpriteAnimationNames.arrives)));
        }
    }

    private void WaitSpriteAnimation()
    {
        if (!m_SpriteAnimation.IsPlaying())
        {
            m_SpriteAnimation.Play(Util.GetRandom<String>(Convert(m_SpriteAnimationNames.waits)));
        }
    }

    private void TapAnimation()
    {
        // Skipped when the Sprite child has no Animation or no clips; an empty m_TapActionName
        // falls back to the HIDESEEK_Tap clip.
        if (m_Animatiion != null && 0 < m_Animatiion.GetClipCount())
        {
            if (String.IsNullOrEmpty(m_TapActionName))
            {
                m_Animatiion.Play("HIDESEEK_Tap");
            }
            else
            {
                m_Animatiion.Play(m_TapActionName);
            }
        }
    }

    private void TapSpriteAnimation()
    {
        // Stopping first lets the tap clip replace the running one, whereas the other phases wait
        // for the current clip to end.
        m_SpriteAnimation.Stop();
        m_SpriteAnimation.Play(Util.GetRandom<String>(Convert(m_SpriteAnimationNames.taps)));
    }

    /// <summary>
    /// タップ時のSpriteAnimationが再生中か判定
    /// </summary>
    /// <returns><c>true</c> 再生中<br><c>false</c> 再生終了</br></returns>
    private bool IsTapSpriteAnimation()
    {
        return m_SpriteAnimation.IsPlaying();
    }

    private void LeaveSpriteAnimation()
    {
        if (!m_SpriteAnimation.IsPlaying())
        {
            m_SpriteAnimation.Play(Util.GetRandom<String>(Convert(m_SpriteAnimationNames.leaves)));
        }
    }

    private void PlayTapSound()
    {
        // With no tap sounds configured a default effect plays; otherwise one is chosen uniformly,
        // since the int form of Random.Range excludes the upper bound.
        if (m_TapSEList == null || m_TapSEList.Count == 0)
        {
            SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
            sound.Play(SoundManager.SE.BarnEnter2, -1);
        }
        else
        {
            SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
            sound.Play(m_TapSEList[UnityEngine.Random.Range(0, m_TapSEList.Count)], -1);
        }
    }

    private IEnumerator _ArriveEffect()
    {
        ArriveParticle();
        yield return new WaitForSeconds(m_ArriveParticleDelay);
        m_Renderer.enabled = true;
        if (m_ShadowRenderer != null)
        {
            m_ShadowRenderer.enabled = true;
        }
    }

    private void ArriveParticle()
    {
        // The particle instance is created once at a fixed local offset and replayed on later
        // calls.
        if (m_ArriveParticle == null)
        {
            m_ArriveParticle = UnityEngine.Object.Instantiate(m_ArriveParticlePrefab);
            m_ArriveParticle.transform.parent = transform;
            m_ArriveParticle.transform.localScale = UnityEngine.Vector3.one;
            m_ArriveParticle.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.5f, -1.0f);
            m_ArriveParticle.Stop();
        }
        m_ArriveParticle.Play();
    }

    private bool IsArriveParticle()
    {
        // ARRIVE ends when this returns false; ArriveParticle must have run first so that the
        // field is set.
        return m_ArriveParticle.isPlaying;
    }

    private IEnumerator _LeaveEffect()
    {
        LeaveParticle();
        yield return new WaitForSeconds(m_LeaveParticleDelay);
        m_Renderer.enabled = false;
        if (m_ShadowRenderer != null)
        {
            m_ShadowRenderer.enabled = false;
        }
    }

    private void LeaveParticle()
    {
        // Created once and placed higher than the arrive particle, at local y 1.0.
        if (m_LeaveParticle == null)
        {
            m_LeaveParticle = UnityEngine.Object.Instantiate(m_LeaveParticlePrefab);
            m_LeaveParticle.transform.parent = transform;
            m_LeaveParticle.transform.localScale = UnityEngine.Vector3.one;
            m_LeaveParticle.transform.localPosition = new UnityEngine.Vector3(0.0f, 1.0f, -1.0f);
            m_LeaveParticle.Stop();
        }
        m_LeaveParticle.Play();
    }

    private bool IsLeaveParticle()
    {
        return m_LeaveParticle.isPlaying;
    }

    /// <summary>
    /// Copies inspector entries, in order, into percent/name pairs for Util.GetRandom; a null list
    /// throws in the foreach.
    /// </summary>
    private List<KeyValuePair<float, string>> Convert(List<SpriteAnimationNames.Percent> seed)
    {
        List<KeyValuePair<float, string>> result = new List<KeyValuePair<float, string>>();
        foreach (SpriteAnimationNames.Percent x in seed)
        {
            result.Add(new KeyValuePair<float, string>(x.percent, x.animation));
        }
        return result;
    }
}
