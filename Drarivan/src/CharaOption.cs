/// <summary>
/// Holds a single value, Apron, which takes the implicit value zero.
/// </summary>
public enum CharaOption
{
	Apron			//パーツやグッズではないもので、見た目に関わる項目はここに追加していく

}
