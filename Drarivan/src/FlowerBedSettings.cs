/*
 * Gathers flower bed tuning values behind static read-only properties. Most return the
 * FlowerBedSettingsModel value while FlowerBedSettingsModel.IsEnable is true and otherwise fall
 * back to FlowerBedSettingsBase or a literal. The check runs on every read, so a change of
 * IsEnable takes effect on the next access. A few values ignore the model entirely.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerBedSettings
{
	/// <summary>
	/// Fixed literals with no model override: unlock level 25, ORDER_UNLOCK range 25 to 65,
	/// ORDER_MAX_CAT_COUNT 1 and ORDER_RATE 0.1.
	/// </summary>
	public static int FLOWERBED_UNLOCK_LV { get{ return 25; } }

	public static int ORDER_UNLOCK_MIN_LEVEL { get { return 25; } }
	public static int ORDER_UNLOCK_MAX_LEVEL { get { return 65; } }

	public static int ORDER_MAX_CAT_COUNT { get { return 1; } }

	public static float ORDER_RATE { get { return 0.1f; } }
	/// <summary>
	/// Falls back to the literal 0.05 rather than to a FlowerBedSettingsBase value.
	/// </summary>
	public static float ORDER_SEED_RATE { get { 
			if (FlowerBedSettingsModel.IsEnable) return FlowerBedSettingsModel.ORDER_SEED_RATE; 
			return 0.05f;
		} 
	}

	/// <summary>
	/// Lists and dictionaries are handed back as the model or base property returns them; no copy
	/// is made here.
	/// </summary>
	public static List<DropPerItem> ORDER_SEED_TYPE_RATE { 
		get { 
			if (FlowerBedSettingsModel.IsEnable) {
				return FlowerBedSettingsModel.ORDER_SEED_TYPE_RATE; 
			} 
			return FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;
		} 
	}

	public static float NORMAL_MOLE_SEED_RATE { 
		get { 
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.NORMAL_MOLE_SEED_RATE;
			return FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
		}
	}

	public static List<DropPerItem> NORMAL_MOLE_PARAM { 
		get { 
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.NORMAL_MOLE_PARAM;
			return FlowerBedSettingsBase.NORMAL_MOLE_PARAM;
		} 
	}

	/// <summary>
	/// Both big mole and big crab fall back to literals rather than FlowerBedSettingsBase: 10 for
	/// the seed ratio and 1 for the maximum count.
	/// </summary>
	public static int BIG_MOLE_SEED_RATIO{
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_MOLE_SEED_RATIO;
			return 10;
		}
	}

	public static int BIG_MOLE_MAX_COUNT{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_MOLE_MAX_COUNT;
			return 1;
		} 
	}
	public static List<DropPerItem> BIG_MOLE_PARAM{ 
		get { 
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_MOLE_PARAM;
			return FlowerBedSettingsBase.BIG_MOLE_PARAM;
		} 
	}

	public static float NORMAL_CRAB_SEED_RATE{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.NORMAL_CRAB_SEED_RATE;
			return FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;
		}
	 }
	public static List<DropPerItem> NORMAL_CRAB_PARAM{ 
		get { 
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.NORMAL_CRAB_PARAM;
			return FlowerBedSettingsBase.NORMAL_CRAB_PARAM;
		} 
	}

	public static int BIG_CRAB_SEED_RATIO{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_CRAB_SEED_RATIO;
			return 10;
		} 
	}

	public static int BIG_CRAB_MAX_COUNT{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_CRAB_MAX_COUNT;
			return 1;
		}
	}

	public static List<DropPerItem> BIG_CRAB_PARAM{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BIG_CRAB_PARAM;
			return FlowerBedSettingsBase.BIG_CRAB_PARAM;
		}
	}

	/// <summary>
	/// Butterfly values all follow the IsEnable switch except BUTTERFLY_TERM_OF_MIN.
	/// </summary>
	public static float BUTTERFLY_APPER_RATE{ 
		get {
			if(FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BUTTERFLY_APPER_RATE;
			return FlowerBedSettingsBase.BUTTERFLY_APPER_RATE;
		}
	}

	public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.NORMAL_BUTTERFLY_PARAM;
			return FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;
		}
	}

	/// <summary>
	/// Always taken from FlowerBedSettingsBase, whatever IsEnable says.
	/// </summary>
	public static int BUTTERFLY_TERM_OF_MIN{
		get {
			return FlowerBedSettingsBase.BUTTERFLY_TERM_OF_MIN;
		} 
	}

	public static int BUTTERFLY_APPER_SEED_COUNT{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BUTTERFLY_APPER_SEED_COUNT;
			return FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT;
		} 
	}
	public static int MAX_BUTTERFLY_COUNT{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT;
			return FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT;
		} 
	}
	public static int MAX_BUTTERFLY_COUNT_IN_TERM{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT_IN_TERM;
			return FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM;
		} 
	}
	public static int BUTTERFLY_REAPPER_TIME{ 
		get {
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.BUTTERFLY_REAPPER_TIME;
			return FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME;
		} 
	}

	/// <summary>
	/// Nested map from one ItemList to integers per ItemList; its source follows IsEnable like the
	/// rest.
	/// </summary>
	public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE { 
		get { 
			if (FlowerBedSettingsModel.IsEnable)
				return FlowerBedSettingsModel.FLOWER_POP_RATE;
			return FlowerBedSettingsBase.FLOWER_POP_RATE;
		} 
	}

	/// <summary>
	/// Both material tables always come from FlowerBedSettingsBase;
	/// FlowerBedController.OpenDictionaryDetail checks FLOWER_MATERIAL with ContainsKey before
	/// reading a seed from it.
	/// </summary>
	public static Dictionary<ItemList, FlowerBedSettingsBase.FlowerMaterial> FLOWER_MATERIAL { get{ return FlowerBedSettingsBase.FLOWER_MATERIAL; } }

	public static Dictionary<ItemList, List<FlowerBedSettingsBase.GoodsMaterial>> FLORIST_GOODS_MATERIAL { get{ return FlowerBedSettingsBase.FLORIST_GOODS_MATERIAL; } }
}
