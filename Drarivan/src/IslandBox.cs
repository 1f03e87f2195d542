using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Island box.
/// </summary>
public class IslandBox : MonoBehaviour {

	/// <summary>
	/// The island scale.
	/// </summary>
	[SerializeField]
	private Vector3[] islandScale;

	/// <summary>
	/// The island icon prefab.
	/// </summary>
	[SerializeField]
	private GameObject islandIconPrefab;

	/// <summary>
	/// The island parent.
	/// </summary>
	[SerializeField]
	private Transform islandParent;

	/// <summary>
	/// The zoom.
	/// </summary>
	[SerializeField]
	private float visitZoom = 3.0f;

	/// <summary>
	/// The visit zoom time.
	/// </summary>
	[SerializeField]
	private float visitZoomTime = 1.0f;

	private Dictionary<int, GameObject> id2island = new Dictionary<int, GameObject>();

	/// <summary>
	/// The island array.
	/// </summary>
	private GameObject[] islandArray;

	/// <summary>
	/// The cache islands.
	/// </summary>
	private Stack<GameObject> cacheIslands = new Stack<GameObject>();

	/// <summary>
	/// The groups.
	/// </summary>
	private IslandGroup[] groups;

	/// <summary>
	/// The index of the position.
	/// </summary>
	public int PositionIndex;

	/// <summary>
	/// The processing visit.
	/// </summary>
	private bool processingVisit;

	/// <summary>
	/// Gets the info.
	/// </summary>
	/// <returns>The info.</returns>
	/// <param name="index">Index.</param>
	private IslandGroup _GetGroup(int index) {
		// The child groups are looked up once, inactive ones included, and cached. Groups added
		// later are not seen.
		if(this.groups == null){
			this.groups = this.transform.GetComponentsInChildren<IslandGroup>(true);
		}
		return this.groups[index];
	}

	/// <summary>
	/// Visit the specified icon.
	/// </summary>
	/// <param name="icon">Icon.</param>
	public void Visit(FriendIslandIcon icon){
		// processingVisit is never cleared here, so only the first Visit on this box starts a
		// zoom.
		if(this.processingVisit){
			return;
		}
		this.processingVisit = true;
		this.StartCoroutine(this._ZoomRoutine(icon));
	}

	/// <summary>
	/// Resets the position and scale.
	/// </summary>
	private void _ResetPositionAndScale(){
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// _s the zoom routine.
	/// </summary>
	/// <returns>The zoom routine.</returns>
	/// <param name="icon">Icon.</param>
	private IEnumerator _ZoomRoutine(FriendIslandIcon icon){
		// Zooming by the factor visitZoom about the parent origin moves a point p to p*visitZoom,
		// so offsetting by -p*visitZoom keeps the icon (shifted 40 units down) centred. For
		// example, with p=(100,200) and zoom 3 the target is (-300,-480).
		var target = (icon.transform.localPosition + new Vector3(0.0f, -40.0f, 0.0f)) * -this.visitZoom;
		SoundManager.GetInstance().FadeoutBGM(this.visitZoomTime, null);
		this.DisableFireworkTrail();
		var currentTime = 0.0f;
		// The last frame before currentTime reaches visitZoomTime leaves progress below 1, so the
		// box stops just short of the full target before MoveIsland is called.
		while(currentTime < this.visitZoomTime){
			var progress = currentTime/this.visitZoomTime;
			this.transform.localPosition = Vector3.Lerp(Vector3.zero, target, progress);
			var scale = Vector3.one * Mathf.Lerp(1.0f, this.visitZoom, progress);
			scale.z = 1.0f;
			this.transform.localScale = scale;
			yield return null;
			currentTime += Time.deltaTime;
		}
		FriendIslandController.MoveIsland(icon.userId.ToString(), icon.DetailInfo, false);
	}

	/// <summary>
	/// Gets the islands.
	/// </summary>
	/// <returns>The islands.</returns>
	private IEnumerable<FriendIslandIcon> _GetIslands(){
		foreach(Transform island in this.islandParent){
			var icon = island.GetComponent<FriendIslandIcon>();
			if(icon != null){
				yield return icon;
			}
		}
	}

	/// <summary>
	/// Shows the island name.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ShowIslandName(bool show){
		foreach(var icon in this._GetIslands()){
			icon.ShowName(show);
		}
	}

	/// <summary>
	/// Disables the firework trail.
	/// </summary>
	public void DisableFireworkTrail(){
		foreach(var icon in this._GetIslands()){
			icon.DisableFireworksTrail();
		}
	}

	/// <summary>
	/// Gets the game object from user identifier.
	/// </summary>
	/// <returns>The game object from user identifier.</returns>
	/// <param name="userId">User identifier.</param>
	public GameObject GetGameObjectFromUserId(int userId){
		for (int i = 0; i < islandArray.Length; i++) {
			if(this.islandArray[i] == null){
				continue;
			}
			var icon = this.islandArray[i].GetComponent<FriendIslandIcon>();
			if(icon.userId == userId){
				return icon.gameObject;
			}
		}
		return null;
	}
	/// <summary>
	/// Sets the new friend island.
	/// </summary>
	/// <returns>The new friend island.</returns>
	/// <param name="info">Information.</param>
	/// <param name="delay">If set to <c>true</c> delay.</param>
		public int SetNewFriendIsland(FriendListInfoModel info, bool delay){
		var emptySlots = new List<int> ();
		for (int i = 0; i < islandArray.Length; i++) {
			if (this.islandArray[i] == null) {
				emptySlots.Add (i);
			}
		}
		// This throws if every slot is already filled, because Random.Range(0,0) returns 0 and
		// indexing an empty list fails.
		var index = emptySlots [UnityEngine.Random.Range (0, emptySlots.Count)];
		this._SetIsland (info, index, false, delay);	
		return index;
	}

	/// <summary>
	/// Sets the island.
	/// </summary>
	/// <param name="info">Information.</param>
	/// <param name="index">Index.</param>
	/// <param name="my">If set to <c>true</c> my.</param>
	/// <param name="openAnimeDelay">If set to <c>true</c> open anime delay.</param>
	private void _SetIsland(FriendListInfoModel info, int index, bool my, bool openAnimeDelay){
		if(info == null || info.friendDetail == null){
			return;
		}
		// An occupied slot is never overwritten, so a later info for the same index is dropped.
		if(islandArray[index] != null){
			return;
		}
		var island = this._GetIsland();
		var iconScript = island.GetComponent<FriendIslandIcon>();
		
		var extendFieldLv = info.friendDetail.extendFieldLv;
		iconScript.Setup (
			this, 
			info,
			my,
			this.islandScale[Mathf.Clamp(extendFieldLv, 0, this.islandScale.Length - 1)],
			false 
			);
		var trans = island.transform;
		// The parent is set before localPosition so that the group position is taken in
		// islandParent's space.
		trans.parent = this.islandParent;
		trans.localPosition = this._GetGroup(this.PositionIndex).GetPosition(index);
		trans.localScale = Vector3.one;
		iconScript.ShowName (true);

		this.islandArray[index] = iconScript.gameObject;
		if (my) {
			iconScript.ResetOpenAnimation();
		} else {
			iconScript.PlayOpenAnimation (openAnimeDelay);
		}	
	}

	/// <summary>
	/// Clears the islands.
	/// </summary>
	private void _ClearIslands(){
		// 座標を直接参照をクリアする場合はこちら
		if (islandArray != null) {
			// Slots are cleared first so that lookups by user id stop finding released islands.
			for (int i = 0; i < islandArray.Length; i++) {
				islandArray [i] = null;
			}
		}

		foreach (Transform child in islandParent){
			// Only active children are released. Inactive ones are already in cacheIslands, and
			// pushing them again would hand one object out twice.
			if(child.gameObject.activeSelf)
				this._ReleaseIsland(child.gameObject);
		}
	}

	/// <summary>
	/// Releases the island.
	/// </summary>
	/// <param name="island">Island.</param>
	private void _ReleaseIsland(GameObject island){
		// Pooled islands stay under islandParent while inactive, which is why _GetIslands can
		// still return them.
		island.SetActive (false);
		this.cacheIslands.Push (island);
	}

	/// <summary>
	/// Gets the island.
	/// </summary>
	/// <returns>The island.</returns>
	private GameObject _GetIsland(){
		if (this.cacheIslands.Count > 0) {
			// A reused island keeps the state from its last Setup. _SetIsland calls Setup again
			// before it is shown.
			var island = this.cacheIslands.Pop ();
			island.SetActive (true);
			return island;
		} else {
			return Object.Instantiate(this.islandIconPrefab);
		}
	}

	/// <summary>
	/// Clears the islands.
	/// </summary>
	public void ClearIslands(){
		this._ResetPositionAndScale();
		this._ClearIslands();
	}


	/// <summary>
	/// Sets the islands.
	/// </summary>
	/// <param name="islands">Islands.</param>
	public void SetIslands(FriendListInfoModel[] islands, int myIslandIndex = -1){
		if (islands == null){
			return;
		}
		if(this.islandArray != null){
			this._ClearIslands();
		}
		// Null entries leave their slot empty, and SetNewFriendIsland can fill those slots later.
		this.islandArray = new GameObject[islands.Length];
		for(int i=0; i<islands.Length; i++){
			if(islands[i] == null){
				continue;
			}
			var my = myIslandIndex == i;
			// Only friends' islands play the delayed open animation, while the player's own island
			// is reset instead.
			this._SetIsland(islands[i], i, my, !my);
		}
	}

	/// <summary>
	/// Gets my island.
	/// </summary>
	/// <returns>The my island.</returns>
	public FriendIslandIcon GetMyIsland(){
		foreach (var icon in this._GetIslands()) {
			// The activeSelf check skips pooled islands, which stay parented but inactive.
			if(icon.gameObject.activeSelf && icon.MyIsland){
				return icon;
			}
		}
		return null;
	}
}
