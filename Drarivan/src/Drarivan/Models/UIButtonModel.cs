/*
 * Models the buttons of the main UI as a family of classes. The base holds an enable flag and a
 * UIButtonType read from JSON. Each subclass is tagged with a SubClass value, names its prefab and
 * decides whether it shows. Enabled combines the stored flag with live game state, and most
 * subclasses return false while FriendIslandController.In() is true, so the result can change
 * between calls. Parameterless constructors set each button's default flag, and the bool overloads
 * let code build a button with a chosen flag.
 */
using UnityEngine;
using System.Collections.Generic;

using Drarivan;
using Drarivan.Models;

namespace Drarivan.Models {

	/// <summary>
	/// The type field selects which subclass is built; NoneUIButtonModel is the fallback.
	/// </summary>
	[SuperClass(typeof(UIButtonType), typeof(NoneUIButtonModel))]
	public abstract class UIButtonModel
	{
		/// <summary>
		/// Every Enabled override requires this flag, and most also add their own checks.
		/// </summary>
		[SerializableField("enable")]
		protected bool m_enable;		

		[SerializableField("type")]
		protected UIButtonType m_type;
		public UIButtonType type { get { return m_type; } }

		/// <summary>
		/// ユーザが操作できるGUIリストを返します。
		/// </summary>
		/// <returns>ユーザが操作できるGUIリスト</returns>
		public static List<UIButtonModel> GetAllUIButtonModels()
		{
			// Always returns an empty list.
			return new List<UIButtonModel>();
		}

		/// <summary>
		/// Each subclass returns a fixed name; None's is an empty string.
		/// </summary>
		public abstract string GetPrefabName();

		/// <summary>
		/// Reads save data, player level, event and friend-island state in some overrides, so a
		/// result is only valid at the time of the call.
		/// </summary>
		public abstract bool Enabled();
	}

	/// <summary>
	/// Tagged with RewardType.NONE, not a UIButtonType value, unlike every other subclass here.
	/// </summary>
	[SubClass(RewardType.NONE)]
	public class NoneUIButtonModel : UIButtonModel
	{
		public NoneUIButtonModel() { 
			// Enabled returns only this flag, so this button stays hidden unless something sets
			// the flag.
			m_enable = false; 
		}

		public override string GetPrefabName() { return string.Empty; }
		public override  bool Enabled() { return m_enable; }
	}

	[SubClass(UIButtonType.EXCHANGE)]
	public class ExchangeUIButtonModel : UIButtonModel
	{
		[SerializableField("id")]
		protected int m_exchangeId;
		public int exchangeId { get { return m_exchangeId; } }

		[SerializableField("fileName")]
		protected string m_fileName;
		public string fileName { get { return m_fileName; } }
		
		[SerializableField("scale")]
		protected Vector2 m_scale;
		public Vector2 scale { get { return m_scale; } }

		[SerializableField("colorCode", "色CODE")]
		protected string m_colorCode;

		public Color bgColor
		{
			get
			{
				Color color;
				// Same parsing as the traveler color: "#" is added, it falls back to pale yellow,
				// and alpha is forced to 1.
				if (!ColorUtility.TryParseHtmlString("#" + m_colorCode, out color))
				{
					color = new Color(1.0f, (254.0f / 255.0f), (169.0f / 255.0f));
				}

				// For example, "FF000080" parses as red with alpha about 0.5, and this line makes
				// it opaque red.
				color.a = 1.0f;

				return color;
			}
		}

		/// <summary>
		/// Starts disabled; its id, fileName, scale and colorCode come from the JSON keys of the
		/// same names.
		/// </summary>
		public ExchangeUIButtonModel() { 
			m_enable = false; 
		}

		public override string GetPrefabName() { return "UIExchange"; }
		public override  bool Enabled() { return m_enable;}
	}
	
	[SubClass(UIButtonType.CATCOIN)]
	public class CatcoinUIButtonModel : UIButtonModel
	{
		public CatcoinUIButtonModel () { 
			m_enable = true; }
		/// <summary>
		/// Even with active true, Enabled still needs the second island and no friend visit.
		/// </summary>
		public CatcoinUIButtonModel (bool active) { 
			m_enable = active; }
		
		public override string GetPrefabName() { return "CatCoin"; }
		/// <summary>
		/// Needs the second island to exist, and the button is hidden while visiting a friend's
		/// island.
		/// </summary>
		public override  bool Enabled() { return m_enable && SaveDataManager.GetSaveData().m_secondIslandData != null && !FriendIslandController.In(); }
	}

	[SubClass(UIButtonType.SPECIALPOINT)]
	public class SpecialPointUIButtonModel : UIButtonModel
	{
		public SpecialPointUIButtonModel () { 
			m_enable = true; }
		public SpecialPointUIButtonModel (bool active) { 
			m_enable = active; }
		
		public override string GetPrefabName() { return "EventFacilityPoint"; }
		/// <summary>
		/// Unlike Catcoin, this needs no second island, only the flag and not visiting a friend.
		/// </summary>
		public override  bool Enabled() { return m_enable && !FriendIslandController.In(); }
	}

	[SubClass(UIButtonType.SHUTTER)]
	public class ShutterUIButtonModel : UIButtonModel
	{
		public ShutterUIButtonModel() { 
			m_enable = true; }
		public ShutterUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override string GetPrefabName() { return "ShutterParent"; }
		/// <summary>
		/// Same rule as Present, Ruby and Money: the flag is set and the player is not on a
		/// friend's island.
		/// </summary>
		public override  bool Enabled() { return m_enable && !FriendIslandController.In(); }
	}
	
	[SubClass(UIButtonType.PRESENT)]	
	public class PresentUIButtonModel : UIButtonModel
	{
		public PresentUIButtonModel() { 
			m_enable = true; }
		public PresentUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override string GetPrefabName() { return "PresentBox"; }
		public override  bool Enabled() { return m_enable && !FriendIslandController.In(); }
	}

	[SubClass(UIButtonType.POINT)]	
	public class PointUIButtonModel : UIButtonModel
	{
		public PointUIButtonModel() { 
			// The only button besides None and Exchange that starts disabled by default.
			m_enable = false; }
		public PointUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override string GetPrefabName() { return "EventCurrency"; }
		/// <summary>
		/// The flag is checked first, so a disabled button never queries EventController.
		/// </summary>
		public override bool Enabled()
		{
			// Also shown only while the PKids coin trade is active.
			return m_enable 
				&& EventController.IsPKidsCoinTradeEnable()	// プリキュアイベントメインの表示条件の1つ
				&& !FriendIslandController.In();
		}
	}

		[SubClass(UIButtonType.EXPERIENCE)]	
	public class ExperienceUIButtonModel : UIButtonModel
	{
		public ExperienceUIButtonModel() { 
			m_enable = true; 
		}
		public ExperienceUIButtonModel(bool active) { 
			m_enable = active;
		}
		
		public override  string GetPrefabName() { return "Experience"; }
		/// <summary>
		/// Unlike most buttons here, this one stays visible on a friend's island; only the flag
		/// decides.
		/// </summary>
		public override  bool Enabled() { return m_enable; }
	}
	
	[SubClass(UIButtonType.RUBY)]	
	public class RubyUIButtonModel : UIButtonModel
	{
		public RubyUIButtonModel() { 
			m_enable = true; }
		public RubyUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override  string GetPrefabName() { return "Ruby"; }
		public override  bool Enabled() { return m_enable && !FriendIslandController.In(); }
	}
	
	[SubClass(UIButtonType.MONEY)]	
	public class MoneyUIButtonModel : UIButtonModel
	{
		public MoneyUIButtonModel() { 
			m_enable = true; }
		public MoneyUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override  string GetPrefabName() { return "Money"; }
		public override  bool Enabled() { return m_enable && !FriendIslandController.In(); }
	}
	
	[SubClass(UIButtonType.SHOP)]	
	public class ShopUIButtonModel : UIButtonModel
	{
		/// <summary>
		/// Starts enabled, but at level 1 Enabled still returns false; from level 2 it returns true
		/// when not visiting a friend.
		/// </summary>
		public ShopUIButtonModel() { 
			m_enable = true;}
		public ShopUIButtonModel(bool active) { 
			m_enable = active; }
		
		public override  string GetPrefabName() { return "SHOP"; }
		/// <summary>
		/// Hidden until the player reaches level 2.
		/// </summary>
		public override  bool Enabled() { return m_enable && !FriendIslandController.In() 
				&& !(PlayerController.GetLevel() < 2); 
		}
	}}
