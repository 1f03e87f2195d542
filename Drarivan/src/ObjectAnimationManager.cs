/*
 * Drives child ObjectAnimation objects from the exSpriteAnimation on the same GameObject. Awake
 * registers every child, inactive ones included, in a table keyed by sprite clip name. Each Sync
 * call looks up the current sprite clip and, when the clip changes, hides the targets of the list
 * synced before. It then applies the matching frame's value, transform and visibility to each
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectAnimationManager : MonoBehaviour {
	
	public class AnimeInfo {
		public GameObject     target;
		public ObjectAnimation animation;
		public ObjectAnimationClip clip;
	}

	private exSpriteAnimation spriteAnimation;
	private Dictionary<string, List<AnimeInfo>> table = new Dictionary<string, List<AnimeInfo>> ();

	private void Awake () {
		spriteAnimation = GetComponent<exSpriteAnimation> ();
		// Without a sprite animation the manager removes itself.
		if (spriteAnimation == null) {
			Destroy (this);
			return;
		}

		foreach (ObjectAnimation objectAnimation in GetComponentsInChildren<ObjectAnimation> (true)) {
			Register (objectAnimation);
		}
	}

	public void Register (ObjectAnimation objectAnimation) {
		foreach (ObjectAnimationClip clip in objectAnimation.clips) {
			List<AnimeInfo> infoList;
			// Every clip needs syncTarget set, because its name is the table key.
			if (!table.TryGetValue (clip.syncTarget.name, out infoList)) {
				infoList = new List<AnimeInfo> ();
				table.Add (clip.syncTarget.name, infoList);
			}

			AnimeInfo animeInfo = new AnimeInfo ();
			animeInfo.target = objectAnimation.gameObject;
			animeInfo.animation = objectAnimation;
			animeInfo.clip = clip;

			infoList.Add (animeInfo);
		}
	}

	public void Unregister (ObjectAnimation objectAnimation) {
		foreach (ObjectAnimationClip clip in objectAnimation.clips) {
			List<AnimeInfo> infoList;
			if (!table.TryGetValue (clip.syncTarget.name, out infoList)) {
				continue;
			}

			// Removes only the first entry for each clip, so an animation registered twice needs
			// two calls. Lists left empty are dropped from the table.
			for (int i = 0; i < infoList.Count; ++i) {
				if (infoList[i].clip == clip) {
					infoList.RemoveAt(i);
					break;
				}
			}
			if (infoList.Count <= 0) {
				table.Remove(clip.syncTarget.name);
			}
		}
	}

	private List<AnimeInfo> beforeAnimeInfoList;
	/// <summary>
	/// Hides each target of the last synced list and clears its current clip and value.
	/// </summary>
	private void _Reset(){
		if(beforeAnimeInfoList != null){
			foreach (AnimeInfo info in beforeAnimeInfoList) {
				info.target.SetActive(false);
				info.animation.current = null;
				info.animation.value = 0f;
			}
			beforeAnimeInfoList = null;
		}
	}

	public void Sync () {
		if (spriteAnimation == null) {
			return;
		}
		exSpriteAnimState state = spriteAnimation.GetCurrentAnimation ();
		if (state == null || state.clip == null) {
			return;
		}

		List<AnimeInfo> infoList;
		if (!table.TryGetValue (state.clip.name, out infoList)) {
			_Reset();
			return;
		}

		// The lists are compared by reference; when the list is the same as last time, its targets
		// stay active and are only updated.
		if (beforeAnimeInfoList != infoList) {
			_Reset();
		}
		int frameIndex = spriteAnimation.GetCurFrameIndex ();
		foreach (AnimeInfo info in infoList) {
			ObjectAnimationClip.Frame frame = info.clip.GetFrame (frameIndex);
			// A target with no frame at this index keeps its last state.
			if (frame == null) {
				continue;
			}
			
			ObjectAnimation objectAnimation = info.animation;
			objectAnimation.current = info.clip;
			objectAnimation.value = frame.value;

			GameObject target = info.target;
			target.SetActive(true);
			Transform tr = target.transform;
			tr.localPosition = frame.localPosition;
			tr.localRotation = frame.localRotation;
			if(tr.GetComponent<Renderer>() != null){
				tr.GetComponent<Renderer>().enabled = frame.visiable;
			}
		}

		beforeAnimeInfoList = infoList;
	}
}
