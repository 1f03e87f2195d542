/*
 * Lets characters claim one of several entry points on this object and receive entry, move and end
 * positions for the Decoparts_Xmas16Snowman state. IsUsable sets the claimed entry's bit in
 * m_Used, and Finish clears it by index. ChangeFacial spawns smoke, then after a short delay
 * toggles which of two child objects is shown. Clear resets claims on Awake and on position or
 * turn change, but it leaves the shown object as it is.
 */
using UnityEngine;
using System.Collections;

/*
    デコパーツ　雪だるま
*/
public class Xmas16Snowman : DecopartsManager
{
    /// <summary>
    /// Cast to GameObject after Instantiate, so a non-GameObject asset here throws
    /// InvalidCastException.
    /// </summary>
    [SerializeField] private Object m_smokeParticlePrefab;

    [SerializeField] private Vector3[] m_entryPoints;		//! 入口座標
    /// <summary>
    /// Indexed with the same index as m_entryPoints, so this and m_endPoints need at least as many
    /// elements.
    /// </summary>
    [SerializeField] private Vector3[] m_movePoints;		//! 移動地点
    [SerializeField] private Vector3[] m_endPoints;		//! 消えたあとの移動地点

    [SerializeField] private GameObject m_normalWear;
    [SerializeField] private GameObject m_smileWear;

    private int     m_Used;
    private int     m_PrevUsed;
    private float   m_WaitTime;
    private float   m_WaitTimeMax;

    private bool m_isWearChange = false;

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    //! 現在の検索を初期化する
    void Clear()
    {
        m_Used			= 0;
        m_PrevUsed		= 0;
        m_WaitTime		= 0.0f;
        m_WaitTimeMax	= 0.0f;
    }

    //! 入口位置の取得
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }
    
    protected override void OnChangePosition()
    {
        Clear();
    }
    
    protected override void OnChangeTurn()
    {
        Clear();
    }
    
    //! 行動終了
    public void Finish(int index)
    {
        // Masking with 31 keeps the shift in 0 to 31 explicitly, matching how C# treats int shift
        // counts.
        m_Used &= ~(1 << (index & 31));
    }

    public void ChangeFacial()
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject particleObj = (GameObject)Instantiate(m_smokeParticlePrefab);
            // Three puffs stacked above this object at heights 6, 4.25 and 2.5, each offset -0.08
            // in z.
            particleObj.transform.position = transform.position + new Vector3(0f,6f-i*1.75f, -0.08f);
        }
        StartCoroutine(OnChangeWear());
    }

    private IEnumerator OnChangeWear()
    {
        // The swap waits 0.3 s so it happens after the smoke appears rather than at the same
        // moment.
        yield return new WaitForSeconds(0.3f);
        // Toggles on each call: the first call shows the smile object, the second goes back to
        // normal.
        m_isWearChange = ! m_isWearChange;
        m_normalWear.SetActive(! m_isWearChange);
        m_smileWear.SetActive(m_isWearChange);
    }
    //! 使用可能かどうかを判定して、使用可能であれば何かしら値を返します
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //! 入口判定
        for(int i = 0 ; i < m_entryPoints.Length ; ++ i)
        {
            var index		= i;
            var entPoint	= RevisionTurn(m_entryPoints[index]);				//! 入口地点
            var chaPos		= chara.transform.localPosition - transform.localPosition;	//! キャラの位置
            
            if((1 << index & m_Used) != 0)
            {
                continue;
            }

            //! 範囲判定
            var range = (entPoint - chaPos).x * (entPoint - chaPos).x + (entPoint - chaPos).y * (entPoint - chaPos).y;
            if(range > 0.3f)
            {
                continue;
            }
            
            //! 初期設定
            m_Used |= 1 << index;
            
            //! 行動パラメータ
            RoutineParam ret	= new RoutineParam();
            ret.index			= index;
            // All three points are built from raw stored values, not the turn-corrected entPoint
            // used in the range test.
            ret.entryPoint      = TransformPoint(m_entryPoints[index]);
            ret.movePoint       = TransformPoint(m_movePoints[index]);
            ret.endPoint        = TransformPoint(m_endPoints[index]);

            return CreateParam(CharacterState.Decoparts_Xmas16Snowman, ret);
        }
        
        return null;
    }
    
    protected override void Update()
    {
        base.Update();
    }
    
    //! 行動パラメータ
    public class RoutineParam
    {
        public Vector3      entryPoint;						//! 入口地点
        public Vector3      movePoint;						//! 滑らかに走る地点
        public Vector3      endPoint;

        public int          index;							//! 入口ポイント
    }
}
