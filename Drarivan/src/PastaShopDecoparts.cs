/*
 * Runs a single-seat pasta shop decoration whose one m_IsSitting flag stands for every busy query.
 * IsUsable claims the seat for a character near the turned entry point. It returns world-space
 * entry, threshold and seat points for the Decoparts_PastaShopDecoparts state, and Finish frees
 * the seat. The pasta object is shown and hidden through ShowPasta and HidePasta.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パスタ屋の装飾
/// </summary>
public class PastaShopDecoparts : DecopartsManager
{

    [SerializeField]
    public float m_SitTime = 0.8f;

    [SerializeField]
    public float m_SideSitStartTiming = 0.7f;

    [SerializeField]
    public float m_MinSitTime = 5.0f;

    [SerializeField]
    public float m_MaxSitTime = 10.0f;

    [SerializeField]
    private Vector3 m_EntryPoint;

    [SerializeField]
    private List<Vector3> m_ThreshouldPoints;

    [SerializeField]
    private Vector3 m_SitPoint;

    [SerializeField]
    private GameObject m_Pasta;

    private bool m_IsSitting;

    private ProcessingFacilityManager m_ProcessingFacilityManager;

    public ProcessingFacilityManager GetFacilityManager()
    {
        // Lazy cache; while the component is missing, GetComponent is tried again on each call.
        if( m_ProcessingFacilityManager == null )
        {
            m_ProcessingFacilityManager = this.GetComponent<ProcessingFacilityManager>();
        }
        return m_ProcessingFacilityManager;
    }

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(
            new Vector3[]
            {
				m_EntryPoint
			}
        );
    }

    public override bool IsBusy()
    {
        return m_IsSitting;
    }

    public override bool IsAllBusy()
    {
        return m_IsSitting;
    }
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return m_IsSitting;
    }

    public override bool IsPlayingAnimation()
    {
        // True while the seat is taken or the facility is not playable, so false means the seat is
        // free and the facility is creating.
        if( this.IsAllBusy() || !this.IsFacilityPlayable() )
            return true;

        return false;
    }

    protected override void Awake()
    {
        base.Awake();
        m_IsSitting = false;
    }

    public void Finish()
    {
        m_IsSitting = false;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if( m_IsSitting )
            return null;

        // Compares local positions against the entry point turned by RevisionTurn, using squared
        // distance to skip a square root.
        Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPos = this.RevisionTurn(m_EntryPoint);
        if( ( entryPos - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
        {
            return null;
        }

        // Marked busy before the parameters are built, so every later character gets null until
        // Finish runs.
        m_IsSitting = true;

        RoutineParam p = new RoutineParam();
        p.entryPoint = this.TransformPoint( m_EntryPoint );
        p.threthouldPoints = new List<Vector3>( this.TransformPoint( m_ThreshouldPoints ) );
        p.sitPoint = this.TransformPoint( m_SitPoint );
        return this.CreateParam( CharacterState.Decoparts_PastaShopDecoparts, p );
    }

    public bool IsFacilityPlayable()
    {
        var facilityManager = this.GetFacilityManager();
        // Playable only when the manager exists, is not wrapping and IsCreating is set.
        if( facilityManager == null || facilityManager.IsWrapping() )
            return false;

        if( facilityManager.IsCreating )
            return true;

        return false;
    }

    public void ShowPasta()
    {
        m_Pasta.SetActive( true );
    }

    public void HidePasta()
    {
        m_Pasta.SetActive( false );
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public List<Vector3> threthouldPoints;
        public Vector3 sitPoint;
    }
}
