/*
 * Manages the accessories worn by a character GameObject. It instantiates accessory prefabs as
 * children of the Character's transform and keeps three collections in step: a name-to-instance
 * table, an ordered instance list, and a name-to-prefab table. Entry points that take a string
 * look up a resource through AccessoryResourceHolder and pass its Accessory component to the
 * prefab overloads, which do all the instantiating and registering. UnsetAccessory is the single
 * removal path and clears an entry from all three collections at once. The loading methods forward
 * priority, start, cancel, load and visibility requests to each worn accessory, and a coroutine
 * polls until loading completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterAccessoryManager : MonoBehaviour
{
    /// <summary>
    /// Resolved lazily from the same GameObject by the first call to SetAccessory or SetAccessory2.
    /// Until then it stays null, so SetActiveParts skips the animation resync.
    /// </summary>
    private Character m_Character;

    /// <summary>Map{Item名, Accessory}</summary>
    Dictionary<string, Accessory> m_AccessoryTable = new Dictionary<string, Accessory>();

    /// <summary>
    /// Holds the same instances as m_AccessoryTable's values, in insertion order. The loading and
    /// activation loops iterate this list, while name lookups go through the table.
    /// </summary>
    List<Accessory> m_AccessoryList = new List<Accessory>();

    /// <summary>
    /// タイトル、ローディング画面用
    /// </summary>
    Dictionary<string, Accessory> m_AccessoryPrefabList = new Dictionary<string, Accessory>();



    /// <summary>
    /// Returns true exactly when at least one accessory is registered.
    /// </summary>
    public bool CanUnset()
    {
        return IsAnyWearing();
    }

    /// <summary>
    /// Each entry goes through the prefab overload of SetAccessory, so an entry whose prefab name
    /// is already worn is skipped instead of duplicated.
    /// </summary>
    public void SetAccessories(List<Accessory> accessories, bool isGameLayer = true, Color? color = null)
    {
        foreach (Accessory accessory in accessories)
        {
            SetAccessory(accessory, isGameLayer, color);
        }
    }

    /// <summary>
    /// ロードしていないアクセサリをセットする
    /// リソースからロードしてセットする
    /// </summary>
    public void SetAccessory(string name, bool isGameLayer = true, Color? color = null)
    {

        // Exits early, before any resource lookup, when something is already registered under this
        // name.
        if (IsWearing(name) == true)
        {
            Debug.Log("@@@@ IsWearing " + name);
            return;
        }


        // A missing resource returns silently. A resource without an Accessory component logs a
        // warning and returns.
        GameObject resource = AccessoryResourceHolder.I.GetAccessoryResource(name);

        if (resource == null)
        {
            return;
        }

        Accessory prefab = resource.GetComponent<Accessory>();

        if (prefab == null)
        {
            Debug.LogWarning("@@@@ " + name + " isn't contain the Accessory.");
            return;
        }

        // The prefab overload registers the instance under the prefab's own name, not under the
        // name passed here.
        SetAccessory(prefab, isGameLayer, color);
    }


    /// <summary>
    /// ロードしていないアクセサリをセットする
    /// リソースからロードしてセットする
    /// </summary>
	public GameObject SetAccessory2(string name, string accName, bool isGameLayer = true, Color? color = null)
    {

        // This check uses the resource name, while the prefab overload checks accName. The method
        // returns null whenever nothing new is instantiated.
        if (IsWearing(name) == true)
        {
            Debug.Log("@@@@ IsWearing " + name);
            return null;
        }


        GameObject resource = AccessoryResourceHolder.I.GetAccessoryResource(name);

        if (resource == null)
        {
			return null;
        }

        Accessory prefab = resource.GetComponent<Accessory>();

        if (prefab == null)
        {
            Debug.LogWarning("@@@@ " + name + " isn't contain the Accessory.");
            return null;
        }

		// The instance is keyed by accName instead of the prefab name, so one prefab can be
		// registered several times under different keys.
		return SetAccessory2(prefab, accName, isGameLayer, color);
    }



    public void SetWearAccessory(string name, bool isGameLayer = true, Color? color = null)
    {
        // Null or empty names return before any resource lookup.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        GameObject resource = AccessoryResourceHolder.I.GetAccessoryResource(name);

        if (resource == null)
        {
            return;
        }

        // The resource must carry a WearAccessoryInfo. Its AccessoryList supplies the prefabs to
        // instantiate, and the optional color is applied to each of them.
        WearAccessoryInfo info = resource.GetComponent<WearAccessoryInfo>();

        if (info == null)
        {
            Debug.LogWarning("@@@@ " + name + " isn't contain the WearAccessoryInfo.");
            return;
        }

        SetAccessories(info.AccessoryList, isGameLayer, color);
    }

    public void SetCatColorParts(string name, Color color, bool isGameLayer = true)
    {
        // Any name other than "BASE" is treated as a wear-accessory resource. "BASE" instead tints
        // the character's own sprite, its hand colors and its shadow.
        if (!name.Equals("BASE"))
        {
            SetWearAccessory(name, isGameLayer, color);
        }
        else
        {
            exSprite charSprite = transform.GetComponent<exSprite>();
            if (charSprite != null)
            {
                charSprite.color = color;
                if (!isGameLayer)
                {
                    // Outside the game layer only the body sprite moves to "Nyanko UI"; its
                    // children are left on their layers.
                    charSprite.gameObject.layer = LayerMask.NameToLayer("Nyanko UI");
                }
            }
            CharacterAnimeManager anime = GetComponent<CharacterAnimeManager>();
            // The hand colors are stored on CharacterAnimeManager rather than being applied to a
            // sprite here.
            anime.handFrontRightColor = color;
            anime.handMaskColor = color;

            Transform shadowTrans = transform.FindChild("Shadow");

            if (shadowTrans != null)
            {
                charSprite = shadowTrans.GetComponent<exSprite>();
                // When isGameLayer is false, the shadow gets alpha 0, which hides it while keeping
                // the object in place.
                if (charSprite != null && !isGameLayer)
                {
                    charSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0);
                }
            }

        }
    }

    /// <summary>
    /// Colors the given accessories directly and does not read or change the registered
    /// collections.
    /// </summary>
    public void SetColor(List<Accessory> accessories, Color color)
    {
        foreach (Accessory accessory in accessories)
        {
            accessory.SetColor(color);
        }
    }

    /// <summary>
    /// Instantiates the prefab under the Character's transform at the local origin and applies the
    /// optional color. It then sets the chosen layer on the instance and on every descendant, and
    /// records the instance in all three collections under the prefab's name.
    /// </summary>
    public void SetAccessory(Accessory accessoryPrefab, bool isGameLayer = true, Color? color = null)
    {

        if (m_Character == null)
        {
            m_Character = GetComponent<Character>();
        }

        if (IsWearing(accessoryPrefab.name) == true)
        {
            return;
        }

        var accessory = Instantiate(accessoryPrefab);
        // Unity appends "(Clone)" to instantiated names. Stripping it keeps the instance name
        // equal to the registration key, and UnsetAccessory(name) in ChangeAccessory relies on
        // that.
        accessory.name = accessory.name.Replace("(Clone)", string.Empty);

        var accessoryTransform = accessory.transform;
        accessoryTransform.parent = m_Character.transform;
        accessoryTransform.localPosition = Vector3.zero;

        if (color != null)
        {
            accessory.SetColor(color.Value);
        }

        // "Game" is used for play. Any other use, such as UI screens, gets "Nyanko UI".
        int layer = isGameLayer
            ? LayerMask.NameToLayer("Game")
            : LayerMask.NameToLayer("Nyanko UI");

        accessory.gameObject.layer = layer;

        // Covers all descendants so that nested renderers end up on the same layer as the root.
        foreach (var descendant in TransformUtil.FindChildRecursive(accessory.transform))
        {
            descendant.gameObject.layer = layer;
        }

        // Dictionary.Add throws on a duplicate key, so the IsWearing check above is what makes
        // repeated calls harmless.
        m_AccessoryTable.Add(accessoryPrefab.name, accessory);
        m_AccessoryList.Add(accessory);
        m_AccessoryPrefabList.Add(accessoryPrefab.name, accessoryPrefab);
    }

	/// <summary>
	/// Follows the same steps as the prefab overload of SetAccessory, with three differences: the
	/// name and key come from accName, the instance is flagged with SetDisableSave(true), and the
	/// new GameObject is returned. It returns null if accName is already worn.
	/// </summary>
	public GameObject SetAccessory2(Accessory accessoryPrefab, string accName, bool isGameLayer = true, Color? color = null)
    {

        if (m_Character == null)
        {
            m_Character = GetComponent<Character>();
        }

        if (IsWearing(accName) == true)
        {
            return null;
        }

        var accessory = Instantiate(accessoryPrefab);
        accessory.name = accName;
		// Instances flagged here are skipped by GetWearAccessoryInfoIds, so they never reach the
		// returned id array.
		accessory.SetDisableSave(true);

        var accessoryTransform = accessory.transform;
        accessoryTransform.parent = m_Character.transform;
        accessoryTransform.localPosition = Vector3.zero;

        if (color != null)
        {
            accessory.SetColor(color.Value);
        }

        int layer = isGameLayer
            ? LayerMask.NameToLayer("Game")
            : LayerMask.NameToLayer("Nyanko UI");

        accessory.gameObject.layer = layer;

        foreach (var descendant in TransformUtil.FindChildRecursive(accessory.transform))
        {
            descendant.gameObject.layer = layer;
        }

        m_AccessoryTable.Add(accName, accessory);
        m_AccessoryList.Add(accessory);

        m_AccessoryPrefabList.Add(accName, accessoryPrefab);

		return accessory.gameObject;
    }


    /// <summary>
    /// Unknown names are ignored. Otherwise the entry leaves all three collections before its
    /// GameObject is destroyed.
    /// </summary>
    public void UnsetAccessory(string name)
    {
        Accessory accessory;

        if (m_AccessoryTable.TryGetValue(name, out accessory) == false)
        {
            return;
        }

        m_AccessoryList.Remove(accessory);
        m_AccessoryTable.Remove(name);
        m_AccessoryPrefabList.Remove(name);

        // Unity's Destroy takes effect at the end of the frame, but the entry is already gone from
        // the collections, so IsWearing reports false at once.
        Destroy(accessory.gameObject);
    }

    public void UnsetHead()
    {
        UnsetParts("HEAD");
    }

    public void UnsetBody()
    {
        UnsetParts("BODY");
    }

    private void UnsetParts(string _start)
    {
        // Matching keys are copied out first because UnsetAccessory removes entries from
        // m_AccessoryTable, and changing a dictionary while its Keys are enumerated throws. For
        // example, keys "HEAD_A", "BODY_B" and "HEAD_C" with prefix "HEAD" give count 2, and the
        // first and third keys are removed.
        string[] keys = new string[m_AccessoryTable.Count];
        int count = 0;

        foreach (var key in m_AccessoryTable.Keys)
        {
            if (key.StartsWith(_start))
            {
                keys[count++] = key;
            }
        }

        for (int i = 0; i < count; i++)
        {
            UnsetAccessory(keys[i]);
        }
    }

    public void UnSetAccessoryAll()
    {
        // Takes the same snapshot approach as UnsetParts, but copies every key.
        string[] keys = new string[m_AccessoryTable.Count];

        int count = 0;

        foreach (var key in m_AccessoryTable.Keys)
        {
            keys[count++] = key;
        }

        foreach (var key in keys)
        {
            UnsetAccessory(key);
        }
    }

    /// <summary>
    /// Looks up the registration key, which is the prefab name for SetAccessory and accName for
    /// SetAccessory2.
    /// </summary>
    public bool IsWearing(string name)
    {
        return m_AccessoryTable.ContainsKey(name);
    }


    /// <summary>
    /// 特殊アニメの存在確認
    /// </summary>
    public bool HasSpecialMotion()
    {
        foreach (var accessory in m_AccessoryList)
        {
            // Returns true at the first worn accessory whose info names a motion other than
            // CharaAnime.None. An empty list gives false.
            if (accessory.wearAccessoryInfo.SpecialMotion != CharaAnime.None)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 身に着けているアクセサリに関する情報を取得する
    /// </summary>
    public List<WearAccessoryInfo> GetWearAccessoryInfos()
    {
        List<WearAccessoryInfo> wearInfos = new List<WearAccessoryInfo>();

        foreach (var accessory in m_AccessoryList)
        {
            // Several accessories may reference the same WearAccessoryInfo. Contains keeps each
            // info once, in first-seen order.
            if (wearInfos.Contains(accessory.wearAccessoryInfo) == false)
            {
                wearInfos.Add(accessory.wearAccessoryInfo);
            }
        }
        return wearInfos;
    }

    /// <summary>
    /// 装着しているアクセサリで保有している特殊アニメーションの情報を取得する
    /// </summary>
    public List<WearAccessoryInfo> GetSpecialMotions()
    {
        List<WearAccessoryInfo> results = new List<WearAccessoryInfo>();

        foreach (var accessory in m_AccessoryList)
        {
            // Uses the same de-duplication as GetWearAccessoryInfos, limited to infos that carry a
            // special motion.
            if (accessory.wearAccessoryInfo.SpecialMotion == CharaAnime.None)
            {
                continue;
            }
            if (results.Contains(accessory.wearAccessoryInfo) == false)
            {
                results.Add(accessory.wearAccessoryInfo);
            }
        }
        return results;
    }
    #region ACCESSORY_PARTS pattern 2

    /// <summary>
    /// 装着するアクセサリの変更
    /// </summary>
    /// <param name="catpos">猫の座標情報。</param>
    public void ChangeAccessory(Vector3 catpos)
    {
		// Only the first worn accessory is handled, and nothing happens when none is worn.
		var accessory = this.GetAccessoryList().FirstOrDefault(_ => true);
		if (accessory != null)
		{

			var name = accessory.name.Replace ("(Clone)", string.Empty);
            // The item name is rebuilt as "WEAR" plus the accessory name and handed to
            // GameController together with catpos, before that accessory is unset.
            GameController.sInstance.AccessoryReposit(GameController.GetItemNameByName("WEAR" + name), catpos);
			this.UnsetAccessory (name);
		}
    }
    #endregion

    /// <summary>
    /// 何か一つでも装着しているか
    /// </summary>
    private bool IsAnyWearing()
    {
        return m_AccessoryTable.Count > 0;
    }
    #region
    //-----pattern1

    /// <summary>
    /// アクセサリリストの取得
    /// </summary>
    public List<Accessory> GetAccessoryList()
    {
        // Returns the internal list itself, not a copy, so changes made through SetAccessory or
        // UnsetAccessory show up in it immediately.
        return m_AccessoryList;
    }

	public List<Accessory> GetAccessoryPrefabList()
    {
        // Builds a new list from the prefab table's values on each call.
        return m_AccessoryPrefabList.Values.ToList();
    }

    public int[] GetWearAccessoryInfoIds()
    {
        // ダブり防止
        Dictionary<string, WearAccessoryInfo> dic = new Dictionary<string, WearAccessoryInfo>();

        // Null entries are logged and skipped. Infos are de-duplicated by name, and accessories
        // flagged through SetDisableSave are left out.
        foreach (var accessory in m_AccessoryList)
        {
			if (accessory == null)
			{
				Debug.LogError("@@@ accessory is null." );
				continue;
			}
			if (dic.ContainsKey (accessory.wearAccessoryInfo.name)) 
			{
				continue;
			}
			if (accessory.CheckDisableSave () == true) 
			{
				continue;
			}
			dic.Add (accessory.wearAccessoryInfo.name, accessory.wearAccessoryInfo);
        }

		var ret = new int[dic.Count];
		int i = 0;
		foreach (var info in dic.Values)
        {
            // Each id is the info's item value offset by AccessoryUtil.BEGIN_ITEM_ID. For example,
            // an item value of BEGIN_ITEM_ID + 5 yields 5. The order follows the dictionary's
            // enumeration.
            ret[i] = (int) info.ToItemList() - AccessoryUtil.BEGIN_ITEM_ID;
            i++;
        }

		return ret;
    }
    #endregion

    // layer を変更する
    public void SetLayer(string layerName)
    {

        // NameToLayer returns -1 for a layer name that is not defined.
        int layer = LayerMask.NameToLayer(layerName);

        foreach (var item in m_AccessoryTable)
        {
            // As in SetAccessory, the accessory's own root object and all its children are changed.
            item.Value.gameObject.layer = layer;
            _SetLayer(item.Value.transform, layer);
        }
    }

    // layer を変更する
    void _SetLayer(UnityEngine.Transform t, int n)
    {
        // Enumerating a Transform yields only its direct children; the recursion reaches every
        // deeper level.
        foreach (Transform child in t)
        {
            child.gameObject.layer = n;
            _SetLayer(child, n);
        }

    }

    public void SetActiveParts(bool act, AccessoryPart part)
    {
        List<Accessory> all = GetAccessoryList();

        foreach (Accessory gear in all)
        {
            // Toggles each accessory whose part AccessoryPartUtil.IsHeadContain accepts.
            if (AccessoryPartUtil.IsHeadContain(gear.part))
            {
                gear.gameObject.SetActive(act);
            }
        }

        if (act == true)
        {
            // The resync runs only on activation, calling SyncAccessoryAnime2 and then
            // SyncAccessoryAnime. It needs m_Character to be resolved and to have an anime
            // manager.
            if (null != m_Character && null != m_Character.animeManager)
            {
                m_Character.animeManager.SyncAccessoryAnime2();
                m_Character.animeManager.SyncAccessoryAnime();
            }
        }
    }

    public void SetActiveParts(bool act, Accessory target)
    {
        List<Accessory> all = GetAccessoryList();

        foreach (Accessory gear in all)
        {
            // Only the entry equal to target is toggled. The resync below then follows the same
            // rule as in the part-based overload.
            if (gear.Equals(target))
            {
                gear.gameObject.SetActive(act);
            }
        }

        if (act == true)
        {
            if (null != m_Character && null != m_Character.animeManager)
            {
                m_Character.animeManager.SyncAccessoryAnime2();
                m_Character.animeManager.SyncAccessoryAnime();
            }
        }
    }

    public void SetActiveParts(bool act)
    {
        List<Accessory> all = GetAccessoryList();

        // Toggles every worn accessory without resyncing animations.
        foreach (Accessory gear in all)
        {
            gear.gameObject.SetActive(act);
        }
    }


    /// <summary>
    /// 装着しているアクセサリから同じ部位の装備を外す
    /// </summary>
    public void UnSetSamePart(WearAccessoryInfo nextWearInfo)
    {
        // Collects each worn info that shares a slot group with nextWearInfo (head, eye, mouth,
        // upper body or lower body), then unsets every accessory of those infos. An info that
        // matches several groups may be collected more than once. The repeated UnsetAccessory
        // calls then find nothing and return.
        List<WearAccessoryInfo> unsetTarget = new List<WearAccessoryInfo>();

        List<WearAccessoryInfo> wearInfos = GetWearAccessoryInfos();

        if (AccessoryPartUtil.IsHeadContain(nextWearInfo.Part))
        {
            foreach (var wearInfo in wearInfos)
            {
                if (AccessoryPartUtil.IsHeadContain(wearInfo.Part))
                {
                    unsetTarget.Add(wearInfo);
                }
            }
        }

        if (AccessoryPartUtil.IsEyeContain(nextWearInfo.Part))
        {
            foreach (var wearInfo in wearInfos)
            {
                if (AccessoryPartUtil.IsEyeContain(wearInfo.Part))
                {
                    unsetTarget.Add(wearInfo);
                }
            }
        }

        if (AccessoryPartUtil.IsMouthContain(nextWearInfo.Part))
        {
            foreach (var wearInfo in wearInfos)
            {
                if (AccessoryPartUtil.IsMouthContain(wearInfo.Part))
                {
                    unsetTarget.Add(wearInfo);
                }
            }
        }

        if (AccessoryPartUtil.IsBodyUpContain(nextWearInfo.Part))
        {
            foreach (var wearInfo in wearInfos)
            {
                if (AccessoryPartUtil.IsBodyUpContain(wearInfo.Part))
                {
                    unsetTarget.Add(wearInfo);
                }
            }
        }

        if (AccessoryPartUtil.IsBodyDownContain(nextWearInfo.Part))
        {
            foreach (var wearInfo in wearInfos)
            {
                if (AccessoryPartUtil.IsBodyDownContain(wearInfo.Part))
                {
                    unsetTarget.Add(wearInfo);
                }
            }
        }

        foreach (var wearInfo in unsetTarget)
        {
            // Accessories are unset by their names, which match the keys that SetAccessory
            // registers under.
            wearInfo.AccessoryList.ForEach(gear => UnsetAccessory(gear.name));
        }
    }
    #region loading.

    public bool IsLoadComplete(out bool failed, AccessoryPart parts = AccessoryPart.NONE)
    {
        List<Accessory> all = GetAccessoryList();
        failed = false;

        if (all == null)
        {
            return false;
        }

        // Returns false at the first accessory still loading, and failed then carries that
        // accessory's flag. With a part given, only accessories of exactly that part are checked.
        // Null entries are skipped, and an empty list counts as complete.
        foreach (var item in all)
        {
            if (item != null)
            {
                if (parts != AccessoryPart.NONE)
                {
                    if (parts == item.part && !item.IsLoadComplete(out failed))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!item.IsLoadComplete(out failed))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// ロードの優先度を指定する
    /// </summary>
    public void SetPriority(DynamicAtlas.ResourceLoader.PRIORITY priority)
    {
        // Each non-null accessory gets the same priority. Reset, StartLoad and CancelLoad below
        // follow this same loop.
        List<Accessory> all = this.GetAccessoryList();
        if (all == null)
        {
            return;
        }

        foreach (var item in all)
        {
            if (item != null)
            {
                item.SetPriority(priority);
            }
        }
    }

    /// <summary>
    /// ロード情報のリセット
    /// </summary>
    public void Reset()
    {
        List<Accessory> all = this.GetAccessoryList();
        if (all == null)
        {
            return;
        }

        foreach (var item in all)
        {
            if (item != null)
            {
                // Only per-accessory state is reset; the registered collections stay unchanged.
                item.Reset();
            }
        }
    }

    /// <summary>
    /// アクセサリの読込み開始
    /// </summary>
    public void StartLoad()
    {
        List<Accessory> all = this.GetAccessoryList();
        if (all == null)
        {
            return;
        }

        foreach (var item in all)
        {
            if (item != null)
            {
                item.StartLoad();
            }
        }
    }

    /// <summary>
    /// アクセサリの読込み中止
    /// </summary>
    public void CancelLoad()
    {
        List<Accessory> all = this.GetAccessoryList();
        if (all == null)
        {
            return;
        }

        foreach (var item in all)
        {
            if (item != null)
            {
                item.CancelLoad();
            }
        }
    }

    public bool ReqLoad(AccessoryPart parts = AccessoryPart.NONE)
    {
        List<Accessory> all = this.GetAccessoryList();
        if (all == null)
        {
            return false;
        }

        // With a part given, only accessories of exactly that part are requested; NONE requests
        // all of them. The method returns true whenever the list exists, which the field
        // initializer guarantees.
        foreach (var item in all)
        {
            if (parts != AccessoryPart.NONE)
            {
                if (item != null && item.part == parts)
                {
                    item.ReqLoad();
                }
            }
            else
            {
                if (item != null)
                {
                    item.ReqLoad();
                }
            }
        }

        return true;
    }

    public bool ReqVisible()
    {
        List<Accessory> all = null;
        bool failed = false;

        // 読込みが完全に終わってなければ
        if (!this.IsLoadComplete(out failed))
        {
            // If loading has failed, visibility is still requested for every accessory, but false
            // is returned so callers treat the request as not finished.
            if (failed)
            {
                // アイコン自体が表示されないと描画タイミングが来ない可能性があるため、
                // 仮（真っ白）でも表示する。
                all = this.GetAccessoryList();
                if (all != null)
                {
                    foreach (var item in all)
                    {
                        if (item != null)
                        {
                            item.ReqVisible();
                        }
                    }
                }
            }

            return false;
        }

        all = this.GetAccessoryList();
        if (all == null)
        {
            return false;
        }

        foreach (var item in all)
        {
            if (item != null)
            {
                item.ReqVisible();
            }
        }

        return true;
    }

    public void ReqVisibleOnLoadComplete()
    {
        // Stopping by name first keeps at most one polling coroutine running. StopCoroutine with a
        // string only stops coroutines that were started by that name, which is why both calls use
        // the string form.
        this.StopCoroutine("UpdateVisibleOnLoadComplete");
        this.StartCoroutine("UpdateVisibleOnLoadComplete");
    }

    private IEnumerator UpdateVisibleOnLoadComplete()
    {
        // Checks immediately and then once per second until IsLoadComplete succeeds. At that point
        // it calls ReqVisible and ends.
        while (true) 
        {
            var isLoadFailed = false;
            if (this.IsLoadComplete(out isLoadFailed))
            {
                this.ReqVisible();
                break;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    #endregion loading

}
