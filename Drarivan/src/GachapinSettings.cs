using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャピンのメタ設定情報: its decoration parts and its voice in the order dialog. Singleton I, like PKidsSettings.
/// </summary>
public class GachapinSettings
{
	private static readonly HashSet<ItemList> GachapinDecoparts = new HashSet<ItemList>(){
		ItemList.PKIDSGACHAFENCE,
		ItemList.PKIDSGACHATILE,
	};

	private static GachapinSettings m_Instance = null;
	private GachapinSettings() {}

	public static GachapinSettings I {
		get {
			if (m_Instance == null) {
				m_Instance = new GachapinSettings();
			}
			return m_Instance;
		}
	}

	public bool IsGachapinDecoparts(ItemList item)
	{
		return GachapinDecoparts.Contains(item);
	}

	/// <summary>
	/// 注文ダイアログでタップした時の声: the two name calls, equally likely.
	/// </summary>
	public SoundManager.SE GetTapSEInOrderDialog()
	{
		return Random.value < 0.5f ? SoundManager.SE.gachaname1 : SoundManager.SE.gachaname2;
	}
}
