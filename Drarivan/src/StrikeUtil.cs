// ===================================================================================
/// <summary>
/// Strike util.
/// </summary>
public static class StrikeUtil
{

	/// <summary>
	/// 横一文字あたりの描画基準サイズ
	/// </summary>
	private static float BASE_CHARACTER_SIZE = 7.0f;
	
	/// <summary>
	/// イメージ座標情報(
	/// 	添字は文字列の長さ - 1 になっている。
	/// )
	/// </summary>
	private static UnityEngine.Vector2[] POSITION = new UnityEngine.Vector2[]{
        new UnityEngine.Vector2(0.0f,0.275f),
        new UnityEngine.Vector2(0.0f,0.275f),
        new UnityEngine.Vector2(0.57f,0.275f),
        new UnityEngine.Vector2(0.0f,0.275f),
        new UnityEngine.Vector2(0.85f,0.275f),
        new UnityEngine.Vector2(1.05f,0.275f),
        new UnityEngine.Vector2(1.23f,0.275f),
        new UnityEngine.Vector2(0.0f,0.275f),
        new UnityEngine.Vector2(1.515f,0.275f),
        new UnityEngine.Vector2(1.71f,0.275f)
    };

	// =======================================================================
	// method

	/// <summary>
	/// イメージの回転とスケール値をセットする
	/// </summary>
	/// <param name="strike">Strike.</param>
	/// <param name="length">Length.</param>
	/// <param name="characterSize">Character size.</param>
	public static void Set( exSprite strike, int length, float characterSize )
	{
		// The index is length - 1, so length must be 1 to 10 to fall inside POSITION. Entries for
		// lengths 1, 2, 4 and 8 have x = 0.
		int index = length - 1;
		// The width stays fixed at 0.6. The height is the length of the POSITION vector scaled by
		// characterSize / BASE_CHARACTER_SIZE, so the line grows linearly with character size.
		strike.scale = new UnityEngine.Vector2( 0.6f, GetLong( index, characterSize ) );
		strike.transform.rotation = UnityEngine.Quaternion.Euler( new UnityEngine.Vector3( 0, 0, GetAngle( index, characterSize ) ) );
	}

	/// <summary>
	/// イメージの長さを指定して計算(あたり判定の原理)
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="characterSize">Character size.</param>
	private static float GetLong( int index, float characterSize)
	{
		// Both components share the same ratio. With characterSize 7 the ratio is 1, and with
		// characterSize 14 both values double.
		float x = POSITION[index].x * (characterSize / BASE_CHARACTER_SIZE);
		float y = POSITION[index].y * (characterSize / BASE_CHARACTER_SIZE);

		// Returns the hypotenuse. For example, length 5 and characterSize 7 give x = 0.85 and y =
		// 0.275, so sqrt(0.7225 + 0.075625) ≈ 0.893.
		return UnityEngine.Mathf.Sqrt(x * x + y * y);
	}

	/// <summary>
	/// 角度を指定して計算(あたり判定の原理)
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="characterSize">Character size.</param>
	private static float GetAngle( int index, float characterSize)
	{
		float x = POSITION[index].x * (characterSize / BASE_CHARACTER_SIZE);
		float y = POSITION[index].y * (characterSize / BASE_CHARACTER_SIZE);

		// The shared ratio cancels in y / x, so the angle depends only on length. For length 5,
		// atan(0.3235) ≈ 0.3129 rad, which is ≈ 17.94 with the 3.14 factor, giving ≈ 72.06
		// degrees. When x is 0, the float division yields infinity, Atan gives π/2, and the angle
		// comes out near 0.
		return 90.0f - UnityEngine.Mathf.Atan(y / x) * 180.0f / 3.14f;
	}
}
