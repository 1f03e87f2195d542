/*
 * Runs a panda enclosure decoration that hands out visiting routines to nearby characters and
 * animates two big pandas, a small panda and a set of ropes. Entry slots are bits in m_UseMask.
 * IsUsable reserves one and returns a cloned, position-transformed RoutineParam that carries the
 * bit, and Finish clears it; the busy queries read the same mask. Awake looks up the pandas'
 * sprite animations before calling Clear, which stops them and freezes the ropes at their start,
 * and Clear runs again on move and turn. Update keeps the ropes moving while any slot is taken and
 * rolls random chances each frame for the panda animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZooPandaArea : DecopartsManager
{
    public enum ActionType
    {
        SITDOWN_LEFT,
        SITDOWN_RIGHT,
        PANDA_LEFT,
        PANDA_SMALL,
        PANDA_RIGHT,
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
        /// The new actionRoute list lets _NormalizePositions rewrite the clone's route in place
        /// without touching the serialized template.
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
    [SerializeField] private GameObject m_PandaBigLeft;
    [SerializeField] private GameObject m_PandaBigRight;
    [SerializeField] private GameObject m_PandaSmall;
    [SerializeField] private Animation[]  m_RopeAnim;
    [SerializeField] private List<RoutineParam> paramList; 

    /// <summary>
    /// One bit per entry point; bit i is set while a character runs the routine whose index is i.
    /// </summary>
    private int             m_UseMask;

    /// <summary>
    /// Looked up in Awake from the "hand" and "head" children of the big pandas and from the small
    /// panda itself. Each stays null when its panda object is not assigned.
    /// </summary>
    exSpriteAnimation       m_PandaBigLeftHeadAnim;
    exSpriteAnimation       m_PandaBigLeftHandAnim;
    exSpriteAnimation       m_PandaBigRightHeadAnim;
    exSpriteAnimation       m_PandaBigRightHandAnim;
    exSpriteAnimation       m_PandaSmallAnim;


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
        // With four entry points allMask is 15. A mask of 7 leaves bit 3 clear, so one more
        // character can still be placed.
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

    public void Finish( int useMask )
    {
        m_UseMask &= ~useMask;
    }


    protected override void Awake()
    {
        base.Awake();
        if( m_PandaBigLeft != null ) {
            // The lookups run only when the big panda object is set, which is why the play and
            // clear methods null-check these fields.
            m_PandaBigLeftHandAnim = m_PandaBigLeft.transform.FindChild ( "hand" ).GetComponent<exSpriteAnimation>();
            m_PandaBigLeftHeadAnim = m_PandaBigLeft.transform.FindChild ( "head" ).GetComponent<exSpriteAnimation>();
        }
        if( m_PandaBigRight != null ) {
            m_PandaBigRightHandAnim = m_PandaBigRight.transform.FindChild ( "hand" ).GetComponent<exSpriteAnimation>();
            m_PandaBigRightHeadAnim = m_PandaBigRight.transform.FindChild ( "head" ).GetComponent<exSpriteAnimation>();
        }
        if( m_PandaSmall != null )
        {
            m_PandaSmallAnim = m_PandaSmall.transform.GetComponent<exSpriteAnimation>();
        }

        m_UseMask = 0;
        Clear();
    }


    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }


    void Clear()
    {
        PandaBigLeftClear();
        PandaBigRightClear();
        PandaSmallClear();
        // Rewinds and freezes every rope, so a moved or turned area starts with still ropes.
        RopeAnimStop(); 
    }

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if ( IsAllBusy() )
        {
            return null;
        }


        RoutineParam rp = ArrayUtility_.RandomElement( paramList );
        int index = rp.index;


        // For a template with index 3 the bit is 8. If that bit is already set the request is
        // refused rather than drawing another template.
        int useMask = 1 << index;
        if ( ( useMask & m_UseMask ) != 0 )
        {
            return null;
        }

        var cloneRp = (RoutineParam)paramList [index].Clone ();
        // Only x and y count in the 2-unit check. It runs before the bit is set, so a far-away
        // character reserves nothing.
        if( Vector2.Distance( chara.transform.localPosition, transform.localPosition ) > 2.0f )
        {
            return null;
        }

        m_UseMask |= useMask;

        cloneRp.entryPoint       = TransformPoint( cloneRp.entryPoint       );
        cloneRp.exitPoint        = TransformPoint( cloneRp.exitPoint        );
        _NormalizePositions (cloneRp.actionRoute);
        cloneRp.useMask = useMask;


        return CreateParam( CharacterState.Decoparts_ZooPandaArea, cloneRp );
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

    public void PlayAnimation ()
    {
        // Range excludes its upper bound, so with four clips the name runs from "DecoHouse0" to
        // "DecoHouse2".
        int randomValue = UnityEngine.Random.Range (0, GetComponent<Animation> ().GetClipCount () - 1);
        GetComponent<Animation> ().Play ("DecoHouse" + randomValue);
    }



    protected override void Update ()
    {
        int randomParam01 = 1;
        int randomParam02 = 200;
        

        base.Update ();
        // Passing true while any slot is taken keeps the ropes looping. With no slot taken they
        // finish their current pass and then hold still.
        RopeAnimPlay ( m_UseMask == 0 ? false : true );

        // Even when idle the ropes get a small random restart: the int Range yields 0 to 199 and
        // only 0 or 1 pass, roughly 1% per frame.
        if (m_UseMask == 0) {
            if (Random.Range (0, randomParam02) <= randomParam01) {
                RopeAnimPlay (true);
            }
        }


        // Each of the five rolls below is independent, so several animations can start in the same
        // frame.
        if (Random.Range (0, randomParam02) <= randomParam01) {
            PandaBigLeftPlay ();
        }
        if (Random.Range (0, randomParam02) <= randomParam01) {
            PandaBigRightPlay ();
        }
        if (Random.Range (0, randomParam02) <= randomParam01) {
            PandaSmallPlay ();
        }
        // Plays the default clip on the big panda objects' own Animation components, separately
        // from their hand and head sprite animations.
        if (Random.Range (0, randomParam02) <= randomParam01 && m_PandaBigLeft != null) {
            m_PandaBigLeft.GetComponent<Animation> ().Play ();
        }
        if (Random.Range (0, randomParam02) <= randomParam01 && m_PandaBigRight != null) {
            m_PandaBigRight.GetComponent<Animation> ().Play ();
        }
    }



    public void PandaBigLeftClear () {
        if (m_PandaBigLeftHandAnim != null) {
            m_PandaBigLeftHandAnim.Stop ();
        }
        if (m_PandaBigLeftHeadAnim != null) {
            m_PandaBigLeftHeadAnim.Stop ();
        }
    } 

    /// <summary>
    /// Hand and head are started by the same roll, so they begin in the same frame.
    /// </summary>
    public void PandaBigLeftPlay () {
        if (m_PandaBigLeftHandAnim != null) {
            m_PandaBigLeftHandAnim.Play ( "ZooPandaAreaPanadaHand" );
        }
        if (m_PandaBigLeftHeadAnim != null) {
            m_PandaBigLeftHeadAnim.Play ( "ZooPandaAreaPanadaHead" );
        }
    }

    public void PandaBigRightClear () {
        if (m_PandaBigRightHandAnim != null) {
            m_PandaBigRightHandAnim.Stop ();
        }
        if (m_PandaBigRightHeadAnim != null) {
            m_PandaBigRightHeadAnim.Stop ();
        }
    }

    public void PandaBigRightPlay () {
        if (m_PandaBigRightHandAnim != null ) {
            m_PandaBigRightHandAnim.Play ( "ZooPandaAreaPanadaHand" );
        }
        if (m_PandaBigRightHeadAnim != null) {
            m_PandaBigRightHeadAnim.Play ( "ZooPandaAreaPanadaHead" );
        }
    }
    public void PandaSmallClear () {
        if (m_PandaSmallAnim != null) {
            m_PandaSmallAnim.Stop ();
        }
    }

    public void PandaSmallPlay () {
        if (m_PandaSmallAnim != null) {
            m_PandaSmallAnim.Play ( "ZooPandaAreaPanadaSmall" );
        }
    }

    /// <summary>
    /// For each rope, an idle rope is played. A running rope is set to speed 1, and once its clip
    /// reaches the end (normalizedTime at least 1) it is either frozen there when play is false or
    /// rewound to 0 to loop again. Null entries in m_RopeAnim are skipped.
    /// </summary>
    public void RopeAnimPlay ( bool play ) {
        for (int i = 0; i < m_RopeAnim.Length; i++) {
            if (m_RopeAnim [i] != null) {
                if (!m_RopeAnim [i].isPlaying ) {
                    m_RopeAnim [i].Play ();
                } else {
                    m_RopeAnim [i]["ZooPandaAreaRope"].speed = 1.0f;
                    if (m_RopeAnim [i]["ZooPandaAreaRope"].normalizedTime >= 1.0f) {
                        if (play == false) {
                            m_RopeAnim [i]["ZooPandaAreaRope"].speed = 0.0f;
                        } else {
                            m_RopeAnim [i]["ZooPandaAreaRope"].normalizedTime = 0.0f;
                            m_RopeAnim [i]["ZooPandaAreaRope"].time = 0.0f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts every rope's clip back to its first frame with speed 0, so the rope shows at rest until
    /// RopeAnimPlay sets the speed again.
    /// </summary>
    public void RopeAnimStop () {
        for (int i = 0; i < m_RopeAnim.Length; i++) {
            if (m_RopeAnim [i] != null) {

            m_RopeAnim[i]["ZooPandaAreaRope"].normalizedTime = 0.0f;
            m_RopeAnim[i]["ZooPandaAreaRope"].time = 0.0f;
            m_RopeAnim[i]["ZooPandaAreaRope"].speed = 0.0f;

            }
        }
    }
}
