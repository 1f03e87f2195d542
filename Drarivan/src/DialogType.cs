// ダイアログタイプ
public enum DialogType
{
	/// <summary>
	/// Members are numbered by order from 0, so new kinds belong at the end.
	/// </summary>
	skiptime = 0,		// スキップ：複数対応
	skiptime_single,	// スキップ:単数
}
