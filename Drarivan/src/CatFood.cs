/*
 * CatFoodTypeCache keeps each enum name after its first ToString. Tapping a CatFood asks the
 * server for its item, opens the can dialog with its sprites, and removes the object once the box
 * has opened.
 */
using System.Collections.Generic;

internal static class CatFoodTypeCache {
	private static Dictionary<CatFood.Type, string> m_cache = new Dictionary<CatFood.Type, string>();

	public static string ToStringCache(this CatFood.Type _type) {
		if (!m_cache.ContainsKey(_type)) {
			m_cache.Add(_type, _type.ToString());
		}
		return m_cache[_type];
	}
}

public class CatFood : UnityEngine.MonoBehaviour {
	public enum Type {
		CATFOOD,
		EASTEREGG2016,
		MAX,
	}

	[UnityEngine.SerializeField] private Type m_type;
	[UnityEngine.SerializeField] private exSprite m_baseSprite;
	[UnityEngine.SerializeField] private exSprite m_lidSprite;
	private bool isTouched = false;
	
	public void Tap() {
		if (isTouched) return;
		isTouched = true;
		// isTouched and the global touch flag block repeat taps and other touches until the
		// request answers. The failure callback resets both so the can can be tapped again.
		TouchController.m_TouchableFlag = false;
		WebRequest.sInstance.GetCatfoodItem(m_type.ToStringCache(), (CatfoodGetItemModel result) => {
			UIController.OpenNekocanDialog(
				result, 
				m_baseSprite, m_lidSprite, 
				/* cbOpenBoxEnd */ () => this.Remove()
			);
			TouchController.m_TouchableFlag = true;
		}, () => {
			isTouched = false;
			TouchController.m_TouchableFlag = true;
		});
	}
	
	private void Remove() {
		ObjectManager om = gameObject.GetComponent<ObjectManager>();
		// Passes -1 and ItemList.NONE to clear the object's cells on the map before the object is
		// destroyed.
		MapController.sInstance.SetObjectType(om.m_Coord, om.EdgeLength(), -1, om, "", ItemList.NONE, false);
		UnityEngine.Object.Destroy(gameObject);
	}
}
