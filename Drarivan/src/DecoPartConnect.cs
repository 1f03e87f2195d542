/*
 * Shows or hides a floor or fence piece's left and right connectors depending on whether the
 * neighbouring grid cells hold the same type. CheckConnect looks one edge length to the -x side
 * and one to the +y side. Floor items compare the grid's tile type and others its object type, and
 * a piece being moved counts as a match at its own coordinate. Each match sets a bit that turns
 * one connector on, after which the virtual ConnectAction hook runs.
 */
using UnityEngine;
/// <summary>
/// 床や柵の繋がるタイプの家具の接続処理を司る
/// </summary>
public class DecoPartConnect : MonoBehaviour {
    //接続判定
    public GameObject m_LeftPart;
    public GameObject m_RightPart;
    public ObjectManager objManager;
    /// <summary>
    /// Taken from GameController, which may not exist yet in Awake, so CheckConnect fetches it
    /// again when needed.
    /// </summary>
    private ItemListParam m_ItemList = null;

    //繋がった時のアクション
    public virtual void ConnectAction() {
    }

    private void Awake() {
        objManager = GetComponent<ObjectManager>();
        if( GameController.sInstance != null ) {
            m_ItemList = GameController.sInstance.m_ItemList;
        }
    }

    //周囲の床から接続判定を作成
    public void CheckConnect( DecoPartConnect movingConnect ) {
        if( objManager == null ) return;
        
        //宝箱が予め置いてあるとItemListがnullで落ちる事があるため冗長だが確認
        if( m_ItemList == null && GameController.sInstance != null ) {
            m_ItemList = GameController.sInstance.m_ItemList;
        }
        
        int objType = objManager.m_ObjectType;
        int objEdge = objManager.EdgeLength();
        Vector2Int center = objManager.m_Coord;
        // Index 0 is the -x neighbour, which drives m_LeftPart, and index 1 the +y neighbour,
        // which drives m_RightPart. For example, edge 2 at (5,5) checks (3,5) and (5,7).
        Vector2Int[] checkDir = new Vector2Int[2] { new Vector2Int( -1, 0 ) * objEdge, new Vector2Int( 0, 1 ) * objEdge };

        int check = 0;
        for( int i = 0; i < 2; i++ ) {
            Vector2Int coord = center + checkDir[i];
            // 外を見てたら
            if( MapController.sInstance.Inside( coord ) == false ) continue;

            MapGridController grid = MapController.sInstance.GetGrid( coord );
            // 床を見てたら
            if( ( m_ItemList.Param[(int)objManager.m_Item].OptionIconType & ShopOptionIconType.TILE ) != 0 ) {
                // A neighbour matches if its grid cell holds the same type or if movingConnect
                // sits at that coordinate with that type, which covers a piece being dragged.
                if( ( grid == null || grid.m_TileType != objType )
                    &&( movingConnect == null || movingConnect.objManager == null || movingConnect.objManager.m_Coord != coord || movingConnect.objManager.m_ObjectType != objType ) )
                    continue;
            }
            // 床でなければ
            else {
                if( ( grid == null || grid.m_ObjectType != objType )
                    &&( movingConnect == null || movingConnect.objManager == null || movingConnect.objManager.m_Coord != coord || movingConnect.objManager.m_ObjectType != objType ) )
                    continue;
            }
            // Sets bit i; bit 0 shows the left part and bit 1 the right part.
            check |= 1 << ( i & 31 );
        }
        // Both active state and renderer follow the bits, so a later SetVisible(true) still cannot
        // show an inactive part.
        m_LeftPart.SetActive( ( check & 1 ) == 0 ? false : true );
        m_LeftPart.GetComponent<Renderer>().enabled = ( check & 1 ) == 0 ? false : true;
        m_RightPart.SetActive( ( check & 2 ) == 0 ? false : true );
        m_RightPart.GetComponent<Renderer>().enabled = ( check & 2 ) == 0 ? false : true;
        ConnectAction();
    }

    /// <summary>
    /// Toggles only the renderers, leaving the active state set by CheckConnect.
    /// </summary>
    public void SetVisible( bool visible ) {
        if( m_LeftPart != null ) m_LeftPart.GetComponent<Renderer>().enabled = visible;
        if( m_RightPart != null ) m_RightPart.GetComponent<Renderer>().enabled = visible;
    }

}
