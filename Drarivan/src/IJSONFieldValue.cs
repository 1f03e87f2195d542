// 階層構造となっている JSON を作る時に、親や兄弟が違ったけど、継承関係があるので、
// まとめて一つの変数に入れる必要がある場合に使われることを想定しています。

public interface IJSONFieldValue
{
	/// <summary>
	/// このクラスのインスタンスを JSON 形式の文字列に変換したものを返却します
	/// </summary>
	/// <returns>JSONFormat string</returns>
	string		Serialize();
}
