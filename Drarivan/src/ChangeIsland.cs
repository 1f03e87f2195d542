/*
 * Downloads a set of asset bundles and reports the outcome through one-shot callbacks. A subclass
 * supplies the list through GetAssetList. LoadAssetBundles stores the callbacks and hands the list
 * to ResourceManager, which reports back through OnLoadComplete. ChangeIsland_second fills its
 * list from a web request, so LoadAssetList must complete before LoadAssetBundles, or an empty
 * list is requested.
 */
using System;
using System.Collections.Generic;
using Drarivan;
using DynamicAtlas;

public abstract class ChangeIsland {
	
	protected Action m_loadSucceed;
	protected Action m_loadFailed;
	
	protected abstract List<AssetBundleModel> GetAssetList();
	
	public float GetProgress() {
		return ResourceManager.I.DownloadAssetBundlePer;
	}
	
	public void LoadAssetBundles(Action _onSucceed, Action _onFailed) {
		m_loadSucceed = _onSucceed;
		m_loadFailed = _onFailed;
		
		ResourceManager.I.CheckAndDownloadAssetBundle(ResourceLoader.PRIORITY.MIDDLE, GetAssetList(),
			OnLoadComplete, false, true);
	}
	
	/// <summary>
	/// A null result, or any entry with a null holder, counts as failure. An empty but non-null
	/// result counts as success. Each callback is set to null after it fires, so it runs at most
	/// once.
	/// </summary>
	protected virtual void OnLoadComplete(Dictionary<string, ResourceHolder> _resList) {
		//AssetBundleデータ取得に成功したか
		if(_resList != null) {
			foreach(var _path  in _resList) {  
				if(_path.Value == null) {
					if(m_loadFailed != null) {
						m_loadFailed();
						m_loadFailed = null;
					}
					return;
				}
			}
			
			if(m_loadSucceed != null) {
				m_loadSucceed();
				m_loadSucceed = null;
			}
		}
		//assetbundleの取得に失敗した時
		else {
			if(m_loadFailed != null) {
				m_loadFailed();
				m_loadFailed = null;
			}
		}
	}
}

public class ChangeIsland_second : ChangeIsland {
	private List<AssetBundleModel> m_assetList = new List<AssetBundleModel>();

	public void LoadAssetList(bool isLoadOpening, Action _onComplete = null, Action _onFailed = null) {
		WebRequest.sInstance.GetIsland2MustAssetList(isLoadOpening, (Island2MustAssetModel _model) => {
			m_assetList.Clear();
			m_assetList = _model.assetList;
			if(_onComplete != null) {
				_onComplete.Invoke();
			}
		}, () => {
			if(_onFailed != null) {
				_onFailed.Invoke();
			}
		});
	}
	
	protected override List<AssetBundleModel> GetAssetList() {
		return m_assetList;
	}
}
