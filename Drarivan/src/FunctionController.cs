/*
 * Tracks which game functions are unlocked, using two sources. One is the save data in
 * m_FunctionNoteSaveData, queried with IsFunctionUnlocked. The other is a server function note
 * that Start fetches in the Boot scene, stores as JSON through PrefsAccessor and queries with
 * HasPrefsAccessorFunction. Each enum value's name, built once, is the key in both sources. A
 * successful fetch increments m_LatestVersion so the next query reloads the cache, and
 * FunctionCheckState records whether the fetch finished and whether it succeeded.
 */
using System;
using System.Collections.Generic;
using Drarivan;
using UnityEngine;
using System.Collections;

public class FunctionController : EL_Singleton<FunctionController>
{
	/// <summary>
	/// s_Strings is indexed by each enum value's integer, so FunctionType values must run 0..n-1
	/// without gaps, or the index falls out of range.
	/// </summary>
	static FunctionController()
	{
		Array enums = Enum.GetValues(typeof(FunctionType));
		s_Strings = new string[enums.Length];
		
		foreach(var entry in enums)
		{
			s_Strings[(int)entry] = entry.ToString();
		}
	}
	
	public static FunctionController I { get { return EL_Singleton<FunctionController>.GetInstance(); } }

	private static string[] s_Strings;
	public FunctionNoteSaveModel m_FunctionNoteSaveData;
	
	private int m_LatestVersion = 0;
	private int m_CachedVersion = 0;
	private Dictionary<string,bool> m_CacheFunctionNote = new Dictionary<string, bool>();

	protected override void Initialize()
	{

	}
	
	/// <summary>
	/// NONE always counts as unlocked. Any other type only needs its name to be present as a key;
	/// the stored bool is not read.
	/// </summary>
	public bool IsFunctionUnlocked(FunctionType type)
	{
		// 現状はFacilityのみ.
		return (type == FunctionType.NONE) || m_FunctionNoteSaveData.data.ContainsKey(s_Strings[(int)type]);
	}
	
	public bool IsFunctionUnlocked(FunctionNoteSaveModel data, FunctionType type)
	{
		return (type == FunctionType.NONE) || data.data.ContainsKey(s_Strings[(int)type]);
	}
	
	public void OnSaveDataLoaded()
	{
		// おまけ機能の部分表示を行う
		MAP_TYPE mapType = PlayerController.I.GetMapType();
		if (mapType == MAP_TYPE.FIRST_MAP)
		{
			// 探検家振り分け
			ExplorerController.sInstance.OnFunctionInfoLoaded();
			// 漁師に釣り竿表示追加
			FisheryController.sInstance.OnFunctionInfoLoaded();
			// ガチャ表示
			MapController.I.OnFunctionLoaded();
		}
		// Runs on every map type, unlike the calls above; OnFriendSaveDataLoaded never makes this
		// call.
		GameController.sInstance.m_ItemList.OnFunctionInfoLoaded();

	}
	
	public void OnFriendSaveDataLoaded()
	{
		// おまけ機能の部分表示を行う
		MAP_TYPE mapType = PlayerController.I.GetMapType();
		if (mapType == MAP_TYPE.FIRST_MAP)
		{
			ExplorerController.sInstance.OnFriendFunctionInfoLoaded();
			FisheryController.sInstance.OnFriendFunctionInfoLoaded();
			// ガチャ表示
			MapController.I.OnFunctionLoaded();
		}
		
       
	}
	
	public void AddUnlockedFunction(FunctionType type)
	{
		m_FunctionNoteSaveData.data[s_Strings[(int)type]] = true;
	}
	
	public bool HasPrefsAccessorFunction(FunctionType type)
	{
		string strFnKey = s_Strings[(int)type];
		// Reloads whenever the two version counters differ. Before any successful fetch both are
		// 0, so the cache stays empty and every query returns false. An empty prefs string keeps
		// the previous cache.
		if (m_LatestVersion != m_CachedVersion)
		{
			// 履歴の更新
			string jsonData = PrefsAccessor.GetFunctionNote();
			if (!string.IsNullOrEmpty(jsonData))
			{
				m_CacheFunctionNote = new Dictionary<string, bool>();
				FunctionNotePrefsModel model = JsonToElement(jsonData);
				
				foreach (KeyValuePair<string, bool> kvp in model.data)
				{
					m_CacheFunctionNote.Add(kvp.Key, kvp.Value);
				}
			}
		}
		

		// キーが存在しない場合はファンクション未開放(機能まだ未実装)とみなす
		if (m_CacheFunctionNote.ContainsKey(strFnKey))
		{
			// キーが存在する場合、このキーのBOOL値をそのまま返す
			if (m_CacheFunctionNote[strFnKey])
			{
				return true;
			}
		}
		
		return false;
	}

	private void Start()
	{
		if (Application.loadedLevelName.Equals("Boot")) {
			StartCoroutine(StartLoadFunctionNote());
		}
	}
	
	private IEnumerator StartLoadFunctionNote()
	{
		yield return null;
		
		// On success the elements are written to prefs and m_LatestVersion is incremented, so the
		// next HasPrefsAccessorFunction call re-reads them. Both outcomes set
		// m_HasServerParamLoaded.
		WebRequest.sInstance.GetFunctionNote((FunctionNoteRecvModel result) => {
			// ローカル保存
			PrefsAccessor.SetFunctionNote(ElementToJSon(result.elements));
			
			// コールバック用フラグ更新処理
			FunctionCheckState.m_HasServerParamLoaded = true;
			FunctionCheckState.m_IsServerRequestSuccess = true;
			
			m_LatestVersion++;
		} , () => {
			// コールバック用フラグ更新処理
			FunctionCheckState.m_HasServerParamLoaded = true;
			FunctionCheckState.m_IsServerRequestSuccess = false;
		});
	}
	
	private string ElementToJSon(List<FunctionNoteElementModel> elements)
	{
		FunctionNotePrefsModel model = new FunctionNotePrefsModel();
		// Dictionary.Add throws if two elements share a functionKey.
		elements.ForEach(delegate(FunctionNoteElementModel obj) {
			model.data.Add(obj.functionKey, obj.isEnable);
		});
		
		return Drarivan.JSONSerializer.Serialize(model);
	}

	private FunctionNotePrefsModel JsonToElement(string jsonData)
	{
		return Drarivan.JSONSerializer.Deserialize<FunctionNotePrefsModel>(jsonData);
	}
}

public static class FunctionCheckState
{
	public static bool m_HasServerParamLoaded;
	public static bool m_IsServerRequestSuccess;
}

[Serializable]
public class FunctionNotePrefsModel
{
	public Dictionary<string, bool> data = new Dictionary<string, bool>();
}
