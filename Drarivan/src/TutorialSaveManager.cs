/*
 * Keeps tutorial progress in one static TutorialModel, keyed by tutorial line name, alongside the
 * shop-open and cat flags. Every progress getter and setter first calls
 * _LoadProgressFromPlayerPrefs, which moves a value saved under the older PlayerPrefs keys into
 * the model once and deletes those keys. While in a friend's island GetSaveData returns null and
 * the setters do nothing, so visiting never changes the player's own progress.
 */
using UnityEngine;

public class TutorialSaveManager
{
	static TutorialModel saveData = new TutorialModel();
	public static TutorialModel GetSaveData()
	{
		if(FriendIslandController.In())
		{
			return null;
		}

		return saveData;
	}
	public static void SetSaveData(TutorialModel saveData_)
	{
		if(FriendIslandController.In())
		{
			return;
		}

		saveData = saveData_;
	}

	//おねこさんのセーブ
	public static void SetCatByebye()
	{
		if(FriendIslandController.In())
		{
			return;
		}
		
		saveData.catByeBye = true;
	}


	//旧プレイヤープリファンスの取得処理だよ
	public static bool GetCatByebye()
	{

		string data = "Tutorial_CatByebye";
		
		// ロード
		if (PlayerPrefs.HasKey(data) == true)
		{
			// Any non-zero stored int reads as true; the key is then deleted so this migration
			// happens only once.
			bool value_ = !(PlayerPrefs.GetInt(data, 0) == 0);
			
			saveData.catByeBye = value_;
			//プレイヤープリファンスを削除する
			PlayerPrefs.DeleteKey(data);
		}
		return saveData.catByeBye;
	}



	//キングダムオープン
	public static void SetShopOpenData()
	{
		if(FriendIslandController.In())
		{
			return;
		}
		
		saveData.orderShopOpened = true;
	}

		//キングダムオープン
	public static bool GetShopOpenData()
	{
		string data = "ShopOpenData" + Property.SaveVersion();
		
		// ロード
		if (PlayerPrefs.HasKey(data) == true)
		{
			bool value_ = !(PlayerPrefs.GetInt(data, 0) == 1);
			
			saveData.orderShopOpened = value_;
			
			PlayerPrefs.DeleteKey(data);
		}
        
		return saveData.orderShopOpened;
	}
    
    public static string GetCurrentTutorialName(string key)
    {
		_LoadProgressFromPlayerPrefs(key);
		TutorialModel.Progress p;
		if (!saveData.progress.TryGetValue(key, out p))
		{
			// Null means no progress for this line, which TutorialStart treats as starting from
			// the first entry.
			return null;
		}
		return p.name;
    }
    
    public static void SetCurrentTutorialName(string key, string name)
    {
		if (FriendIslandController.In())
		{
			return;
		}
		_LoadProgressFromPlayerPrefs(key);
		
		TutorialModel.Progress p;
		if (!saveData.progress.TryGetValue(key, out p))
		{
			p = new TutorialModel.Progress();
			// A new entry made by a name write gets sub state -1, the same value
			// GetCurrentTutorialSubState returns for a missing line.
			p.subState = -1;
			saveData.progress.Add(key, p);
		}
		
		p.name = name;
    }
	
	private static void _LoadProgressFromPlayerPrefs(string key)
	{
		//チュートリアルの名前を読み込み
		string sName = _GetCurrentTutorialNameKey(key);
		if (!PlayerPrefs.HasKey(sName))
		{
			//存在しなければ、古いセーブデータ
			return;
		}
		//古いセーブデータを削除する
		string tutorialName = PlayerPrefs.GetString(sName);
		PlayerPrefs.DeleteKey(sName);
		
		
		//中断位置を読み込み
		string sSubState = _GetCurrentTutorialSubStateKey(key);
		// -1 marks no saved position when only the name key exists.
		int subState = -1;
		if (PlayerPrefs.HasKey(sSubState))
		{
			//存在しなければ、中断位置無し
			subState = PlayerPrefs.GetInt(sSubState);
			//e古いセーブデータを削除する
			PlayerPrefs.DeleteKey(sSubState);
		}
		
		TutorialModel.Progress p = new TutorialModel.Progress();
		p.name = tutorialName;
		p.subState = subState;
		saveData.progress.Add(key, p);
	}
	
	public static int GetCurrentTutorialSubState(string key)
    {
		_LoadProgressFromPlayerPrefs(key);
		TutorialModel.Progress p;
		if (!saveData.progress.TryGetValue(key, out p))
		{
			return -1;
		}
		return p.subState;
    }
    
    public static void SetCurrentTutorialSubState(string key, int subState)
    {
		if (FriendIslandController.In())
		{
			return;
		}
		_LoadProgressFromPlayerPrefs(key);
		
		TutorialModel.Progress p;
		if (!saveData.progress.TryGetValue(key, out p))
		{
			p = new TutorialModel.Progress();
			p.name = null;
			saveData.progress.Add(key, p);
		}
		
		p.subState = subState;
    }

    private static string _GetCurrentTutorialNameKey(string key)
	{
        // E.g. key "Main" gives "CurrentTutorial_Main" followed by Property.SaveVersion(); the sub
        // state key below adds an underscore before the version.
        return "CurrentTutorial_" + key + Property.SaveVersion();
	}

    private static string _GetCurrentTutorialSubStateKey(string name)
    {
        return "TutorialSubState_" + name + "_" + Property.SaveVersion();
    }
}
