/// <summary>
/// アクセサリー以外で CharacterLayer.TryGetAccessoryZValue に渡すZインデックス
/// </summary>
public static class AccessoryZValue
{
	public const int MABUTA = 0;	// まぶたは顔に一番近いアクセサリー段に置く
}
