/// <summary>
/// NPCIslandData
/// </summary>
public class NPCIslandData {
    #region フィールド
	#region Data1列目を表すstring配列
	/// <summary>
	/// A static, publicly writable one-element array shared by all readers.
	/// </summary>
	public static string[] SaveDatas = new string[]{
		""
	};
	#endregion
	#endregion //フィールド
}
