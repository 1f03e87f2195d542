/*
 * Persists across scene loads and calls exSpriteAnimHelper.AllLateUpdate every LateUpdate.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad( this.gameObject );
	}

	private void LateUpdate()
	{
		exSpriteAnimHelper.AllLateUpdate();
	}
}
