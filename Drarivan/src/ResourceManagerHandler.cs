using DynamicAtlas;

/// <summary>
/// Where resource load requests go: ResourceManagerSetter points these at ResourceManager when its scene wakes.
/// </summary>
public class ResourceManagerHandler
{
	private static ResourceManagerHandler sInstance;

	public System.Func<string, int, ResourceLoader.PRIORITY, System.Action<ResourceHolder>, System.Action<bool>, bool> m_RequestLoad;
	public System.Func<string, bool> m_CancelLoad;
	public System.Func<string, ResourceLoader.PRIORITY, bool> m_SetPriority;

	public static ResourceManagerHandler GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new ResourceManagerHandler();
		}
		return sInstance;
	}
}
