/*
 * Decorates a two-level parade vehicle with front and back sprite hierarchies, mirroring and
 * swapping them per direction. While moving, it plays a horn at random intervals, calls
 * SetDoor(false) on its parent vehicle, lights its lamps and cycles its wheel frames. ClearBase
 * gathers the sprites that UpdateSprite rescales. UpdateBase drives everything else each frame
 * from IsMoving and moveTime.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パレード用2WAY便の装飾
/// </summary>
public class ParadeDoubleDecker : ParadeCarBase
{
    [SerializeField] GameObject m_frontObj;
    [SerializeField] GameObject m_backObj;
    /// <summary>
    /// Seconds each wheel frame stays visible while the wheel cycle runs.
    /// </summary>
    [SerializeField] float m_animeSec = 0.2f;
    [SerializeField] List<exSprite>  m_lights;
    [SerializeField] List<exSprite>  m_frontTireUp;
    [SerializeField] List<exSprite>  m_backTireUp;
    [SerializeField] List<exSprite>  m_frontTireDown;
    [SerializeField] List<exSprite>  m_backTireDown;

    float  m_animeTime  = 0.0f;
    /// <summary>
    /// One frame index shared by all four wheel lists and wrapped by m_frontTireUp's count, so that
    /// list must be non-empty; a list shorter than the current index shows none of its frames at
    /// that step.
    /// </summary>
    int     m_tireIdx   = 0;

    List<exSprite> m_frontSprites   = new List<exSprite>();
    List<exSprite> m_backSprites    = new List<exSprite>();

    static SoundManager.SE s_seNo = SoundManager.SE.CAR_HORN;

    float                 m_soundTimer;


    public override void ClearBase()
    {
        base.ClearBase();

        // Appends every exSprite under both roots, depth first, to the lists UpdateSprite scales.
        GetSprites(m_frontObj.transform, ref m_frontSprites);
        GetSprites(m_backObj.transform, ref m_backSprites);
    }

    //--------------------------------------------------------------------------------
    // Spriteリスト作成
    //--------------------------------------------------------------------------------
    void GetSprites(Transform _root, ref List<exSprite> _list)
    {
        exSprite sprite = _root.GetComponent<exSprite>();
        if (sprite != null)
        {
            _list.Add(sprite);
        }

        for (int i = 0; i < _root.childCount; ++i)
        {
            Transform child = _root.GetChild(i);
            GetSprites(child, ref _list);
        }
    }

    public override void RootSearchAction()
    {

        if (CheckRideChara() == false)
        {
            return;
        }
    }

	public override void UpdateSprite()
    {
        // Only the sign of x changes: -0.0315 for Right and BackRight, +0.0315 for Back, Left and
        // any other direction.
        Vector2 scale = new Vector2(0.0315f, 0.0315f);
        if ((nowDirection == Character.DIRECTION.Back)
            || (nowDirection == Character.DIRECTION.Left))
        {
            scale.x = Mathf.Abs(scale.x);
        }
        if ((nowDirection == Character.DIRECTION.BackRight)
            || (nowDirection == Character.DIRECTION.Right))
        {
            scale.x = -Mathf.Abs(scale.x);
        }

        foreach (exSprite sprite in m_frontSprites)
        {
            sprite.scale = scale;
        }
        foreach (exSprite sprite in m_backSprites)
        {
            sprite.scale = scale;
        }

        // Back directions show the back hierarchy, side directions the front one; any other
        // direction leaves visibility unchanged.
        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
        {
            m_frontObj.SetActive(false);
            m_backObj.SetActive(true);
        }
        else if (nowDirection == Character.DIRECTION.Left || nowDirection == Character.DIRECTION.Right)
        {
            m_frontObj.SetActive(true);
            m_backObj.SetActive(false);
        }
    }

    public override void UpdateCharaAnime(bool force = false)
    {
        // Sit2 while moving in any direction; when stopped, charaAnime is left as it was.
        if (IsMoving() == true)
        {
            if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
            {
                charaAnime = CharaAnime.Sit2;
            }
            else
            {
                charaAnime = CharaAnime.Sit2;
            }

        }

    }

    public override void UpdateBase()
    {
        if (IsMoving() == true)
        {

            // 走行音
            m_soundTimer -= Time.deltaTime;
            // The timer is zeroed while stopped, so the horn sounds on the first moving frame and
            // then every random 5 to 10 seconds.
            if (m_soundTimer <= 0.0f)
            {
                // 鳴らす
                EL_Singleton<SoundManager>.GetInstance().Play(s_seNo, -1);

                // 次を設定
                m_soundTimer = Random.Range(5.0f, 10.0f);
            }

            ((VehicleDoubleDecker)parentDeco).SetDoor(false);

            // Lamps are enabled on every moving frame, after parentDeco, which must be a
            // VehicleDoubleDecker or the cast throws, receives SetDoor(false).
            foreach (var item in m_lights)
                item.enabled = true;
            // Wheels cycle only while moveTime is below animeMax, after which the last frames
            // shown stay; leftover time carries over, so with 0.2 s a time of 0.25 fires a step
            // and keeps 0.05, and four frames show 0, 1, 2, 3, 0.
            if (moveTime < animeMax)
            {
                m_animeTime += Time.deltaTime;
                if (m_animeTime >= m_animeSec)
                {
                    m_animeTime -= m_animeSec;
                    for (int i = 0; i < m_frontTireUp.Count; i++)
                    {
                        m_frontTireUp[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_backTireUp.Count; i++)
                    {
                        m_backTireUp[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_frontTireDown.Count; i++)
                    {
                        m_frontTireDown[i].enabled = (i == m_tireIdx);
                    }
                    for (int i = 0; i < m_backTireDown.Count; i++)
                    {
                        m_backTireDown[i].enabled = (i == m_tireIdx);
                    }
                    m_tireIdx = (m_tireIdx + 1) % m_frontTireUp.Count;
                }
            }
        }
        else
        {
            // Stopped: lamps off and the horn timer zeroed.
            foreach (var item in m_lights)
                item.enabled = false;
            m_soundTimer = 0.0f;
        }
    }
}
