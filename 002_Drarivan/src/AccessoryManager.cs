using UnityEngine;

public class AccessoryManager : EL_Singleton<AccessoryManager>
{
	protected override void Initialize() {}
}
