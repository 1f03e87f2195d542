/*
 * Moves an item icon in a curved path from its start local position up to a random height of
 * 100–200 above the origin, then hides it, plays a sound and destroys it. The static Instantiate
 * clones a prefab and sets the icon sprite before Start runs. Update advances either a short drift
 * phase or the main flight, depending on m_WaitAnimationFlag.
 */
using UnityEngine;

public class OrderItemAddAnimation : MonoBehaviour {

    public ItemList     m_GrowItem;
    float               m_DeltaTime;
    float               m_AddTime;
    float               m_AddTimeLimit;
    Vector3             m_UIItemFirstPos;
    public Vector3      m_UICropGoalPos;
    bool                m_DisableFlag;
    float               m_RandomY;
    bool                m_WaitAnimationFlag;
    float               m_AddTime_W;

    //-------------------------------------------
    public static OrderItemAddAnimation Instantiate(OrderItemAddAnimation prefab, ItemList item)
    {
        // GameObject.Instantiate is used explicitly, because this static method's own name hides
        // the inherited Instantiate.
        OrderItemAddAnimation instance = GameObject.Instantiate(prefab);

        var sprite = instance.GetComponent<ItemIconSprite>();
        sprite.SetSprite(item);

        return instance;
    }
    //-------------------------------------------
    void Start()
	{
        var sprite = GetComponent<exSprite>();
        sprite.scale = new Vector2(2.0f, 2.0f);

        m_UIItemFirstPos = transform.localPosition;

        m_RandomY = UnityEngine.Random.Range(100f, 200f);

        m_UICropGoalPos = new Vector3(0, m_RandomY, 0);
        // The extra step starts at 0.001 and, once progress passes 0.1, grows ×1.3 per frame up to
        // 0.02; 0.001·1.3¹² ≈ 0.023, so it reaches the cap on the twelfth growth frame.
        m_AddTime = 0.001f;
        m_AddTimeLimit = 0.02f;

        m_WaitAnimationFlag = false;
        m_AddTime_W = 0.05f;
    }
    //-------------------------------------------
    void Update()
    {
        if(m_WaitAnimationFlag == true)
        {
            WaitAnimation();
        }
        else {
            ItemAnimation();
        }
    }
    //-------------------------------------------
    public void WaitAnimation()
    {
        m_DeltaTime += m_AddTime_W;
        // Steps 0.05 per frame, so the icon drifts 20 left and 5 down over 20 frames, and that
        // point becomes the new start of the flight.
        transform.localPosition = Vector3.Slerp(m_UIItemFirstPos, new Vector3(m_UIItemFirstPos.x - 20, m_UIItemFirstPos.y - 5, m_UIItemFirstPos.z), m_DeltaTime);
        if (m_DeltaTime >= 1.0f)
        {
            m_DeltaTime = 0f;
            m_WaitAnimationFlag = false;
            m_UIItemFirstPos = transform.localPosition;
        }
    }
    //-------------------------------------------
    public void ItemAnimation()
    {
        if(m_DeltaTime > 0.1f)
        {
            m_AddTime *= 1.3f;
        }

        if (m_AddTime > m_AddTimeLimit)
        {
            m_AddTime = m_AddTimeLimit;
        }

        m_DeltaTime += Time.deltaTime + m_AddTime;

        // The start takes its z from the goal, so only x and y move. Slerp clamps progress, so the
        // icon stays at the goal once progress passes 1.
        transform.localPosition = Vector3.Slerp(new Vector3(m_UIItemFirstPos.x, m_UIItemFirstPos.y, m_UICropGoalPos.z), m_UICropGoalPos, m_DeltaTime);

        // The flag limits this to one run; the icon is cleared at once, because Destroy takes
        // effect only at the end of the frame.
        if (m_DeltaTime > 1.0f && m_DisableFlag == false)
        {
            m_DisableFlag = true;
            GetComponent<exSprite>().color = Color.clear;
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BasketTap, -1);
            m_DeltaTime = 0;
            DestroyThis();
        }

    }

    //-------------------------------------------
    void DestroyThis()
    {
        Destroy(gameObject);
    }
}
