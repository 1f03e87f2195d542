/*
 * Runs an elephant enclosure decoration that hands out visiting routines to nearby characters and
 * randomly plays two elephant sprite animations. Each entry point owns one bit of m_UseMask.
 * IsUsable reserves a bit and returns a cloned, position-transformed RoutineParam that carries the
 * bit, and Finish clears it again. All the busy queries read that same mask. Clear stops both
 * elephant animations on wake, move and turn, while Update rolls random chances each frame to
 * start them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZooElephantArea : DecopartsManager
{
    public enum ActionType
    {
        ELEPHANT_LEFT,
        ELEPHANT_RIGHT,
        GUEST_LEFT_01,
        GUEST_RIGHT_01,
    }

    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        public ActionType     actionType;
        public Vector3        entryPoint;
        public List<Vector3>  actionRoute;
        public float          minActionTime;
        public float          maxActionTime;
        public Vector3        exitPoint;
        public int       index;
        public int       useMask;
        static Vector3 PosClone(Vector3 pos) {
            return new Vector3 (pos.x, pos.y, pos.z);
        }
        /// <summary>
        /// Copies the fields and gives the clone its own actionRoute list. The in-place rewrite
        /// done by _NormalizePositions then changes only the clone and leaves the serialized
        /// template in paramList as it was.
        /// </summary>
        public object Clone() {
            RoutineParam cloneObject = (RoutineParam)this.MemberwiseClone ();
            cloneObject.entryPoint = PosClone (entryPoint);
            cloneObject.actionRoute = new List<Vector3>(actionRoute);
            cloneObject.exitPoint = PosClone (exitPoint);
            return cloneObject;
        }

    }

    [SerializeField] private List<Vector3>  m_EntryPoints;
    [SerializeField] private exSpriteAnimation m_ElephantLeftAnim;
    [SerializeField] private exSpriteAnimation m_ElephantRightAnim;
    [SerializeField] private List<RoutineParam> paramList;
    /// <summary>
    /// One bit per entry point, set while a character runs the routine for that index and cleared
    /// by Finish.
    /// </summary>
    private int             m_UseMask;


    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( m_EntryPoints.ToArray() );
    }


    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        // With three entry points allMask is (1 << 3) - 1 = 7. A mask of 5 (bits 0 and 2) gives 5
        // & 7 = 5, so the area is not yet all busy.
        int allMask = ( 1 << m_EntryPoints.Count ) - 1;
        return ( m_UseMask & allMask ) == allMask;
    }

    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        return ( m_UseMask & ( 1 << entryPointIndex ) ) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Takes the useMask that IsUsable stored on the cloned RoutineParam and clears those bits,
    /// freeing the slot for the next character.
    /// </summary>
    public void Finish( int useMask )
    {
        m_UseMask &= ~useMask;
    }


    protected override void Awake()
    {
        base.Awake ();
        m_UseMask = 0;

        Clear ();
    }


    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear ();
    }


    void Clear()
    {
        ElephantLeftClear ();
        ElephantRightClear ();


    }

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if ( IsAllBusy() )
        {
            return null;
        }

        // A random template is drawn, but its index field, not its position in the list, decides
        // the bit and the template that is cloned. For index 2 the bit is 4 and paramList[2] is
        // copied.
        RoutineParam rp = ArrayUtility_.RandomElement( paramList );
        int index = rp.index;


        int useMask = 1 << index;
        if ( ( useMask & m_UseMask ) != 0 )
        {
            return null;
        }

        var cloneRp = (RoutineParam)paramList [index].Clone ();

        // Vector2.Distance uses only x and y, so characters more than 2 units away in the plane
        // are turned down. This check runs before the bit is set, so a rejected character reserves
        // nothing.
        if( Vector2.Distance( chara.transform.localPosition, transform.localPosition ) > 2.0f )
        {
            return null;
        }

        m_UseMask |= useMask;

        cloneRp.entryPoint       = TransformPoint( cloneRp.entryPoint       );
        cloneRp.exitPoint        = TransformPoint( cloneRp.exitPoint        );
        _NormalizePositions (cloneRp.actionRoute);
        cloneRp.useMask = useMask;


        return CreateParam( CharacterState.Decoparts_ZooElephantArea, cloneRp );
    }


    private void _NormalizePositions( Vector3 pos )
    {
        pos = TransformPoint( pos );
    }

    private void _NormalizePositions( List<Vector3> poses )
    {
        for ( int i = 0; i < poses.Count; i++ )
        {
            poses[i] = TransformPoint( poses[i] );
        }
    }


    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }


    public void PlayTapAnimation()
    {

        if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
        {
            GetComponent<Animation> ().Play ( "DecopartsTap" ) ;
        }

        if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
        {
            GetComponent<Animation> ().Play ( "DecopartsTap2" ) ;
        }



    }



    protected override void Update ()
    {
        int randomParam01 = 1;
        int randomParam02 = 200;
        base.Update ();
        // The int Random.Range excludes its upper bound, so it yields 0 to 199 and only 0 or 1
        // pass: about a 1% chance per frame. The right elephant only rolls while entry point 2 is
        // free.
        if (IsBusyByEntryPoint (2) == false) {
            if (Random.Range (0, randomParam02) <= randomParam01) {

                ElephantRightPlay ();
            } 
        }
        if (IsBusyByEntryPoint (0) == false && IsBusyByEntryPoint (1) == false) {

            if (Random.Range (0, randomParam02) <= randomParam01) {
                ElephantLeftPlay ();
            }
        } else {
            if (Random.Range (0, randomParam02) <= randomParam01) {

                ElephantLeftPlay ();
            }
        }
    }




    public void ElephantLeftClear () {
        if (m_ElephantLeftAnim != null) {
            m_ElephantLeftAnim.Stop ();
        }
    }

    /// <summary>
    /// Does nothing while the left clip is already playing, so the per-frame rolls in Update never
    /// restart a running clip.
    /// </summary>
    public void ElephantLeftPlay () {
        if (m_ElephantLeftAnim != null && m_ElephantLeftAnim.IsPlaying ( "ZooElephantAreaElephantLeft" ) == false) {
            m_ElephantLeftAnim.Play ( "ZooElephantAreaElephantLeft" );
        }
    }

    public void ElephantRightClear () { 
        if (m_ElephantRightAnim != null) {
            m_ElephantRightAnim.Stop ();
        }
    }
    /// <summary>
    /// Returns the current sprite frame while the left elephant clip plays, and -1 otherwise.
    /// </summary>
    public int ElephantLeftIndex () {
        if (m_ElephantLeftAnim != null && m_ElephantLeftAnim.IsPlaying ( "ZooElephantAreaElephantLeft" )) {
            return m_ElephantLeftAnim.GetCurFrameIndex ();
        }
        return -1;
    }

    public void ElephantRightPlay () {
        if (m_ElephantRightAnim != null && m_ElephantRightAnim.IsPlaying ( "ZooElephantAreaElephantRight" ) == false) {
            m_ElephantRightAnim.Play ( "ZooElephantAreaElephantRight" );
        }
    }


}
