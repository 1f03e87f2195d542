/// <summary>
/// Exposes one shared instance through I, created on first access and reused afterward.
/// </summary>
public class FisherySettingsUtil
{
    private static FisherySettingsUtil m_Instance;

    public static FisherySettingsUtil I { get { return m_Instance ?? (m_Instance = new FisherySettingsUtil()); } }
    
    public void ClearCache()
    {
    }
}
