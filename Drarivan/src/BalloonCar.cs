/*
 * A parade car that bobs up and down while it moves, and that mirrors, swaps and shows front or
 * back sprite sets by the way it faces. ClearBase fills the two sprite lists from the front and
 * back roots, and UpdateSprite then uses those lists to set scale, so ClearBase has to run first.
 * UpdateBase turns a timer into a cosine offset while the car moves and rewinds the timer when it
 * stops.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バルーンカー
/// </summary>
public class BalloonCar : ParadeCarBase
{
    [SerializeField]
    private GameObject m_frontObj;
    [SerializeField]
    private GameObject m_backObj;

    // 振りタイマー
    private float m_moveTimer = 0.0f;

    // 表示用
    private List<exSprite> m_frontSprites = new List<exSprite>();
    private List<exSprite> m_backSprites = new List<exSprite>();

    public override void ClearBase()
    {
        base.ClearBase();

        SetAnimeTime(2.0f);

        // Each list gets every exSprite under its root, including the root itself, and
        // UpdateSprite rescales only what is in these lists.
        GetSprites(m_frontObj.transform,ref m_frontSprites);
        GetSprites(m_backObj.transform, ref m_backSprites);
    }

    /// <summary>
    /// Depth-first walk: the node's own exSprite is added first, then each child is recursed into
    /// in index order, so a parent always comes before its children.
    /// </summary>
    private void GetSprites(Transform _root , ref List<exSprite> _list)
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

    /// <summary>
    /// キャラクターと当たり判定
    /// </summary>
    public override void RootSearchAction()
    {
        if (CheckRideChara() == false)
        {
            return;
        }
    }

    /// <summary>
    /// 運転手の画像を切り替え
    /// </summary>
    public override void UpdateSprite()
    {
        bool bInverse = false;
        // Both lists share one scale, and the sign of x mirrors them: Right and BackRight give x =
        // -0.0315, Back and Front give +0.0315, and any other direction keeps +0.0315 with
        // bInverse false.
        Vector2 vDefaultScale = new Vector2(0.0315f, 0.0315f);
        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Front)
        {
            vDefaultScale.x = Mathf.Abs(vDefaultScale.x);
            bInverse = false;
        }
        if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right)
        {
            vDefaultScale.x = -Mathf.Abs(vDefaultScale.x);
            bInverse = true;
        }

        foreach (exSprite temp in m_frontSprites)
        {
            temp.scale = vDefaultScale;
        }
        foreach (exSprite temp in m_backSprites)
        {
            temp.scale = vDefaultScale;
        }

        Vector3 vDefaultPos = m_frontObj.transform.localPosition;
        // Mirrors the root across the car by sign only, for example x 0.5 becomes -0.5 when
        // inverted; Abs means repeated calls give the same result rather than flipping back and
        // forth.
        m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(vDefaultPos.x) * (bInverse == false ? 1 : -1), vDefaultPos.y, vDefaultPos.z);
        vDefaultPos = m_backObj.transform.localPosition;
        m_backObj.transform.localPosition = new Vector3(Mathf.Abs(vDefaultPos.x) * (bInverse == false ? 1 : -1), vDefaultPos.y, vDefaultPos.z);


        // Back-facing directions show only the back root and Front or Right show only the front
        // root; any other direction leaves visibility as it was.
        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
        {
            m_frontObj.SetActive(false);
            m_backObj.SetActive(true);
        }
        else if (nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right)
        {
            m_frontObj.SetActive(true);
            m_backObj.SetActive(false);
        }
        
    }
    
    /// <summary>
    /// アニメーションの更新
    /// </summary>
    /// <param name="force"></param>
    public override void UpdateCharaAnime(bool force = false)
    {
        // Both branches set Sit2, so every direction gets Sit2 while moving; when the car is
        // stopped charaAnime is left unchanged.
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

    /// <summary>
    /// 移動オフセット
    /// </summary>
    public override void UpdateBase()
    {
        // 移動量
        if (IsMoving() == true)
        {
            // 振り
            m_moveOffset = new Vector3(0.0f, Mathf.Cos(m_moveTimer) * 0.1f, 0.0f);
            // Adds 2π per second, so one bob lasts 1 second with amplitude 0.1: offset is 0.1 at
            // timer 0 and 0 a quarter-second later.
            m_moveTimer += Time.deltaTime * Mathf.PI * 2.0f;
            // Wrapping keeps the timer within [0, 2π), so it never grows without end over long
            // runs.
            if (m_moveTimer >= Mathf.PI * 2.0f)
            {
                m_moveTimer -= Mathf.PI * 2.0f;
            }
        }
        else
        {
            // After the reset, the next move starts at the top of the bob (cos 0 gives 0.1).
            m_moveTimer = 0.0f;
        }
    }

}
