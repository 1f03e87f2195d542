/*
 * Holds the state of a Unity component that drives a character's sprite animations, including the
 * current and previous animation, repeat and frame counters, shadow, eyelid and tool sprites, and
 * lookup tables for option animations, callbacks and child objects. Only fields are declared here,
 * so how they are read and written is not shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// キャラクター用のアニメーションを管理するコンポーネント
/// </summary>
public partial class CharacterAnimeManager : MonoBehaviour
{
    private const int WalkToEyeWalkPersent = 20;
    private const int GLAD_SE_BEGIN = 0;
    private const int GLAD_SE_END = 5;

    [SerializeField] TargetCameraType targetCameraType;

    /// <summary>
    /// cached exSpriteAnimation instance.
    /// initializeが呼ばれた後はnullにならない。
    /// </summary>
    exSpriteAnimation spriteAnime = null;
    private Character.DIRECTION beforeDirection = Character.DIRECTION.Right;
    exSprite sprite = null;
    Character chara = null;
    CharacterAccessoryManager accessoryManager = null;
    CharacterLayer characterLayer = null;
    int beforeAnimeFrame = -1;
    int beforeFrameCount = -1;
    int animeRepeat = -1;
    /// <summary>
    /// Unlike the private animeRepeat above, this field is serialized, so it can be set from the
    /// Inspector.
    /// </summary>
    [SerializeField] private int _animeRepeat = -1;

    CharaAnime nowAnime = CharaAnime.None;
    exSpriteAnimState animeState = null;
    exSpriteAnimState accessoryAnimeState = null;
    Action onPlayCompleted = null;
    bool m_CustomerFlag = false;
    bool m_BreakEye = true; // false: Walk never turns into EyeWalk
    CharaAnime prevAnime;
    Dictionary<string, CharaAnimeOptionParam.InnerClass> m_CacheCharaAnimeOptionParam2 = new Dictionary<string, CharaAnimeOptionParam.InnerClass>(); // キャラクターアニメ名を元に検索する為のキーテーブル

    [SerializeField] private bool skipShadow = false;

    /// <summary>child オブジェクトの生成をしない</summary>
    [SerializeField] private bool noCreatedChildObject = false;

    exSprite nail = null;

    ParticleEmitter jidandaParticle = null;

    /// <summary>
    /// 影画像に対応
    /// </summary>
    [SerializeField] public GameObject shadow = null;
    exSprite shadowSprite = null;

    /// <summary>
    /// 目蓋制御用
    /// </summary>
    exSprite mabuta;
    /// <summary>
    /// Being nullable, this can hold no color at all, which is different from holding any actual
    /// Color value.
    /// </summary>
    Color? mabutaColor = null;

    private List<exSpriteAnimation> playingToolAnime = new List<exSpriteAnimation>();

    [SerializeField] CharaAnime _currentAnime = CharaAnime.None;

    bool ___stopAnime = false;


    /// <summary>
    /// Static, so all instances of this component share one table.
    /// </summary>
    static Dictionary<string, int> eas;

    /// <summary>
    /// animテーブル
    /// </summary>
    private Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>> optionAnimeTable = new Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>>(CharaAnimeComparer.Default);

    private Dictionary<exSpriteAnimation, List<CharaAnime>> obj2optionAnime = new Dictionary<exSpriteAnimation, List<CharaAnime>>();

    private Dictionary<string, Color> toolColorSpecific = new Dictionary<string, Color>();

    /// <summary>
    /// コールバック テーブル
    /// </summary>
    Dictionary<int, Action> callbackTable = new Dictionary<int, Action>();

    /// <summary>
    /// 動的に変化するスプライトを取得する為のキャッシュ
    /// </summary>
    Dictionary<SyncSpecificPartKey, exSprite> m_CacheSyncSpecificSprite = new Dictionary<SyncSpecificPartKey, exSprite>(new SyncSpecificPartKeyComparer());

    /// <summary>
    /// Without NonSerialized, Unity would serialize these public fields; with it, each instance
    /// starts at white and nothing is saved.
    /// </summary>
    [System.NonSerialized] public Color handMaskColor = Color.white;
    [System.NonSerialized] public Color handFrontRightColor = Color.white;

    /// <summary>
    /// The 7 is only an initial capacity, and the dictionary still grows beyond it.
    /// </summary>
    Dictionary<string, CharacterAnimeManager.ChildObject> m_ActiveChildObject = new Dictionary<string, CharacterAnimeManager.ChildObject>(7);
    HashSet<string> m_DisableChildObject = new HashSet<string>();
}
