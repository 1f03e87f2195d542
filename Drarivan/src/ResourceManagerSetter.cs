/*
 * On Awake, installs its three methods as the load, cancel and priority delegates of the
 * ResourceManagerHandler singleton, so calls made through that handler reach the ResourceManager
 * singleton. This component must be awake before anything calls those delegates.
 */
using UnityEngine;
using DynamicAtlas;

public class ResourceManagerSetter : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		ResourceManagerHandler.GetInstance().m_RequestLoad	= RequestLoad;
		ResourceManagerHandler.GetInstance().m_CancelLoad	= CancelLoad;
		ResourceManagerHandler.GetInstance().m_SetPriority	= SetPriority;
	}

	// リソースを読み込みを要求する.
	public bool RequestLoad(string path, int version, ResourceLoader.PRIORITY priority, System.Action<ResourceHolder> oncomplete, System.Action<bool> onfailed) {
		// Wrapping the callbacks lets callers pass null for either one; the wrappers then skip the
		// call instead of invoking a null delegate.
		System.Action<ResourceHolder> onLoadComplete = (ResourceHolder holder) => {
			if (oncomplete != null){
				oncomplete(holder);
			}
		};

		System.Action<bool> onLoadFailed = (bool b) => {
			if (onfailed != null){
				onfailed(b);
			}
		};

		// プライオリティが指定の範囲外ならエラー.
		if ((int)priority > 14) {
			// A rejected priority returns false without either callback firing.
			return false;
		}

		// リソースの取得を開始.
		return ResourceManager.GetInstance().RequestLoad(path, onLoadComplete, onLoadFailed, version, priority);
	}

	// 指定したリソースの読み込みをキャンセルする.
	public bool CancelLoad(string path) {
		return ResourceManager.GetInstance().CancelLoad(path);
	}

	// 指定したリソースの読み込みプライオリティーを設定する.
	public bool SetPriority(string key, ResourceLoader.PRIORITY priority) {
		// Same upper bound as RequestLoad, but this path also logs the key.
		if ((int)priority > 14) {
			Debug.LogError("Invalid priority. " + key);
			return false;
		}
		return ResourceManager.GetInstance().SetPriority(key, priority);
	}
}
