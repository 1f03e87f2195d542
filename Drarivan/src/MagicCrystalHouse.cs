/*
 * Cycles three groups of sprites through the three serialized colours. Awake builds a table whose
 * rows are rotations of those colours. Update advances a timer, steps every colour index once per
 * COLOR_TIMER seconds, and blends each group from its previous table entry to its next. Because
 * each group reads a different row, the top, middle and bottom groups show different colours at
 * the same moment.
 */
using UnityEngine;

public class MagicCrystalHouse : DecoHouse {
    static readonly Color COLOR_1 = new Color(0.2705882f, 0.6156863f, 1.0f);
    static readonly Color COLOR_2 = new Color(0.4078431f, 0.9960784f, 1.0f);
    static readonly Color COLOR_3 = new Color(0.9960784f, 0.6313726f, 1.0f);

    [SerializeField]
    private float COLOR_TIMER = 2f;

    [SerializeField]
    private exSprite[] m_topSprites;
    [SerializeField]
    private exSprite[] m_middleSprites;
    [SerializeField]
    private exSprite[] m_bottomSprites;

    [SerializeField]
    private Color m_color1;
    [SerializeField]
    private Color m_color2;
    [SerializeField]
    private Color m_color3;
    private Color[][] m_colorTable;

    private float m_timer = 0f;
    /// <summary>
    /// The next indices start at 1, so the first blend runs from table entry 0 to entry 1.
    /// </summary>
    private int m_next1 = 1;
    private int m_next2 = 1;
    private int m_next3 = 1;

    private new void Awake()
    {
        base.Awake();
        m_colorTable = new Color[][] {
            new Color[] {m_color1, m_color2, m_color3},
            new Color[] {m_color2, m_color3, m_color1},
            new Color[] {m_color3, m_color1, m_color2}
            };
    }

    protected override void Update()
    {
        base.Update();
        // The table is null until Awake has built it.
        if (m_colorTable != null)
        {
            this.m_timer += Time.deltaTime;
            if (this.m_timer > this.COLOR_TIMER)
            {
                // Subtracts the period instead of zeroing the timer, which keeps the leftover
                // time. For example, a timer of 2.05 with COLOR_TIMER 2 becomes 0.05, and the next
                // index moves from 1 to 2.
                this.m_timer -= this.COLOR_TIMER;
                this.m_next1 = (this.m_next1 + 1) % 3;
                this.m_next2 = (this.m_next2 + 1) % 3;
                this.m_next3 = (this.m_next3 + 1) % 3;
            }
            // prev is next minus one, with 0 wrapping to 2.
            int prev1 = (this.m_next1 == 0) ? 2 : this.m_next1 - 1;
            int prev2 = (this.m_next2 == 0) ? 2 : this.m_next2 - 1;
            int prev3 = (this.m_next3 == 0) ? 2 : this.m_next3 - 1;
            foreach (var sp in this.m_topSprites)
            {
                // timer / COLOR_TIMER is the blend fraction within the current step. Commit
                // applies the new colour to the sprite.
                sp.color = Color.Lerp(this.m_colorTable[0][prev1], this.m_colorTable[0][this.m_next1], this.m_timer / this.COLOR_TIMER);
                sp.Commit();
            }
            foreach (var sp in this.m_middleSprites)
            {
                sp.color = Color.Lerp(this.m_colorTable[1][prev2], this.m_colorTable[1][this.m_next2], this.m_timer / this.COLOR_TIMER);
                sp.Commit();
            }
            foreach (var sp in this.m_bottomSprites)
            {
                sp.color = Color.Lerp(this.m_colorTable[2][prev3], this.m_colorTable[2][this.m_next3], this.m_timer / this.COLOR_TIMER);
                sp.Commit();
            }
        }
    }
}
