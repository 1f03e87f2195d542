/*
 * Floating text that, after SetParam, rises from a point, fades out and then destroys its own
 * object. Update drives Animate every frame from elapsed time, and the whole run lasts about three
 * seconds.
 */
using UnityEngine;

/// <summary>
/// 単品テキスト
/// </summary>
public class UICautionText : MonoBehaviour
{
    public TextMeshHelper m_TextMeshHelper;

    // アニメーションの経過割合
    private float m_DeltaTime = 0f;
    // 初期位置
    Vector3 m_FirstPos = new Vector3(0f, 0f, -40f);

    // 終了位置
    Vector3 m_LastPos = new Vector3(0f, 3f, -40f);

    void Start()
    {
        m_TextMeshHelper = GetComponent<TextMeshHelper>();
    }

    void Update()
    {
        Animate();
    }
    public void SetParam(string text, Color color, Vector3 pos)
    {
        m_TextMeshHelper.Color = color;
        m_TextMeshHelper.SetText(text);
        m_FirstPos = pos + new Vector3(0, 0, -100);
        transform.position = m_FirstPos;
        // The rise distance is 100 units times the object's x scale. The z offset of -100 is
        // applied to both the start and end positions.
        m_LastPos = new Vector3(m_FirstPos.x, m_FirstPos.y + 100f * transform.localScale.x, m_FirstPos.z);
    }
    // テキストを非表示にするアニメーション
    void Animate()
    {
        // Progress gains one third per second, so it reaches 1 after about three seconds. Fading
        // begins at 0.7 (about 2.1 s), and alpha reaches 0 at 0.9.
        m_DeltaTime += Time.deltaTime / 3f;
        transform.position = Vector3.Lerp(m_FirstPos,m_LastPos,m_DeltaTime);
        
        if (m_DeltaTime > 0.7f)
        {
            float alpha = 1 - ((m_DeltaTime - 0.7f) / 0.2f);
            m_TextMeshHelper.SetAlpha(alpha);
        }
        if (m_DeltaTime > 1f)
        {
            Destroy(this.gameObject);
        }
    }
}
