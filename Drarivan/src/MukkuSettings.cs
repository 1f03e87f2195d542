using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ムックのメタ設定情報: its decoration parts and its voice in the order dialog. Singleton I, like PKidsSettings.
/// </summary>
public class MukkuSettings
{
	private static readonly HashSet<ItemList> MukkuDecoparts = new HashSet<ItemList>(){
		ItemList.PKIDSMUKKUFENCE,
		ItemList.PKIDSMUKKUTILE,
	};

	private static MukkuSettings m_Instance = null;
	private MukkuSettings() {}

	public static MukkuSettings I {
		get {
			if (m_Instance == null) {
				m_Instance = new MukkuSettings();
			}
			return m_Instance;
		}
	}

	public bool IsMukkuDecoparts(ItemList item)
	{
		return MukkuDecoparts.Contains(item);
	}

	/// <summary>
	/// 注文ダイアログでタップした時の声: the two name calls, equally likely.
	/// </summary>
	public SoundManager.SE GetTapSEInOrderDialog()
	{
		return Random.value < 0.5f ? SoundManager.SE.mukuname1 : SoundManager.SE.mukuname2;
	}
}
