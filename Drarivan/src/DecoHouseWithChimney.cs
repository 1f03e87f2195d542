/*
 * A DecoHouse variant with two seats. IsUsable admits a nearby character up to the entering limit,
 * hands it the first free seat and marks that seat taken in m_IsSitting. Finish(sitIndex) runs the
 * base Finish and then frees that seat. The lit window shows only while someone has entered but is
 * not seated.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief　HOUSEマネージャ
 * 煙突から出る用の家
 * 席が二つで座るのが可能
 */
public class DecoHouseWithChimney : DecoHouse {

	[SerializeField]
	private SitParams[] m_SitParams;

  /// <summary>
  /// One flag per seat. m_SitParams must hold at least two entries, since both indexes are read.
  /// </summary>
  private List<bool> m_IsSitting = new List<bool>() { false, false };

  /**
	 * @brief 終了処理
	 * @param sitIndex 座る家具のインデックス
	 * キャラクターの行動が終了したときによばれます
	 */
  public void Finish(int sitIndex)
  {
		Finish();
		// -1 means no seat was given, so no flag is cleared.
		if (sitIndex != -1)
		{
			m_IsSitting[sitIndex] = false;
		}
  }

  protected override Param IsUsable(Character chara) {
    // Rejects the character when the house is full or the character is farther than the entry
    // limit. An m_MaxEnteringCount of zero or less admits nobody.
    if ( IsAllBusy() ) return null;
    Vector3 charPos = chara.transform.localPosition - this.transform.localPosition;
    Vector3 entryPoint = RevisionTurn(m_EntryPoint);
    if ( 0 < m_MaxEnteringCount ) {
      if ((entryPoint - charPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
        return null;
      }

      ++m_EnteringCount;
      //キャラクターに座らせる 
      RoutineParam param = new RoutineParam();

      param.entryPoint = entryPoint;
      param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
      param.stayPoint = RevisionTurn(m_StayPoint);
      param.thresholdPointReachTime = m_ThresholdPointReachTime;
      param.stayPointReachTime = m_StayPointReachTime;
      param.stayAnimTime = m_StayAnimTime;
      param.minStayCount = m_MinStayCount;
      param.maxStayCount = m_MaxStayCount;

      // If both seats are taken, sitIndex stays -1 and isStayMode keeps its default of false, so
      // the character enters without sitting.
      param.sitIndex = -1;              //座るインデックス
      if (!m_IsSitting[0])
      {
        int index = 0;
        param.isStayMode = true;
        param.sitIndex = index;
        param.sitPoint = RevisionTurn(m_SitParams[index].point);
        param.sitRotatePoint = RevisionTurn(m_SitParams[index].rotatePoint);
        param.sitLandPoint = RevisionTurn(m_SitParams[index].landPoint);
        param.minSitTime = m_SitParams[index].minTime;
        param.maxSitTime = m_SitParams[index].maxTime;
        m_IsSitting[index] = true;
      }
      else if (!m_IsSitting[1])
      {
        int index = 1;
        param.isStayMode = true;
        param.sitIndex = index;
        param.sitPoint = RevisionTurn(m_SitParams[index].point);
        param.sitRotatePoint = RevisionTurn(m_SitParams[index].rotatePoint);
        param.sitLandPoint = RevisionTurn(m_SitParams[index].landPoint);
        param.minSitTime = m_SitParams[index].minTime;
        param.maxSitTime = m_SitParams[index].maxTime;
        m_IsSitting[index] = true;
      }
      return CreateParam(CharacterState.Decoparts_DecoHouse, param);
    }
    return null;
  }

  public override void PlayAnimation() {
    //アニメ再生じゃなくて移動処理使用
  }

  /**
	 * @brief ライトアップ/ライトダウン
	 */
  public override void ToggleLightUp()
  {
    if (m_LightUpWindow == null || m_LightDownWindow == null) return;
		int sitCount = 0;
		if (m_IsSitting[0])
		{
			sitCount++;
		}
		if (m_IsSitting[1])
		{
			sitCount++;
		}
    // The window is lit only when entrants outnumber seated characters: 2 entered with 1 seated
    // gives 1 and lights it, while 1 entered with 1 seated gives 0 and darkens it.
    if (0 < m_EnteringCount - sitCount )
    {
      m_LightUpWindow.SetActive(true);
      m_LightDownWindow.SetActive(false);
    }
    else
    {
      m_LightUpWindow.SetActive(false);
      m_LightDownWindow.SetActive(true);
    }
  }

  /**
   * @brief 座るパラメーターのクラス
   */
  [System.Serializable]
  public class SitParams
  {
    public Vector3 landPoint;
    public Vector3 rotatePoint;
    public Vector3 point;
    public float minTime;
    public float maxTime;
  }

	/**
	 * @brief ルーチンパラメータクラス
	 * キャラクターの詳細情報
	 */
	public class RoutineParam : DecoHouse.RoutineParam
	{
		// trueで止まる false で移動
		public bool isStayMode;
		public int sitIndex;                  //座る位置のインデックス(-1:座れない)
		public Vector3 sitPoint;    //座る位置
		public Vector3 sitRotatePoint;        //座る位置のカメラ角度
		public Vector3 sitLandPoint;    //座る場所から降りる位置
		public float minSitTime;               //座っている時間
		public float maxSitTime;               //座っている時間
	}
}
