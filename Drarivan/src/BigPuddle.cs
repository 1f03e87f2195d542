/*
 * A puddle decoration part where each entry gives a character a route from the entry through a
 * middle point to an action point, with a random stay between per-entry minimum and maximum times.
 * The `used` bitmask tracks occupied entries. IsUsable sets a bit and Finish clears it; when the
 * mask reaches zero, Finish stops every ripple sprite. RoutineParam carries the ripple prefab and
 * six turned ripple points, and the per-index sprite animations are started and stopped through
 * the public methods.
 */
using UnityEngine;

//-------------------------------------------------------------------
/// <summary>
/// デコパーツ　くつろぎの部屋　おおきい　水たまり
/// </summary>
public class BigPuddle : DecopartsManager
{
    public class RoutineParam //キャラクター初期化用
    {
        /// <summary>
        /// The entry index i that IsUsable chose for this character.
        /// </summary>
        public int index = 0;
        /// <summary>
        /// The single bit for that entry, to pass back to Finish.
        /// </summary>
        public int useFlag = 0;
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public float minActionTime;
        public float maxActionTime;
        public float colorAlphaSpeed; //キャラクターのカラーのアルファの変更スピード
        public GameObject ripple;
        public Vector3 ripplePoint;
        public Vector3 ripplePoint1;
        public Vector3 ripplePoint2;
        public Vector3 ripplePoint3;
        public Vector3 ripplePoint4;
        public Vector3 ripplePoint5;
    };

    //--------------------
    [SerializeField]
    private Vector3[] m_EntryPoint;
    [SerializeField]
    private Vector3[] m_MiddlePoint;
    [SerializeField]
    private Vector3[] m_ActionPoint;
    [SerializeField]
    private float[] m_MinActionTime;
    [SerializeField]
    private float[] m_MaxActionTime;
    [SerializeField]
    private float m_ColorAlphaSpeed = 0.5f;
    [SerializeField]
    private GameObject ripple = null;
    [SerializeField]
    private Vector3 ripplePoint;
    [SerializeField]
    private Vector3 ripplePoint1;
    [SerializeField]
    private Vector3 ripplePoint2;
    [SerializeField]
    private Vector3 ripplePoint3;
    [SerializeField]
    private Vector3 ripplePoint4;
    [SerializeField]
    private Vector3 ripplePoint5;

    private int used = 0;

    /// <summary>
    /// 入り口の数を返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoint);
    }

    /// <summary>
    /// 一か所でも入場口が使われていればtrueを返す
    /// </summary>
    public override bool IsBusy()
    {
        return (used != 0) ? true : false;
    }

    /// <summary>
    /// 使用する入場口がすべて使われていればtrueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        int busyFlag = (1 << m_EntryPoint.Length) - 1;
        // Exact comparison with the full mask. Bits are only ever set below m_EntryPoint.Length,
        // so this matches testing every bit.
        return (used == busyFlag) ? true : false;
    }

    /// <summary>
    /// 指定された入場口が使われているかどうかを返す
    /// </summary>
    /// <param name="entryPointIndex"></param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((used & (1 << entryPointIndex)) == 0) ? false : true;
    }

    /// <summary>
    /// アニメーションを再生しているかどうかの判定　デコパーツのインスタンス単位で行う
    /// コンテンツ・デコパーツで対応して下さい
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    //使用フラグを降ろす
    public void Finish(int useFlag)
    {
        // Clears only this user's bit. The ripple sprites stop only after the last user leaves.
        used &= ~useFlag;
        if (0 == used)
        {
            StopAllRippleAnimation();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    //-----------------------------------
    //使えるかどうか
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Exits before any per-entry work when every entry is taken.
        if (IsAllBusy())
        {
            return null;
        }
        Vector3 target = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < m_EntryPoint.Length; ++i)
        {
            int entryPointFlag = 1 << i;
            if ((entryPointFlag & used) != 0)
            {
                continue;
            }
            // Each iteration turns the whole array and takes element i. The middle-point,
            // action-point and time arrays are read at the same i, so they must be as long as
            // m_EntryPoint.
            Vector3 entryPoint = GetEntryPoints()[i];
            if ((entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The entry is claimed before the param is returned, so a later call skips it.
            used |= entryPointFlag;

            RoutineParam param = new RoutineParam();
            param.index = i;
            param.useFlag = entryPointFlag;
            param.entryPoint = entryPoint;
            param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
            param.actionPoint = RevisionTurn(m_ActionPoint[i]);
            param.minActionTime = m_MinActionTime[i];
            param.maxActionTime = m_MaxActionTime[i];
            param.colorAlphaSpeed = m_ColorAlphaSpeed;
            // The same prefab reference and the same six turned points are given to every entry.
            param.ripple = ripple;
            param.ripplePoint = RevisionTurn(ripplePoint);
            param.ripplePoint1 = RevisionTurn(ripplePoint1);
            param.ripplePoint2 = RevisionTurn(ripplePoint2);
            param.ripplePoint3 = RevisionTurn(ripplePoint3);
            param.ripplePoint4 = RevisionTurn(ripplePoint4);
            param.ripplePoint5 = RevisionTurn(ripplePoint5);

            return CreateParam(CharacterState.Decoparts_BigPuddle, param);
        }
        return null;
    }

    // 監督アニメーションが再生中かどうかを返す
    public bool IsAnimating()
    {
        // A destroyed part compares equal to null through Unity's overload, and it is reported as
        // animating, the same as a part with no Animation component.
        if (this == null)
        {
            return true;
        }

        Animation animation = this.GetComponent<Animation>();

        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

    // 水たまりアニメーションスタート
    [SerializeField]
    private System.Collections.Generic.List<exSpriteAnimation> m_RippleAnimations;

    /// <summary>
    /// The index must be within the list. Unlike StopAllRippleAnimation, the list itself is not
    /// null-checked here.
    /// </summary>
    public void PlayRippleAnimation(int index)
    {
        if (m_RippleAnimations[index] != null)
        {
            m_RippleAnimations[index].gameObject.SetActive(true);
            m_RippleAnimations[index].Play(m_RippleAnimations[index].defaultAnimation.name);
        }
    }
    public void StopRippleAnimation(int index)
    {
        if (m_RippleAnimations[index] != null)
        {
            m_RippleAnimations[index].Stop();
            m_RippleAnimations[index].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Called from Finish once no entry is in use. It stops and hides every sprite in the list.
    /// </summary>
    public void StopAllRippleAnimation()
    {
        if (m_RippleAnimations != null)
        {
            foreach (var item in m_RippleAnimations)
            {
                item.Stop();
                item.gameObject.SetActive(false);
            }
        }
    }
}
