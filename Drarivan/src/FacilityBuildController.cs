/*
 * Lazily created single instance that records which facility IDs are running as a set. The set is
 * loaded from a FacilityBuildModel list and written back into a new one for saving.
 */
using System.Collections.Generic;
using System.Linq;

public class FacilityBuildController
{
	private static FacilityBuildController m_sInstance;
	private HashSet<int> m_IsRunningFacility = new HashSet<int>();
	
	public static FacilityBuildController sInstance {
		get {
			if( m_sInstance == null )
				m_sInstance = new FacilityBuildController();
			return m_sInstance;
		}
	}
	
	public void Load( FacilityBuildModel model )
	{
		m_IsRunningFacility = new HashSet<int>( model.isRunningFacility );
	}
	
	public FacilityBuildModel CreateSaveData()
	{
		FacilityBuildModel model = new FacilityBuildModel();
		model.isRunningFacility = m_IsRunningFacility.ToList();
		return model;
	}
	
	public void Add( ItemList facility )
	{
		// Adding an ID already present leaves the set unchanged, so GetCount counts distinct
		// facilities.
		if( !m_IsRunningFacility.Contains((int)facility ) )
			m_IsRunningFacility.Add( (int)facility );
	}
	
	public bool IsExist( ItemList facility )
	{
		return m_IsRunningFacility.Contains((int)facility);
	}
	
	public int GetCount()
	{
		return m_IsRunningFacility.Count;
	}
}
