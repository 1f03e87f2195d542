/*
 * Keeps a menu button's resting layout and its selection look. The default local position, scale
 * and rotation are either captured from the transform or chosen from fixed layout tables by how
 * many buttons are shown, and ResetButtonStyle writes them back to the transform. Awake must run
 * before the layout overload, because that overload resizes the frame, background and item sprites
 * cached there. Select and unselect play named clips and set z relative to the stored default, and
 * the button also carries one ItemList reference.
 */
using UnityEngine;

public class EventFacilityButton : MonoBehaviour {
    // 元々の場所
    [SerializeField] public Color DefaultColor;
    [SerializeField] public Vector3 m_DefPos;
    Vector3 m_DefScale = Vector3.one;
    Vector3 m_DefRotation;
    
    ItemList m_SetItem;
    
    exSpriteBorder m_Frame;
    exSpriteBorder m_Bg;
    exSprite m_ItemSprite;
    
    /// <summary>
    /// Two rows of four slots, with the top row at y 300 and the bottom row at y 140; for example,
    /// buttonNum 5 lands at (-70, 140, 0).
    /// </summary>
    private Vector3[] buttonPosition_8 = new Vector3[] {
        new Vector3( -200, 300, 0 ),
        new Vector3( -70, 300, 0 ),
        new Vector3( 60, 300, 0 ),
        new Vector3( 190, 300, 0 ),
        new Vector3( -200, 140, 0 ),
        new Vector3( -70, 140, 0 ),
        new Vector3( 60, 140, 0 ),
        new Vector3( 190, 140, 0 ),
    };
    private Vector3[] buttonPosition_4 = new Vector3[] {
        new Vector3( -200, 215, 0 ),
        new Vector3( -70, 215, 0 ),
        new Vector3( 60, 215, 0 ),
        new Vector3( 190, 215, 0 ),
    };
    private Vector3[] buttonPosition_3 = new Vector3[] {
        new Vector3( -175, 215, 0 ),
        new Vector3( 0, 215, 0 ),
        new Vector3( 175, 215, 0 ),
    };
    private Vector3[] buttonPosition_2 = new Vector3[] {
        new Vector3( -125, 215, 0 ),
        new Vector3( 125, 215, 0 ),
    };
    private Vector3[] buttonPosition_1 = new Vector3[] {
        new Vector3( 0, 215, 0 ),
    };
    
    /// <summary>
    /// A Vector2 is stored in a Vector3 field, so z is 0; SetDefaultPos casts it back to Vector2
    /// before it is used.
    /// </summary>
    private Vector3 buttonScale_8 = (Vector2)( new Vector2( 1.5f, 1.5f));
    private Vector3 buttonScale_3 = (Vector2)( new Vector2( 2f, 2f));
    private Vector3 buttonScale_2 = (Vector2)( new Vector2( 2.3f, 2.3f));
    
    void Awake() {
        m_Frame = GetComponent<exSpriteBorder>();
        m_Bg = transform.FindChild( "Bg" ).GetComponent<exSpriteBorder>();
        m_ItemSprite = transform.FindChild( "Item" ).GetComponent<exSprite>();
    }
    
    public void SetDefaultPos() {
        m_DefPos = transform.localPosition;
        m_DefScale = transform.localScale;
        m_DefRotation = transform.localEulerAngles;
    
        ResetButtonStyle();
    }
    
    // 可愛い化の場合は選択できる項目数で決定が変わるので
    public void SetDefaultPos( int allButtonCount, int buttonNum ) {
        // A buttonNum at or past the count leaves the defaults and the transform as they were; for
        // example, count 3 with buttonNum 3 returns here.
        if( allButtonCount <= buttonNum ) {
            return;
        }
        Vector3 position;
        Vector3 scale;
        // Counts 1 to 4 each have their own table, and any other count uses the eight-slot grid.
        // Four buttons reuse the 1.5 scale, and one button reuses the 2.3 scale.
        switch( allButtonCount ) {
        case 4:
            position = buttonPosition_4[ buttonNum ];
            scale = (Vector2)buttonScale_8;
            break;
        case 3:
            position = buttonPosition_3[ buttonNum ];
            scale = (Vector2)buttonScale_3;
            break;
        case 2:
            position = buttonPosition_2[ buttonNum ];
            scale = (Vector2)buttonScale_2;
            break;
        case 1:
            position = buttonPosition_1[ buttonNum ];
            scale = (Vector2)buttonScale_2;
            break;
        default:
            position = buttonPosition_8[ buttonNum ];
            scale = (Vector2)buttonScale_8;
            break;
        }
        SetDefScale( scale );
        m_DefPos = position;
        // The size now lives in the sprites' own scale set above, so the transform scale goes back
        // to one and the rotation to zero.
        m_DefScale = Vector3.one;
        m_DefRotation = Vector3.zero;
    
        ResetButtonStyle();
    }
    
    public void ResetButtonStyle() {
        transform.localPosition = m_DefPos;
        transform.localScale = m_DefScale;
        transform.localEulerAngles = m_DefRotation;
    }
    
    private void SetDefScale( Vector2 buttonScale ) {
        m_Frame.scale = buttonScale;
        m_Bg.scale = buttonScale;
        m_ItemSprite.scale = buttonScale;
        
        ItemIconSprite ItemIcon = m_ItemSprite.GetComponent<ItemIconSprite>();
        if( ItemIcon != null ) {
            // The icon is 70% of the scaled frame; a 100 x 80 frame at scale 2 gives 140 x 112.
            Vector2 size = new Vector2( m_Frame.width, m_Frame.height );
            size = Vector2.Scale( size, buttonScale ) * 0.7f;
            ItemIcon.SetScale( size );
        }
    }
    
    // 選択中アニメーション
    public void ButtonSelect() {
        GetComponent<Animation>().Play( "ButtonSelect" );
        // Both offsets start from the stored default, so repeated calls do not stack: selected
        // sits at z -5 and unselected at -3.
        transform.localPosition = m_DefPos + new Vector3( 0, 0, -5 );
    }
    
    public void ButtonUnSelect() {
        GetComponent<Animation>().Play( "ButtonUnSelect" );
        transform.localPosition = m_DefPos + new Vector3( 0, 0, -3 );
    }
    
    public void SetItem( ItemList item ) {
        m_SetItem = item;
    }
    
    public ItemList GetItem() {
        return m_SetItem;
    }
}
