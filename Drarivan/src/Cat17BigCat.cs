/*
 * Lets characters take entry points on a large cat decoration, each with its own route and action
 * type, and plays the tail animation on request. IsUsable claims the first free entry point near
 * the character, records its bit in m_Used and the character in m_CharaList, and Finish releases
 * both. A change of position, a turn, or any frame where the object is not fixed clears every
 * claim and stops the tail.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Cat17BigCat : DecopartsManager
{
    #region 定数

    public enum ActionType
    {
        RIDE,
        SLEEP,
        TAIL,
        NUM
    }

    #endregion

    #region データ構造


    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    };

    [Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    #endregion

    #region 変数

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    public Animation tailAnimation;

    private List<Character> m_CharaList = new List<Character>();

    private int   m_Used;
    private int   m_PrevUsed;

    private float m_WaitTime;
    private float m_WaitTimeMax;

    #endregion

    #region メソッド

    private void Clear() 
    {
        m_Used      = 0;
        m_PrevUsed  = 0;
        m_WaitTime  = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_CharaList.Clear();

        if (tailAnimation != null) 
        {
            // Resetting the rotation and stopping the clip returns the tail to rest.
            tailAnimation.transform.rotation = Quaternion.identity;
            tailAnimation.Stop("CAT17BIGCAT_Tail");
        }

    }

    /// <summary>
    /// 指定した座標にキャラがいるか?
    /// </summary>
    public bool IsActive(int index)
    {
        // True when entry index's bit is set in m_Used.
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
	#endregion

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}
    #region ロジック

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;

        if (m_CharaList.Contains(chara)) 
        {
            m_CharaList.Remove(chara);
        }
    }

    /// <summary>
    /// キャラが利用可能かどうか調べる
    /// </summary>
    /// <param name="chara">調べるキャラ</param>
    /// <returns>利用可能だった時、返す値</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 charaPos = chara.transform.localPosition;
        Vector3 localPos = transform.localPosition;       // 自オブジェクトから見た位置に直す
        Vector3 charaLocalPos  = charaPos - localPos;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            int index = i;

            Vector3 entryLocalPos = RevisionTurn(entryPoints[index]);
            int flag              = 1 << index;

            // 先約者がいる場合は利用できない
            if ((flag & m_Used) != 0) continue;

            var distanceV2    = (Vector2)(entryLocalPos - charaLocalPos);
            var sqrDistanceV2 = distanceV2.sqrMagnitude;
            // A far entry point is skipped and later entry points are still tried.
            // The distance check is in the XY plane only,
            // within 2 units.
            if (sqrDistanceV2 > 4.0f) continue;

            m_Used |= flag;

            var param           = new RoutineParam();
            // routeParam is indexed like entryPoints, with one route per entry point.
            param.actionType    = routeParam[index].type;
            param.index         = index;
            param.useFlag       = flag;
            // The distance check uses RevisionTurn, while the entry point handed out goes through
            // TransformPoint.
            param.entryPoint    = TransformPoint(entryPoints[index]);
            param.param         = routeParam[index];
            // A character is listed only once, even if it claims several points.
            if (!m_CharaList.Contains(chara)) m_CharaList.Add(chara);

            return CreateParam(CharacterState.Decoparts_Cat17BigCat, param);
        }

        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

		// Claims are dropped on every frame the object is not fixed.
		if (!objManager.IsFixed()) 
        {
            Clear();
            return;
        }
    }

    public void TailAnim()
    {
        if (tailAnimation != null) 
        {
            tailAnimation.Play("CAT17BIGCAT_Tail");
        }
    }
    #endregion
}
