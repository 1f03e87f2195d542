/*
 * A component for one cat costume part. It holds the part's category, selection rate and sex type,
 * which CatLooks reads when rolling an outfit. It also shows or hides the part and plays its
 * animation according to facing direction.
 */
using UnityEngine;

/// <summary>
/// ネココーデのパーツ用スクリプト
/// </summary>
public class CatOptionManager : MonoBehaviour
{
    // パーツに当てるアニメーション
    public exSpriteAnimation m_OptionAnimation;

    //すごい雑になるけど・・・
    //パーツの識別に必要です

    //識別のためイチゴ以外はすべてバンダナの後に表示すること
    public enum PartType { NONE = -1, HEAD, EYE, MOUTH, SPECIAL};
    public enum OptionParam { NONE = -1, FRONT, BACK, BOTH};

    public PartType m_OptionType;               // パーツタイプ
    public bool m_ViewSpecialFlag;              // 必ずトッピングのカスタムオーダーのフラグ
    public float m_PartRate;                    // 選択される確率
    /// <summary>
    /// 0 fits either sex. 1 and 2 are compared with the SexType rolled in CatLooks.
    /// </summary>
    public int m_PartSexType;                   // 性別ランダム時に指定するタイプ

    public string m_OptionName;                 // パーツ名の入力
    public OptionParam m_OptionParam;               // パラメーター

    /// <summary>
    /// FRONT or BOTH is visible from the front, and BACK or BOTH from the back. NONE is never
    /// visible.
    /// </summary>
    public bool GetVisibility(bool isFront)
    {
        if ( isFront )
        {
            switch ( m_OptionParam )
            {
                case OptionParam.FRONT:
                case OptionParam.BOTH:
                    return true;
                default:
                    return false;
            }
        }
        else
        {
            switch ( m_OptionParam )
            {
                case OptionParam.BACK:
                case OptionParam.BOTH:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// アニメーションをセットして、表示する。
    /// </summary>
    /// <param name="isFront">向き false:Back, true:Front</param>
    public void SetAnimation(bool isFront, string name)
    {
        if ( GetVisibility( isFront ) )
        {
            // For example, m_OptionName "HAT" with name "backwalk" plays "HAT_walk_Animation".
            var converted = ConvertName( name );
            string animationName = m_OptionName + "_"+ converted +"_Animation";
            if (m_OptionAnimation != null)
            {
                m_OptionAnimation.Play(animationName);
            }
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps back-facing motion names to their front counterparts so one animation set serves both
    /// directions. Any other name passes through unchanged.
    /// </summary>
    string ConvertName( string name ) {
        switch (name) {
            case "runBack":
                return "runFlont";
            case "backwalk":
                return "walk";
            case "waitback":
                return "waitflont";
            default:
                return name;
        }
    }
}
