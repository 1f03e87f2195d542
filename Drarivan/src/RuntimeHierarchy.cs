/*
 * Draws an in-game IMGUI inspector: a corner button opens a panel listing the root GameObjects as
 * an expandable tree, followed by a static entry for each MonoBehaviour type. Picking a component
 * or type shows its fields and properties, read by reflection and formatted as strings. Awake
 * destroys the object unless Property.debugRuntimeHierarchy is set; otherwise it collects every
 * MonoBehaviour subclass from the loaded assemblies. The _SetSelect overloads keep at most one of
 * selectComponent and selectStaticType set. _Dump walks the same data into serializable classes
 * and logs it as JSON.
 */
using Drarivan;
using System;
using UnityEngine;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// ゲーム中のObjectを見れる、いじれるもの
/// 開発(DEBUGビルド)時以外にこいつがあると
/// 見つけやすくユーザーからチート出来てしまうため
/// DebugMenuから直接参照を禁止するように設定する。
/// </summary>
public
class RuntimeHierarchy : MonoBehaviour {

    /// <summary>
    /// Orders by simple name only, so types with the same name in different namespaces compare
    /// equal.
    /// </summary>
    private
    class TypeCompare : Comparer<Type> {
        public
        override
        int Compare( Type x, Type y ) {
            return x.Name.CompareTo( y.Name );
        }
        
    }

    /// <summary>
    /// One member's name and its value as produced by _ValueToString.
    /// </summary>
    [Serializable]
    private
    class ValueData {
        public
        string name;

        public
        string value;

        public
        ValueData( string name_, string value_ ) {
            this.name = name_;
            this.value = value_;
        }
    }
    [Serializable]
    private
    class ComponentData {
        public
        string name;

        public
        ValueData[] values;

    }
    [Serializable]
    private
    class GameObjectData {
        /// <summary>
        /// Recursive mirror of a GameObject and its children, built by _DumpGameObject for JSON
        /// output.
        /// </summary>
        public
        string name;

        public
        ComponentData[] components;

        public
        GameObjectData[] childs;
    }
    [Serializable]
    private
    class DumpData {
        public
        GameObjectData[] rootObjects;
    }

    /// <summary>
    /// Whether the panel is open; toggled by the top-left button in OnGUI.
    /// </summary>
    private
    bool opend = false;

    /// <summary>
    /// Every MonoBehaviour subclass plus Transform, sorted by name, listed as static entries.
    /// </summary>
    private
    List<System.Type> monobeheaviour = new List<System.Type>();

    private
    Vector2 scroll = Vector2.zero;

    private
    Vector2 selectObjectScroll = Vector2.zero;

    /// <summary>
    /// Object whose components are listed; clicking its name again clears it.
    /// </summary>
    private
    GameObject selectObject = null;

    private
    Component selectComponent = null;

    private
    System.Type selectStaticType = null;

    /// <summary>
    /// Expanded state per object; objects without a key count as collapsed.
    /// </summary>
    private
    Dictionary<GameObject, bool> openedTreeItem = new  Dictionary<GameObject,bool>();

    private
    void Awake() {

        //デバッグオプションが加わってなかったら隠れメニューは開けない
        if( Property.debugRuntimeHierarchy == false ) {
            Destroy( gameObject );
            return;
        }

        // Scans every type of every loaded assembly once at startup.
        foreach( var a in System.AppDomain.CurrentDomain.GetAssemblies() ) {
            foreach( var type in a.GetTypes() ) {
                if( !type.IsSubclassOf( typeof( MonoBehaviour ) ) ) {
                    continue;
                }

                monobeheaviour.Add( type );
            }
        }
        // Transform is added by hand because it is a Component, not a MonoBehaviour subclass.
        monobeheaviour.Add( typeof( Transform ) );
        monobeheaviour.Sort( new TypeCompare() );
    }

    private
    static
    GUIStyleState _CreateStyleState( Color color ) {
        var state = new GUIStyleState();
        state.textColor = color;
        return state;
    }

    private
    void _ResetSelect() {
        this.selectStaticType = null;
        this.selectComponent = null;
    }

    private
    void _SetSelect( Component component ) {
        this.selectComponent = component;
        this.selectStaticType = null;
    }

    private
    void _SetSelect( System.Type type ) {
        this.selectComponent = null;
        this.selectStaticType = type;
    }

    private
    void DumpGameObjectHierarchy( GameObject gameObj, int nest = 0 ) {
        // Draws one row indented by nest * 20, a +/- toggle only for objects with children, then
        // the name button. When the object is selected, one row per component follows; when
        // expanded, the method recurses into its children.
        var btnEnableParams = GUILayout.Width( 20 );
        GUILayout.BeginHorizontal();
        int space = 20;
        if( nest != 0 ) {
            GUILayout.Space( nest * space );
        }

        bool opened = false;
        if( !openedTreeItem.TryGetValue( gameObj, out opened ) ) {
            opened = false;
        }

        //子供が居るならツリーの開閉ボタンを生成
        if( gameObj.transform.childCount > 0 ) {
            if( GUILayout.Button( opened ? "-" : "+", btnEnableParams ) ) {
                opened = !opened;
                openedTreeItem[gameObj] = opened;
            }
        }

        if( GUILayout.Button( gameObj.name ) ) {
            // Clicking the selected object deselects it; either way the component or static
            // selection is cleared.
            this.selectObject = (this.selectObject != gameObj) ? gameObj : null;
            _ResetSelect();
        }
        GUILayout.EndHorizontal();

        if( selectObject == gameObj ) {
            foreach( var component in _GetComponents( gameObj ) ) {
                GUILayout.BeginHorizontal();
                GUILayout.Space( (nest + 1) * space );
                if( GUILayout.Button( "[" + component.GetType().Name + "]"  ) ) {
                    _SetSelect( component );
                }
                GUILayout.EndHorizontal();
            }
        }

        if( opened ) { 
            // Children are drawn one indent level deeper.
            ++nest;
            foreach( var child in _GetChildGameObject( gameObj ) ) {
                DumpGameObjectHierarchy( child, nest );
            }
        }
    }

    private
    GameObject[] _GetChildGameObject( GameObject gameObj ) {
        var childObjects = new List<GameObject>();
        foreach( Transform child in gameObj.transform ) {
            childObjects.Add( child.gameObject );
        }
        // Sorted by name so the tree order stays stable from frame to frame.
        return childObjects.OrderBy( obj => obj.name ).ToArray();
    }

    private
    Component[] _GetComponents( GameObject gameObj ) {
        var components = new List<Component>();
        foreach( var com in gameObj.GetComponents<Component>() ) {
            // Null entries from GetComponents are skipped.
            if( com == null ) {
                continue;
            }
            components.Add( com );
        }

        return components.ToArray();
    }

    /// <summary>
    /// Arrays expand to one line per element, recursively, and anything else uses ToString. For
    /// example, int[]{4,7} yields a newline then "[0]: 4", then a newline then "[1]: 7". If
    /// formatting throws, the partial text is returned with the exception message appended.
    /// </summary>
    private
    string _ValueToString( object obj, string name = null  ) {
        StringBuilder sb = new StringBuilder();

        if( obj == null ) {
            return "null";
        }

        try {
            var type = obj.GetType();
            if( type.IsArray ) {
                var arr = obj as Array;
                for( int i = 0; i < arr.Length; ++i ) {
                    sb.AppendLine();
                    sb.Append( '[' );
                    sb.Append( i.ToString() );
                    sb.Append( "]: " );
                    sb.Append( _ValueToString( arr.GetValue( i ) ) );
                }
            }
            else {
                sb.Append( obj.ToString() );
            }
        }
        catch( System.Exception e ) {
            return sb.ToString() + "未対応です " + e.Message;
        }

        return sb.ToString();
    }

    private
    ValueData[] _GetValueData( Component component ) {
        var values = new List<ValueData>();
        var type = component.GetType();

        // Instance members, public and non-public, fields first and then properties. A getter that
        // throws, for example an indexer called without arguments, is shown as "null".
        var bindingFlag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach( var field in type.GetFields( bindingFlag ) ) {
            object value;
            try {
                value = field.GetValue( component );
            }
            catch( System.Exception ) {
                value = null;
            }

            values.Add( new ValueData( field.Name, _ValueToString( value ) ) );
        }
        foreach( var property in type.GetProperties( bindingFlag ) ) {
            object value;
            try {
                value = property.GetValue( component, null );
            }
            catch( System.Exception ) {
                value = null;
            }

            values.Add( new ValueData( property.Name, _ValueToString( value ) ) );
        }

        return values.ToArray();
    }


    private
    ValueData[] _GetStaticValueData( System.Type type ) {
        var values = new List<ValueData>();

        // Same scheme for static members; the object argument to GetValue is ignored for statics.
        var bindingFlag = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        foreach( var field in type.GetFields( bindingFlag ) ) {
            object value;
            try {
                value = field.GetValue( type );
            }
            catch( System.Exception ) {
                value = null;
            }

            values.Add( new ValueData( field.Name, _ValueToString( value ) ) );
        }
        foreach( var property in type.GetProperties( bindingFlag ) ) {
            object value;
            try {
                value = property.GetValue( type, null );
            }
            catch( System.Exception ) {
                value = null;
            }

            values.Add( new ValueData( property.Name, _ValueToString( value ) ) );
        }

        return values.ToArray();
    }


    private
    void ShowGameObject( Component component ) {
        var values = _GetValueData( component );
        if( values.Length > 0 ) {
            foreach( var val in _GetValueData( component ) ) {
                // Each member is shown as a quoted name, a colon and its formatted value.
                var strVal = "\"" + val.name + "\": " + val.value;
                GUILayout.Label( strVal );
            }
        }
        else {
            GUILayout.Label( "値がありません" );
        }
    }

    private
    void ShowStaticGameObject( System.Type type ) {
        var values = _GetStaticValueData( type );
        if( values.Length > 0 ) {
            foreach( var val in values ) {
                var strVal = "\"" + val.name + "\": " + val.value;
                GUILayout.Label( strVal );
            }
        }
        else {
            GUILayout.Label( "値がありません" );
        }
    }

    private
    GameObject[] _GetRootGameObjects() {
        // Object.FindObjectsOfType does not return inactive objects, so inactive roots are not
        // listed; results are sorted by name.
        return FindObjectsOfType( typeof( GameObject ) ).Cast<GameObject>()
                .Where( obj => obj.transform.parent == null )
                .OrderBy( obj => obj.name ).ToArray();
    }


    void OnGUI() {
        // Called on every GUI pass before anything is drawn.
        DebugMenu.SetEnabledInput();

        float height = 320f;
        // Scales the GUI so the layout is designed for 320 virtual pixels of height; a 1080-pixel
        // screen gives a ratio of 3.375.
        float ratio = Screen.height / height;
        GUI.matrix = Matrix4x4.TRS(
            Vector3.zero,
            Quaternion.identity,
            new Vector3( ratio, ratio, 1f )
        );
    
        // An unlabeled top-left button opens and closes the panel, adding 1 to
        // DebugMenu.InputEnabled when opening and taking 1 away when closing.
        if( GUI.Button( new Rect( 0f, 0f, 20f, 20f ), string.Empty ) ) {
            opend = !opend;
            DebugMenu.InputEnabled += opend ? 1 : -1;
        }

        if( !opend ) {
            return;
        }

        // A second button toggles pause: any positive timeScale becomes 0, and 0 becomes 1.
        if( GUI.Button( new Rect( 20f, 0f, 20f, 20f ), string.Empty ) ) {
            if( Time.timeScale > 0f ) {
                Time.timeScale = 0f;
            }
            else {
                Time.timeScale = 1f;
            }
        }

        // width is the camera's aspect ratio and windowWidth that ratio times 320 virtual units;
        // 16:9 gives about 568.9.
        float width = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
        float windowWidth = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight * height;
        float hierarchyWidth = 200f;
        float padding = 5f;

        // The panel spans the full virtual width less padding on both sides and is 290 units tall
        // from y = 25.
        var hierarchyRect = new Rect( padding, 25f, height * width - padding - padding, 290f );
        var winRect = new Rect( 
            hierarchyRect.x - padding,
            hierarchyRect.y - padding,
            hierarchyRect.width + padding + padding,
            hierarchyRect.height + padding + padding
        );
        GUI.Box( winRect, string.Empty );
        GUI.Box( winRect, string.Empty );
        GUILayout.BeginArea( hierarchyRect );
        GUILayout.BeginHorizontal();   
        // The tree column is fixed at 190 units; the value pane gets windowWidth - 200.
        scroll = GUILayout.BeginScrollView( scroll, GUILayout.Width( hierarchyWidth - 10 ), GUILayout.Height( hierarchyRect.height ) );
        foreach( var obj in _GetRootGameObjects() ) {
            DumpGameObjectHierarchy( obj );
        }

        foreach( var type in monobeheaviour ) {
            GUILayout.BeginHorizontal();
            if( GUILayout.Button( "[static] " + type.Name ) ) {
                _SetSelect( type );
            }
            GUILayout.EndHorizontal();
        }


        GUILayout.EndScrollView();


        // The value pane appears only when a component or static type is selected; a component
        // takes precedence.
        if( selectComponent != null || selectStaticType != null ) {
            selectObjectScroll = GUILayout.BeginScrollView( selectObjectScroll, GUILayout.Width( windowWidth - hierarchyWidth ), GUILayout.Height( hierarchyRect.height ) );
            if( selectComponent != null ) {
                ShowGameObject( selectComponent );

            }
            else {
                 ShowStaticGameObject( selectStaticType );
            }
            GUILayout.EndScrollView();
        }
        else {
            _ResetSelect();
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }


    void _Dump() {
        // Unlike the on-screen tree, the dump includes every child regardless of expanded state.
        var data = new DumpData();
        data.rootObjects = _GetRootGameObjects()
                .Select( obj => _DumpGameObject( obj ) ).ToArray();
    
        Debug.Log( JSONSerializer.Serialize<DumpData>( data ) );
    }

    GameObjectData _DumpGameObject( GameObject gameObj ) {
        var data = new GameObjectData();

        data.name = gameObj.name;
        data.components = _GetComponents( gameObj ).Select( component => _DumpComponent( component ) ).ToArray();
        data.childs = _GetChildGameObject( gameObj ).Select( obj => _DumpGameObject( obj ) ).ToArray();
        return data;
    }

    ComponentData _DumpComponent( Component component ) {
        var data = new ComponentData();
        data.name = component.GetType().Name;
        data.values = _GetValueData( component );
        return data;
    }
}
