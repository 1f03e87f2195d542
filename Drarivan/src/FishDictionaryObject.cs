/*
 * Makes the fish dictionary object pop with particles while any fish record, or the event
 * dictionary, has something unaccepted, and holds it still otherwise. Awake registers the single
 * instance and its resting position, which Check restores when it stops the animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class FishDictionaryObject : MonoBehaviour {

	public static FishDictionaryObject sInstance;

	private Vector3 m_DefaultPosition;

	[SerializeField]
	private ParticleEmitter m_Particle;

	[SerializeField]
	private List<Renderer> m_EventFlagRendererList;

	void Awake() {
		sInstance = this;
		this.m_DefaultPosition = this.transform.localPosition;
	}

	// Use this for initialization
	void Start () {

		this.m_DefaultPosition = this.transform.localPosition;
		Check();

	}

	/// <summary>
	/// Static so any code can refresh the display, but it reads sInstance, so an instance must have
	/// run Awake first.
	/// </summary>
	public static void Check() {
		if (sInstance.HasUnAcceptAchievement() || EventFishDictionaryController.I.HasUnAcceptAchievement()) {
			sInstance.GetComponent<Animation>().Play("DictionaryPop");
			sInstance.m_Particle.emit = true;
		}
		else {
			// The pop animation moves and rotates the object, so stopping it also restores the
			// saved position and zero rotation.
			sInstance.GetComponent<Animation>().Stop();
			sInstance.transform.localPosition = sInstance.m_DefaultPosition;
			sInstance.transform.localEulerAngles = Vector3.zero;
			sInstance.m_Particle.emit = false;
		}
	}

	/// <summary>
	/// Returns true on the first fish-shop item whose record is new or has any of its three
	/// achievement states at 1 or 2; items without a record are skipped.
	/// </summary>
	public bool HasUnAcceptAchievement() {
		List<ItemListParam.InnerClass> list = GameController.GetItemsByShopType(ShopType.FISH);
		foreach(ItemListParam.InnerClass item in list) {
			FishingModel.FishRecord record = FishingController.GetFishRecord(item.ObjectName);
			if(record!=null) {
				if (record.isNew || 
				record.achieve1_state == 1 || 
				record.achieve1_state == 2 ||
				record.achieve2_state == 1 || 
				record.achieve2_state == 2 ||
				record.achieve3_state == 1 ||
				record.achieve3_state == 2) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A null list leaves the flags unchanged.
	/// </summary>
	public void SetEventFlagVisible(bool visible) {
		if (m_EventFlagRendererList != null) {
			foreach (Renderer r in m_EventFlagRendererList) {
				r.enabled = visible;
			}
		}
	}

}
