/*
 * Manages the character's pooled child objects (mabuta, nail, jidanda particle, tools), per-frame
 * gimmick and sound triggers, and the mapping of accessory parts onto tool sprites. Child objects
 * come from per-name pools built from children of the shared character prefab. AcquireChildObject
 * takes one, resets it and records it in m_ActiveChildObject by name, and ReleaseChildObject
 * deactivates it and returns it to its pool. _UpdateGimik and _UpdateSound receive the current
 * animation frame and switch these objects and sounds by nowAnime. Accessory sprite lookups go
 * from a sprite clip name through m_SyncSpecificPartsTable to a tool object, whose animation frame
 * at the same index supplies the sprite name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CharacterAnimeManager : MonoBehaviour
{
    /// <summary>
    /// Links a tool child object, by name, to the animation it plays and to the direction variant
    /// of a character animation it applies to. Both is the default, and it matches animations that
    /// have a single sprite animation name.
    /// </summary>
    private struct TOOL_ANIME_DEF
    {
        public readonly string ToolName;
        public readonly string AnimeName;
        public readonly ToolAnimeType Type;
        public TOOL_ANIME_DEF(string toolName, string animeName, ToolAnimeType type = ToolAnimeType.Both)
        {
            ToolName = toolName;
            AnimeName = animeName;
            Type = type;
        }
    }

    /// <summary>
    /// Direction variant of a character animation as derived by GetCharaAnimeFromSpriteAnimeName:
    /// Front and Back for the first and second of two sprite names, Both when there is only one.
    /// </summary>
    public enum ToolAnimeType
    {
        Front,
        Back,
        Both
    }

    // 同期対象
    class SyncSpecificPartKeyComparer : IEqualityComparer<SyncSpecificPartKey>
    {

        public SyncSpecificPartKeyComparer()
        {
        }

        /// <summary>
        /// Keys match only when both the part type and the sprite animation name are equal.
        /// </summary>
        public bool Equals(SyncSpecificPartKey x, SyncSpecificPartKey y)
        {
            return x.partType == y.partType && x.spriteAnimeName == y.spriteAnimeName;
        }

        /// <summary>
        /// Sums the part's enum value and the name's hash, so spriteAnimeName must not be null;
        /// colliding hashes only lead to the full equality check.
        /// </summary>
        public int GetHashCode(SyncSpecificPartKey obj)
        {
            return (int)obj.partType + obj.spriteAnimeName.GetHashCode();
        }
    }

    /// <summary>
    /// Lookup key for the sync tables: a sprite animation clip name plus the accessory part that
    /// should follow a tool's sprite in that clip.
    /// </summary>
    private struct SyncSpecificPartKey
    {
        public string spriteAnimeName;
        public Accessory.SpecificPartType partType;
    }

    #region Cache
    /// <summary>
    /// Pool of clones of one named child of the character prefab, along with that child's original
    /// local transform and enabled flags, so every acquired clone can be reset to them.
    /// </summary>
    private class ChildObjectCache
    {
        private GameObject m_RootObject;

        public readonly Vector3 localPosition;
        public readonly Quaternion localRotation;
        public readonly Vector3 localScale;
        public readonly bool spriteEnabled;
        public readonly bool rendererEnabled;

        private List<GameObject> m_CacheObjects = new List<GameObject>();

        public ChildObjectCache(GameObject rootObject)
        {
            m_RootObject = rootObject;
            localPosition = rootObject.transform.localPosition;
            localRotation = rootObject.transform.localRotation;
            localScale = rootObject.transform.localScale;

            // A missing Renderer or exSprite counts as enabled, so AcquireChildObject then has
            // nothing to switch off.
            var renderer = rootObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                rendererEnabled = renderer.enabled;
            }
            else
            {
                rendererEnabled = true;
            }

            var sprite = rootObject.GetComponent<exSprite>();
            if (sprite != null)
            {
                spriteEnabled = sprite.enabled;
            }
            else
            {
                spriteEnabled = true;
            }
        }

        /// <summary>
        /// Reuses the most recently released clone, skipping any that Unity has destroyed meanwhile
        /// (their bool conversion is false). It instantiates a new clone only when the pool is
        /// exhausted, and returns null when the template itself is gone.
        /// </summary>
        public GameObject Acquire()
        {
            if(m_RootObject == null)
            {
                return null;
            }

            var objects = m_CacheObjects;
            GameObject obj = null;
            while(objects.Count > 0)
            {
                var lastIndex = objects.Count - 1;
                obj = objects[lastIndex];
                objects.RemoveAt(lastIndex);
                if(obj) return obj;
            }

            obj = Instantiate(m_RootObject);
            // Stripping the suffix keeps the clone's name equal to the pool key, which
            // ReleaseChildObject and m_ActiveChildObject look objects up by.
            obj.name = obj.name.Replace("(Clone)", string.Empty);

            return obj;
        }

        /// <summary>
        /// Parks the object under the CatController instance so it leaves the character's
        /// hierarchy; ReleaseChildObject deactivates it before calling this.
        /// </summary>
        public void Release(GameObject obj)
        {
            obj.transform.parent = CatController.sInstance.transform;
            m_CacheObjects.Add(obj);
        }
    }
    #endregion

    #region ChildObject

    /// <summary>
    /// Builds the accessory placement key. The atlas always comes from the character's sprite. The
    /// sprite name comes from the character sprite, or from the named child's sprite when the
    /// current accessory clip has a sync entry for this part. Turn comes from whether Direction
    /// faces left.
    /// </summary>
    public AccessoryTransform.FrameKey GetFrameKey(Accessory.SpecificPartType partType)
    {
        var key = new AccessoryTransform.FrameKey();
        key.atlas = sprite.atlas;

        var targetSprite = sprite;

        if (accessoryAnimeState != null)
        {
            // SyncSpecificPartKey is a struct, so this copies s_SearchKey and fills the copy
            // without touching the shared value.
            var syncPartKey = s_SearchKey;
            syncPartKey.spriteAnimeName = accessoryAnimeState.clip.name;
            syncPartKey.partType = partType;
            string targetObjName;
            if (m_SyncSpecificPartsTable.TryGetValue(syncPartKey, out targetObjName))
            {
                // Resolved sprites are cached per key. A failed TryGetValue sets targetSprite to
                // null, so if the named child is not in m_ActiveChildObject at that moment, null
                // is cached and the check below falls back to the character's own sprite for that
                // key.
                if (!m_CacheSyncSpecificSprite.TryGetValue(syncPartKey, out targetSprite))
                {
                    ChildObject cachedObject;
                    if (m_ActiveChildObject.TryGetValue(targetObjName, out cachedObject))
                    {
                        targetSprite = cachedObject.sprite;
                    }
                    m_CacheSyncSpecificSprite.Add(syncPartKey, targetSprite);

                }

                if (targetSprite == null)
                {
                    Debug.LogError("親スプライトの指定が入ってるのに、対象のスプライトが見つかりません." + targetSprite + " " + partType + " " + syncPartKey.spriteAnimeName);
                    targetSprite = sprite;
                }
            }
        }

        key.spriteName = targetSprite.textureName;
        key.turn = Character.IsLeft(Direction);

        return key;
    }

    /// <summary>
    /// skipShadow also keeps the default branch of _UpdateGimik from switching the shadow back on.
    /// </summary>
    public void SetActiveShadow(bool flag)
    {
        shadow.SetActive(flag);
        skipShadow = !flag;
    }

    /// <summary>
    /// 目蓋生成
    /// </summary>
    private void SetMabuta(bool enable)
    {
        // Enabling reuses the held mabuta or acquires one from the pool, and returns quietly when
        // acquisition yields null; disabling returns it to the pool.
        if (enable)
        {
            GameObject go;

            if (mabuta == null)
            {
                go = this.AcquireChildObject("mabuta");
                if (go == null) return;
                mabuta = go.GetComponent<exSprite>();
            }
            else
            {
                go = mabuta.gameObject;
            }

            // mabutaColor is set only through SetCustomerMabuta; without it the sprite keeps the
            // color AcquireChildObject gave it.
            if (mabutaColor != null)
            {
                mabuta.color = mabutaColor.Value;
            }

            Transform trans = mabuta.transform;
            var localpos = trans.localPosition;
            // Forces the MABUTA accessory depth regardless of the z the prefab template had.
            localpos.z = CharacterLayer.TryGetAccessoryZValue(AccessoryZValue.MABUTA);
            trans.localPosition = localpos;

            go.SetActive(true);
            _SetSpriteLR(mabuta);
        }
        else
        {
            if (mabuta != null)
            {
                ReleaseChildObject(mabuta.gameObject);
                mabuta = null;
            }
        }
    }

    /// <summary>
    /// 釘生成
    /// </summary>
    private void SetNail(bool enable)
    {
        // Same acquire-or-reuse pattern as SetMabuta, without color or depth changes; the sprite
        // side is reapplied on every enabling call.
        if (enable)
        {
            GameObject go;

            if (nail == null)
            {
                go = this.AcquireChildObject("nail");
                if (go == null) return;
                nail = go.GetComponent<exSprite>();
            }
            else
            {
                go = nail.gameObject;
            }

            if (!go.activeSelf)
            {
                go.SetActive(true);
            }

            _SetSpriteLR(nail);
        }
        else
        {
            if (nail != null)
            {
                ReleaseChildObject(nail.gameObject);
                nail = null;
            }
        }
    }

    /// <summary>
    /// パーティクルの生成
    /// </summary>
    public void SetJitandaParticle(bool isEnable)
    {
        // Only the first enabling call acquires, positions and starts the emitter. Later true
        // calls while one is held change nothing, so its position is not updated after that.
        if (isEnable)
        {
            ParticleEmitter emitter = jidandaParticle;

            if (emitter == null)
            {
                var go = AcquireChildObject("jidanda");
                if (go == null) return;
                jidandaParticle = emitter = go.GetComponent<ParticleEmitter>();
                _SetTransformPositionLR(emitter.transform);
                emitter.gameObject.SetActive(true);
                emitter.emit = true;
            }
        }
        else
        {
            ParticleEmitter emitter = jidandaParticle;

            if (emitter != null)
            {
                // Emission is stopped and live particles cleared before pooling, so a reused
                // emitter starts empty.
                emitter.emit = false;
                emitter.ClearParticles();
                ReleaseChildObject(emitter.gameObject);
                jidandaParticle = null;
            }
        }
    }

    /// <summary>
    /// Called with the current animation frame to switch per-animation extras. Sitting, drum, tea
    /// and dressmaker animations hide the shadow. Heartbroken ones show the mabuta. Angry runs the
    /// particle from frame 0 to 14, and Hammer shows the nail up to frame 25.
    /// </summary>
    private void _UpdateGimik(int frame)
    {
        switch (nowAnime)
        {
            case CharaAnime.DrumSet_HH:
            case CharaAnime.DrumSet_HHSN:
            case CharaAnime.DrumSet_Move:
            case CharaAnime.DrumSet_Fill:
            case CharaAnime.DrumSet_Flam:
            case CharaAnime.DrumSet_Pause:
            case CharaAnime.TeaPourBegin:
            case CharaAnime.TeaPourMiddle:
            case CharaAnime.TeaPourEnd:
            case CharaAnime.SitFront:
            case CharaAnime.SitBack:
            case CharaAnime.SitSide:
            case CharaAnime.SitSide_ShakeHand:
            case CharaAnime.SitSide_WithoutTail:
            case CharaAnime.SitSide_ShakeHandWithoutTail:
            case CharaAnime.SitShake:
            case CharaAnime.SitShakeBack:
            case CharaAnime.SitWithFloat:
            case CharaAnime.Sit3:
            case CharaAnime.Sitdown:
            case CharaAnime.Situp:
            case CharaAnime.Sit:
            case CharaAnime.Sitdown2:
            case CharaAnime.Situp2:
            case CharaAnime.Sit2:
                shadow.SetActive(false);
                break;

            case CharaAnime.Facility_DRESSMAKER:
            case CharaAnime.Facility_DRESSMAKER_PRE:
                shadow.SetActive(false);
                break;

            case CharaAnime.HeartbrokenWalk:
            case CharaAnime.Heartbroken2:
            case CharaAnime.Heartbroken:
                SetMabuta(true);
                break;

            case CharaAnime.Angry:
                // The particle starts exactly on frame 0 and stops exactly on frame 14. Frames in
                // between leave it running, and if frame 14 never arrives it stays on until the
                // default branch releases it.
                if (frame == 0)
                {
                    SetJitandaParticle(true);
                }
                else if (frame == 14)
                {
                    SetJitandaParticle(false);
                }
                break;

            case CharaAnime.Hammer:
                // Example: at frame 25 the nail is kept, and at frame 26 it goes back to the pool.
                SetNail(frame <= 25 ? true : false);
                break;
            // Rickshaw leaves the shadow and any held extras exactly as the previous animation
            // left them.
            case CharaAnime.Rickshaw:
                break;

            // Any other animation restores the shadow unless SetActiveShadow(false) asked to skip
            // it. It also releases whatever nail, particle or mabuta an earlier animation left
            // behind.
            default:
                if (shadow != null && !shadow.activeSelf && !skipShadow)
                {
                    shadow.SetActive(true);
                }
                if (nail != null)
                {
                    SetNail(false);
                }
                if (jidandaParticle != null)
                {
                    SetJitandaParticle(false);
                }
                if (mabuta != null)
                {
                    SetMabuta(false);
                }
                break;
        }
    }

    #endregion


    #region SE

    /// <summary>
    /// Adds an entry to the static soundDefTable, creating the per-animation table on first use.
    /// Registering the same frame twice for one animation throws, because Dictionary.Add rejects
    /// duplicate keys.
    /// </summary>
    private static void _RegisterPlaySound(CharaAnime anime, int frame, SoundManager.SE se)
    {
        Dictionary<int, SoundManager.SE> frameSeTable;
        if (!soundDefTable.TryGetValue(anime, out frameSeTable))
        {
            frameSeTable = new Dictionary<int, SoundManager.SE>();
            soundDefTable.Add(anime, frameSeTable);
        }
        frameSeTable.Add(frame, se);
    }

    /// <summary>
    /// Plays the sound registered for this exact frame of nowAnime, if any. It then handles Glad,
    /// whose sound is picked at random on frame 0.
    /// </summary>
    private void _UpdateSound(int frame)
    {
        Dictionary<int, SoundManager.SE> frameSeTable;
        if (soundDefTable.TryGetValue(nowAnime, out frameSeTable))
        {
            SoundManager.SE se;
            if (frameSeTable.TryGetValue(frame, out se))
            {
                PlaySE(se);
            }
        }

        switch (nowAnime)
        {
            case CharaAnime.Glad:
                if (frame == 0)
                {
                    PlayGladSE();
                }
                break;
        }
    }

    /// <summary>
    /// Only raises the PlayRunningSE flag, and not at all for a muted character.
    /// </summary>
    private void _PlayRunningSE()
    {
        if (chara.Mute) return;
        PlayRunningSE = true;
    }

    public void PlayGladSE()
    {
        // Random.Range with int arguments excludes the upper bound, so this yields 0 to 4 and
        // plays one of the first five SE values.
        var rand = UnityEngine.Random.Range(0, 5);
        PlaySE((SoundManager.SE)rand);
    }

    protected bool IsPlayingSE(SoundManager.SE se)
    {
        return EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se);
    }

    /// <summary>
    /// Global gate: sound is off while the shop tutorial dialog is open, before the boot scene has
    /// been left, or when CatController disables SE.
    /// </summary>
    public static bool IsEnabledPlaySE()
    {
        return !TutorialUtility.IsOpeningShopDialog() && BootController.QuitBootScene && CatController.EnabledSE;
    }

    /// <summary>
    /// Checks in order: this character is muted, the same SE is already playing (ignored when
    /// overlap is true), then the global gate.
    /// </summary>
    protected void PlaySE(SoundManager.SE se, bool overlap = false)
    {
        if (chara.Mute) return;

        if(!overlap && IsPlayingSE(se))
        {
            return;
        }

        if (IsEnabledPlaySE() == false) return;

        EL_Singleton<SoundManager>.GetInstance().Play(se, -1);
    }

    protected void StopSE()
    {
        EL_Singleton<SoundManager>.GetInstance().StopSE(chara.m_NId);
    }

    #endregion

    #region Debug

    public void Stop()
    {
        _Stop();
    }

    /// <summary>
    /// Fetches its own components again before use, so it does not depend on them being assigned
    /// already. Returns playback time as clip length divided by speed; for example, length 2 at
    /// speed 2 gives 1.
    /// </summary>
    public float DebugGetAnimeLength(CharaAnime anime)
    {
        spriteAnime = this.GetComponent<exSpriteAnimation>();
        sprite = this.GetComponent<exSprite>();
        chara = this.GetComponent<Character>();

        var clip = spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).clip;
        return clip.length / clip.speed;
    }

    private void DebugUpdate()
    {
        _currentAnime = nowAnime;
        _animeRepeat = animeRepeat;
    }

    /// <summary>
    /// Sets ___stopAnime and starts the named clip only if it is not already playing, so repeated
    /// calls do not restart it.
    /// </summary>
    public void DebugPlaySpriteAnime(string name)
    {
        ___stopAnime = true;
        if (!spriteAnime.IsPlaying(name))
            spriteAnime.Play(name);
    }

    /// <summary>
    /// Clears the Back bit of the character's direction and sets it again only when back is true,
    /// leaving all other direction bits unchanged. It then applies z ordering for that animation.
    /// </summary>
    public void DebugSetDirection(CharaAnime anime, bool back)
    {
        const Character.DIRECTION directionMask = ~Character.DIRECTION.Back;

        var dir = (int)chara.Direction;
        dir = (dir & (int)directionMask) | (back ? (int)Character.DIRECTION.Back : 0);
        chara.Direction = (Character.DIRECTION)dir;

        _SetOptionZindex(anime, back ? Character.DIRECTION.Back : 0);
    }

    /// <summary>
    /// debug:任意のアニメーション
    /// </summary>
    public void DebugPlayCharaAnime(CharaAnime anime, bool back)
    {
        // Clears the ___stopAnime flag that the sprite-level debug methods set, then applies the
        // same direction change as DebugSetDirection before looping the animation.
        ___stopAnime = false;

        const Character.DIRECTION directionMask = ~Character.DIRECTION.Back;

        var dir = (int)chara.Direction;
        dir = (dir & (int)directionMask) | (back ? (int)Character.DIRECTION.Back : 0);
        chara.Direction = (Character.DIRECTION)dir;

        _SetOptionZindex(anime, back ? Character.DIRECTION.Back : 0);

        PlayLoop(anime, false);
    }

    public void DebugStopSpriteAnime()
    {
        ___stopAnime = true;

        _Stop();
    }

    /// <summary>
    /// Stops playback and shows one frame of the named clip. It points both animeState and
    /// accessoryAnimeState at that clip, so accessory lookups such as GetFrameKey use it.
    /// </summary>
    public void DebugSetSpriteFrame(string name, int index)
    {
        ___stopAnime = true;

        DebugStopSpriteAnime();

        spriteAnime.SetFrame(name, index);

        animeState =spriteAnime.GetAnimation(name);
        accessoryAnimeState = animeState;
    }
    #endregion

    /// <summary>
    /// Lists every CharaAnime whose sprite name list contains the given name, sorted by enum value;
    /// the result is empty when none match.
    /// </summary>
    public CharaAnime[] DebugGetCharaAnimeFromSpriteAnime(string spriteAnimeName)
    {
        var matchedAnimes = new HashSet<CharaAnime>();
        foreach (var item in anime2names)
        {
            if(System.Array.IndexOf(item.Value, spriteAnimeName) == -1) continue;

            matchedAnimes.Add(item.Key);
        }

        var result = matchedAnimes.ToArray();
        System.Array.Sort(result);
        return result;
    }
    /// <summary>
    /// Returns the synced tool's sprite name for this frame when one resolves, otherwise the
    /// frame's own texture name.
    /// </summary>
    public static string GetAccessoryTargetSpriteName(exSpriteAnimClip clip, exSpriteAnimClip.FrameInfo frameInfo,
        Accessory.SpecificPartType type, Character chara)
    {
        string toolSpriteName;
        if (TryGetSpesificFrameInfo(clip, frameInfo, type, chara, out toolSpriteName))
        {
            return toolSpriteName;
        }

        return frameInfo.textureName;
    }

    /// <summary>
    /// Pairs an animation frame number with an action to run at that frame.
    /// </summary>
    public class CALLBACK_INFO
    {
        public int animeFrame;
        public System.Action action;
        public CALLBACK_INFO(int frame_, System.Action action_)
        {
            animeFrame = frame_;
            action = action_;
        }
    }


    /// <summary>
    /// A negative frameIndex means the frame currently shown: the first frame whose texture equals
    /// the character sprite's is used, and with no match the sprite's texture name is returned. A
    /// non-negative index indexes the frame list directly, so it must be below the clip's frame
    /// count.
    /// </summary>
    public string GetAccessoryTargetSpriteNameFromCurrentFrame(Accessory.SpecificPartType type, string spriteAnimeName, int frameIndex)
    {
        string result = sprite.textureName;

        var currentAnimeState = spriteAnime.GetAnimation(spriteAnimeName);
        var frameInfos = currentAnimeState.clip.frameInfos;

        if (frameIndex < 0)
        {
            for (frameIndex = 0; frameIndex < frameInfos.Count; frameIndex++)
            {
                if (frameInfos[frameIndex].textureName != result) continue;
                return GetAccessoryTargetSpriteName(currentAnimeState.clip, frameInfos[frameIndex], type, chara);
            }
        }
        else
        {
            return GetAccessoryTargetSpriteName(currentAnimeState.clip, frameInfos[frameIndex], type, chara);
        }

        return result;
    }

    /// <summary>
    /// Like GetFrameKey, but for any clip and frame. The atlas stays null when the clip is missing
    /// or the index is outside its frames, and the sprite name comes from
    /// GetAccessoryTargetSpriteNameFromCurrentFrame.
    /// </summary>
    public AccessoryTransform.FrameKey DebugGetFrameKey(Accessory.SpecificPartType partType, string spriteAnimeName, int frameIndex)
    {
        var key = new AccessoryTransform.FrameKey();

        var currentAnimeState = spriteAnime.GetAnimation(spriteAnimeName);

        List<exSpriteAnimClip.FrameInfo> frameInfos = null;
        exSpriteAnimClip.FrameInfo frameInfo = null;
        exAtlas atlas = null;

        if (currentAnimeState != null)
        {
            frameInfos = currentAnimeState.clip.frameInfos;
        }

        if (frameInfos != null)
        {
            if (frameIndex < 0 || frameIndex >= frameInfos.Count)
            {
                // フレーム外は同期しない
            }
            else
            {
                frameInfo = frameInfos[frameIndex];
            }
        }

        if (frameInfo != null)
        {
            atlas = frameInfo.atlas;
        }

        key.atlas = atlas;
        key.spriteName = GetAccessoryTargetSpriteNameFromCurrentFrame(partType, spriteAnimeName, frameIndex);
        key.turn = Character.IsLeft(Direction);

        return key;
    }

    /// <summary>
    /// Resolves the sprite a synced tool shows at the same frame as the parent clip. The sync table
    /// gives the tool name, and exactly one TOOL_ANIME_DEF must match that tool and the clip's
    /// variant. The tool must exist under chara with an exSpriteAnimation whose clip has as many
    /// frames as the parent's. toolSpriteName stays empty on every false return.
    /// </summary>
    public static bool TryGetSpesificFrameInfo(exSpriteAnimClip clip, exSpriteAnimClip.FrameInfo frameInfo,
        Accessory.SpecificPartType partType, Character chara, out string toolSpriteName)
    {
        toolSpriteName = string.Empty;

        var spriteAnimeName = clip.name;
        var key = new SyncSpecificPartKey();
        key.spriteAnimeName = spriteAnimeName;
        key.partType = partType;

        string targetObjectName;
        if (!m_SyncSpecificPartsTable.TryGetValue(key, out targetObjectName)) return false;

        var toolAnimeKey = GetCharaAnimeFromSpriteAnimeName(spriteAnimeName);
        List<TOOL_ANIME_DEF> toolAnimDef;
        // Clip names not found in anime2names map to CharaAnime.None, which then needs its own
        // entry here to continue.
        if (!anime2toolAnimeDef.TryGetValue(toolAnimeKey.Key, out toolAnimDef)) return false;
        var asset = toolAnimDef.Where(def => def.ToolName == targetObjectName && def.Type == toolAnimeKey.Value).ToArray();

        if (asset.Length == 0) return false;

        // Two or more definitions for the same tool and variant abort with NotSupportedException
        // rather than picking one.
        if (asset.Length > 1)
        {
            Debug.LogError("あるアニメのツールに複数のアニメが設定されています。エンジニアを呼んで下さい。");
            throw new System.NotSupportedException();
        }

        // ツールが存在するか?
        var toolTransform = chara.transform.Find(targetObjectName);
        if (toolTransform == null)
        {
            Debug.LogWarning(targetObjectName + "がcharacterの下に居ません");
            return false;
        }

        var spriteAnime = toolTransform.GetComponent<exSpriteAnimation>();
        if (spriteAnime == null)
        {
            Debug.LogWarning("exSpriteAnimationが" + targetObjectName + "にありません");
            return false;
        }

        var spriteAnimState = spriteAnime.GetAnimation(asset[0].AnimeName);

        // ツールのアニメのフレームインフォ数は親と同じか? 必須基本は違ったらエンジニアを読んで下さい
        if (clip.frameInfos.Count != spriteAnimState.clip.frameInfos.Count)
        {
            Debug.LogWarning("親オブジェクトのフレーム数とツールのアニメのフレーム数が一致していません."+asset[0].AnimeName);
            return false;
        }


        // 親のフレームインフォの探索
        int index;
        // Locates frameInfo in the parent clip with ==. For example, a match at index 3 returns
        // the texture of the tool clip's frame 3.
        for (index = 0; index < clip.frameInfos.Count; ++index)
        {
            if (clip.frameInfos[index] == frameInfo) break;
        }

        // index reaches Count only when no frame matched.
        if (clip.frameInfos.Count == index) return false;

        // フレームインフォがaccessoryの探しているスプライトであればtoolsのスプライトで返却する
        toolSpriteName = spriteAnimState.clip.frameInfos[index].textureName;

        return true;
    }

    /// <summary>
    /// Scans anime2names and returns the first entry containing the name. A one-name entry yields
    /// Both, and a two-name entry yields Front for the first name and Back for the second. Entries
    /// of other lengths are skipped, and no match yields None with Both.
    /// </summary>
    public static KeyValuePair<CharaAnime, ToolAnimeType> GetCharaAnimeFromSpriteAnimeName(string spriteAnimeName)
    {
        foreach (var anime2namePair in anime2names)
        {
            var anim = anime2namePair.Key;
            var animeList = anime2namePair.Value;
            if (animeList.Length == 1)
            {
                if (animeList[0] == spriteAnimeName)
                {
                    return new KeyValuePair<CharaAnime, ToolAnimeType>(anim, ToolAnimeType.Both);
                }
            }
            else if (animeList.Length == 2)
            {
                if (animeList[0] == spriteAnimeName)
                {
                    return new KeyValuePair<CharaAnime, ToolAnimeType>(anim, ToolAnimeType.Front);
                }
                else if (animeList[1] == spriteAnimeName)
                {
                    return new KeyValuePair<CharaAnime, ToolAnimeType>(anim, ToolAnimeType.Back);
                }
            }
        }
        return new KeyValuePair<CharaAnime, ToolAnimeType>(CharaAnime.None, ToolAnimeType.Both);
    }


    public void SetCustomerMabuta(Color color)
    {
        mabutaColor = color;
    }

    /// <summary>
    /// Builds the pool on first request from the prefab child of that name. A missing child stores
    /// null, so later calls skip the search and still return null.
    /// </summary>
    static ChildObjectCache _GetCache(string name)
    {
        ChildObjectCache cache;
        if (!s_ChildObjectCache.TryGetValue(name, out cache))
        {
            var characterObject = CatController.sInstance.characterPrefab;
            var child = characterObject.transform.FindChild(name);
            if (child) cache = new ChildObjectCache(child.gameObject);
            s_ChildObjectCache[name] = cache;
        }
        return cache;
    }

    /// <summary>
    /// Tracked active child and its exSprite, which is null when the object has none.
    /// </summary>
    class ChildObject
    {
        public GameObject gameObject;
        public exSprite sprite;
    }

    /// <summary>
    /// Blocks or unblocks future AcquireChildObject calls for this name; objects already acquired
    /// are left as they are.
    /// </summary>
    public void SetActiveChildObject(string name, bool actived)
    {
        if (!actived)
        {
            m_DisableChildObject.Add(name);
        }
        else
        {
            m_DisableChildObject.Remove(name);
        }
    }

    /// <summary>
    /// Returns null when child creation is off, the name is blocked, or the prefab has no such
    /// child. Otherwise it parents a pooled clone to this character and restores the template's
    /// transform and enabled flags. It copies this object's layer, tints the sprite, and tracks the
    /// clone under its name, replacing any earlier entry.
    /// </summary>
    public GameObject AcquireChildObject(string name, bool actived = true)
    {
        if (noCreatedChildObject || m_DisableChildObject.Contains(name)) return null;

        var cache = _GetCache(name);
        if (cache == null) return null;

        var obj = cache.Acquire();

        var trans = obj.transform;
        trans.parent = transform;
        trans.localPosition = cache.localPosition;
        trans.localRotation = cache.localRotation;
        trans.localScale = cache.localScale;

        var myLayer = gameObject.layer;
        if (obj.layer != myLayer) obj.layer = myLayer;

        var renderer = obj.GetComponent<Renderer>();

        if (renderer && renderer.enabled != cache.rendererEnabled)
        {
            renderer.enabled = cache.rendererEnabled;
        }


        var childSprite = obj.GetComponent<exSprite>();
        if (childSprite)
        {

            if (childSprite.enabled != cache.spriteEnabled)
            {
                childSprite.enabled = cache.spriteEnabled;
            }
            Color32 color;
            // Color priority: the fixedColorObjects entry for the name, then the HandMask or
            // HandFrontRight colors, then the character color.
            if (!fixedColorObjects.TryGetValue(name, out color))
            {
                if (name == "HandMask")
                {
                    color = handMaskColor;
                }
                else if (name == "HandFrontRight")
                {
                    color = handFrontRightColor;
                }
                else
                {
                    color = (Color32)chara.charaColor;
                }
            }
            // The sprite is committed only when its color actually changed.
            if (childSprite.color != color)
            {
                childSprite.color = color;
                childSprite.Commit();
            }
        }

        // With actived false the clone keeps whatever active state the pool left it in; released
        // clones are inactive.
        if (actived) obj.SetActive(true);

        m_ActiveChildObject[obj.name] = new ChildObject { gameObject = obj, sprite = childSprite};

        return obj;
    }

    public void ReleaseChildObject(GameObject childObject)
    {
        // Deactivates the object, stops tracking it and pools it by name; if that name has no
        // pool, it is destroyed instead.
        if (childObject == null) return;

        childObject.SetActive(false);

        var name = childObject.name;
        m_ActiveChildObject.Remove(name);

        var cache = _GetCache(name);
        if (cache != null)
        {
            cache.Release(childObject);
        }
        else
        {
            GameObject.Destroy(childObject);
        }
    }

    /// <summary>
    /// Shows or hides every tracked child without releasing any, so all stay in
    /// m_ActiveChildObject.
    /// </summary>
    public void ActiveChildObject(bool act)
    {
        for (int i=0; i<m_ActiveChildObject.Count ; i++)
        {
            var child = m_ActiveChildObject.ElementAt(i);

            if (child.Value != null)
            {
                child.Value.gameObject.SetActive(act);
            }
        }
    }

    #region Shrink Prefab

    /// <summary>
    /// Makes an inactive, unparented clone of the character with every tool object and the listed
    /// extra children removed.
    /// </summary>
    public static GameObject CreateShrinkPrefab(GameObject characterObject)
    {
        var instance = Instantiate(characterObject);
        instance.name = instance.name.Replace("(Clone)", string.Empty);
        instance.SetActive(false);
        instance.transform.parent = null;

        var character = instance.transform;

        var removeObjectNames = new HashSet<string>();

        // ツールのオブジェクト名を取る
        foreach (var defList in anime2toolAnimeDef.Values)
        {
            foreach (var def in defList)
            {
                removeObjectNames.Add(def.ToolName);
            }
        }

        // 個別に名前がない情報を足す
        removeObjectNames.Add("jidanda");
        removeObjectNames.Add("nail");
        removeObjectNames.Add("FishingRod");
        removeObjectNames.Add("mabuta");
        removeObjectNames.Add("Apron");

        // 個別リストは作ったので、子オブジェクトを走査する
        HashSet<GameObject> beRemoveObjects = new HashSet<GameObject>();
        // Only direct children are checked. Matches are collected first and destroyed afterwards,
        // so removal does not shift GetChild indices during the loop.
        for (int i = 0, iMax = character.childCount; i < iMax; i++)
        {
            var child = character.GetChild(i);
            var name = child.name;
            if (removeObjectNames.Contains(name))
            {
                beRemoveObjects.Add(child.gameObject);
            }
        }

        // 削除する
        foreach (var it in beRemoveObjects)
        {
            if (it != null)
            {
                // DestroyImmediate removes them at once, so the returned instance already lacks
                // them.
                DestroyImmediate(it);
            }
        }

        return instance;
    }

    #endregion
}
