//------------------------------------------------------------------------------
// ForceDispositionManager.cs
//------------------------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;

/** 強制配置クエスト用の管理を行います
@note
  処理は3段階
  Init() により初期化を行います
  IsForceDisposition() によりどのような配置オブジェクトがどこに置かれているか判定を行います
  Apply() により、全ての配置が行われたと申請します
  申請により、必要な配置が行われていない場合そのまま Init() ～ Apply() が行われます
  全ての配置が行なわれたことが確定するか、明示的な Quit() 呼出により処理が破棄されます
*/
public class ForceDispositionManager : MonoBehaviour {
	
	/// <summary>
	/// count is how many objects of this kind are already placed, and also the index of the next
	/// target cell in position. When it reaches position.Length the entry is removed.
	/// </summary>
	class Disposition {
		public int count;
		public Vector2Int[] position;
	}
	
	// 配置を必要とする物
	SortedDictionary<string, Disposition> dispositionTable = new SortedDictionary<string, Disposition>();
	
	// シーン内に実態をもつインスタンス
	static ForceDispositionManager sInstance;
	/// <summary>
	/// Holds the instance from Awake until Init promotes it to sInstance, so IsEnded stays true
	/// until Init runs.
	/// </summary>
	static ForceDispositionManager tmp;
	
    // 実態消失判定
    public static bool IsEnded
    {
        get
        {
            return (sInstance == null);
        }
    }
	
	/** 管理処理終了
	*/
	public static void Quit()
	{
		if (sInstance != null) {
			sInstance._Quit();
		}
	}
	
	/** 起動処理
	*/
	public void Awake()
	{
		// On a friend island the manager destroys itself and clears both statics, so Init then
		// does nothing.
		if (FriendIslandController.In()) {
			Destroy(base.gameObject);
			sInstance = null;
			tmp = null;
			return;
		}
		
		tmp = this;
	}

	/** 初期化
	@quit 処理を行わないフラグ
	*/
	public static void Init(bool quit)
	{
		if (tmp == null) {
			return;
		}
		
		// Destroying here triggers OnDestroy, which clears sInstance.
		if (quit) {
			Destroy(tmp.gameObject);
			return;
		}
		
		sInstance = tmp;
		var table = sInstance.dispositionTable;
		
		// SortedDictionary.Add throws on a repeated key, so Init must run only once per instance.
		// FIELD needs twelve cells, and each other kind needs one.
		table.Add("FIELD", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(12, 0),
				new Vector2Int(13, 0),
				new Vector2Int(12, 1),
				new Vector2Int(13, 1),

				new Vector2Int(10, 0),
				new Vector2Int(11, 0),
				new Vector2Int(10, 1),
				new Vector2Int(11, 1),
				new Vector2Int(10, 2),
				new Vector2Int(11, 2),
				new Vector2Int(10, 3),
				new Vector2Int(11, 3),
			},
		});
		
		table.Add("APIARY", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(18, 8),
			},
		});
		table.Add("BAKERY", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(17, 4),
			},
		});
		table.Add("COWPASTURE", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(19, 0),
			},
		});
		table.Add("DAIRY", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(19, 4),
			},
		});
		
		table.Add("MISSIONBOARD", new Disposition {
			count = 0,
			position = new Vector2Int[] {
				new Vector2Int(13, 11),
			},
		});
	}

	/** メモリ内処理
	*/
	public void Update()
	{
		// Entering move mode ends forced placement at once.
		if (PlayerController.IsMoveModeActived()) {
			_Quit();
		}
	}

	/** 配置状況チェック
	*/
	public static void Apply()
	{
		if (sInstance == null) {
			return;
		}
		var clear = new List<string>();
		
		// ItemListParam変換
		var divTable = new Dictionary<int, Disposition>();
		foreach (var pair in sInstance.dispositionTable) {
			// Counts are reset before recounting, so repeated Apply calls do not accumulate.
			pair.Value.count = 0;
			ItemListParam.InnerClass itemParam;
			if (GameController.TryGetItemByName(pair.Key, out itemParam)) {
				// Table names are converted to the ObjectName value that grids store in
				// m_ObjectType. Names not found in the item data are not counted.
				divTable[(int)itemParam.ObjectName] = pair.Value;
			}
		}

		// 設置をカウントアップ
		foreach (var grid in MapController.sInstance.GetAllGrids()) {
			var type = grid.m_ObjectType;
			if (type < 0) {
				continue;
			}
			
			Disposition disp;
			if (!divTable.TryGetValue(type, out disp)) {
				continue;
			}
			
			// The counts are rebuilt from the map grids, starting from zero.
			++disp.count;
		}
		
		// フィールドが4つセットない場合想定外の値となるので補正を行います
		Disposition field;
		if (sInstance.dispositionTable.TryGetValue("FIELD", out field)) {
			// Example: with 16 FIELD grids the count becomes 12, which equals the 12 target cells,
			// so FIELD is cleared below.
			field.count -= 4;
		}
		
		// 配置が終わったディスポジションのキーを除去
		foreach (var pair in sInstance.dispositionTable) {
			Disposition disp = pair.Value;
			// Entries that stay keep their recounted value as the next index used by
			// _IsForceDisposition.
			if (disp.position.Length <= disp.count) {
				clear.Add(pair.Key);
			}
		}
		
		foreach (var key in clear) {
			sInstance.dispositionTable.Remove(key);
		}
		
		// 配置数が0なら終了
		if (sInstance.dispositionTable.Count == 0) {
			sInstance._Quit();
		}
	}

	/** 強制配置チェック
	*/
	public static bool IsForceDisposition(ObjectManager obj, out Vector2Int pos)
	{
		if (sInstance != null) {
			return sInstance._IsForceDisposition(obj, out pos);
		}
		
		pos = new Vector2Int(0, 0);
		return false;
	}
	
	/** 消滅を確認
	*/
	void OnDestroy()
	{
		sInstance = null;
	}

	/** メモリ内処理破棄
	*/
	void _Quit()
	{
		Destroy(this.gameObject);
	}
	
	/** 強制配置チェック
	*/
	bool _IsForceDisposition(ObjectManager obj, out Vector2Int pos)
	{
		// 強制配置中の対象かをチェック
		Disposition disp;
		// Lookup is by GameObject name, so obj.name must equal a table key such as APIARY.
		var key = obj.name;
		if (!dispositionTable.TryGetValue(key, out disp)) {
			// 対象じゃない場合は配置固有情報を返す
			pos = new Vector2Int(0, 0);
			return false;
		}
		
		// 強制配置を行う
		var i = disp.count++;
		pos = disp.position[i];

		// すべて配置が終わったらDictionaryから除外する
		if (disp.position.Length <= i + 1) {
			dispositionTable.Remove(key);

			// 配置数が0なら終了
			if (dispositionTable.Count == 0) {
				_Quit();
			}
		}
		return true;
	}
}
