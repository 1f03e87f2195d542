/*
 * Lays out a double swing driven by a BalancoDouble, in the same way as BalancoView. Start caches
 * atlas indices, finds the "sit" child and lays out angle zero. SetSitBoardTransform then picks
 * the nearest SitObjectDefine, places the seat by rotating a rope-length vector, offsets the seat
 * sprites, sets four cords and returns the character position in balanco space. The last angle
 * passed in is kept for GetAngle. Positions pass through balanco.RevisionTurn, so the turned state
 * mirrors the layout.
 */
using UnityEngine;
using System;
using System.Linq;
using DynamicAtlas;

public class BalancoViewDouble : MonoBehaviour {

	//---|> Public

	// キャラブランコチェア部品転写用
	[SerializeField]
	private exSprite[] sitPartsSprites;            // キャラブランコブランコ給仕にセットするスプライトのレンダラー
	[SerializeField]
	private BalancoDouble balanco;                       // キャラブランコボード
	[SerializeField]
	private Vector3 eyeRotate1;                    // ブランコの角度１（y軸反転time用）
	[SerializeField]
	private Vector3 eyeRotate2;                    // ブランコの角度２（y軸未反転time用）
	/// <summary>
	/// Computed once in Start from the two Euler rotations.
	/// </summary>
	private Quaternion eyeRotate;                  // ブランコの角度
	[SerializeField]
	public SitObjectDefine[] sitObjectDefs;

	// ロープ
	public Vector3[] cordBeginPoints;              // ヒモ始点のデフォルト位置
	[SerializeField]            
	private BalancoCord[] cords;                   // ヒモのデータ
	[SerializeField]
	private float cordLength;                      // ヒモのデフォルト長さ
	[SerializeField]
	private Vector3 cordRotateAxis;                // 回転の軸タイプ
	private Transform sitTransform;
	public Vector3 cordAnchor;                     // ヒモ終点位置

	private float sitObjectZ;
	/// <summary>
	/// Last angle given to SetSitBoardTransform; zero after Start.
	/// </summary>
	private float m_Angle;

	// キャラ（ブランコ給仕）
	[SerializeField]
	private Vector3 boardOffset;                   // 回転の基準値
	[SerializeField]
	private Vector3 charaSwingAxis;                // キャラブランコの軸
	[SerializeField]
	private Vector3 charaOffset;                   // キャラオフセット位置
	[SerializeField]
	public Vector3 charaOffsetAddWeight;		// 座ったときによるオフセット位置
	[SerializeField]
	private float charaOffsetZ;                    // キャラＺ値
	[SerializeField]
	public float charaOffsetZAddWeight;            // 座ったときによるＺ値
	[SerializeField]
	public Vector3 charaOffsetAddSleep;		// 寝たときによるオフセット位置
	[SerializeField]
	private float charaAngleMultipier;             // キャラ角度
	[SerializeField]
	private float minCharaAngle;                   // ブランコの角度が小さい時のキャラブランコ角度
	[SerializeField]
	private float maxCharaAngle;                   // ブランコの角度が大きい時のキャラブランコ角度

	[Serializable]
	public class CharaPosition {
		public float angle;
		public Vector3 offset;
	}

	[Serializable]
    public class SitObjectDefine
    {
		public float keyRotateAngle;         // キー変数角度
		public string[] spriteNames;         // 陰アニメスプライト名
		public Vector2 spriteOffset;         // 陰アニメスプライトオフセット
		public Vector2[] sitOptionSpriteOffsets; // 陰オプションスプライトオフセット
		public Vector3[] cordAnchorOffsets;  // 綱のアンカーオフセット
		public Vector2 charSitOffset;        // キャラ座位置オフセット
		public Vector3 boardCenterOffset;    // ブランコ回転軸オフセット
		[HideInInspector]
		public int[] spriteIndices;          // スプライト
    }

	/// <summary>
	/// 再反転
	/// </summary>
	private Vector3 _RevisionTurn(Vector3 p) {
		return balanco.RevisionTurn(p);
	}

    /// <summary>
    /// スプライトのキャッシュ
    /// </summary>
    private void _InitializeSpriteIndex() {
       // Every name is resolved in the first sit sprite's atlas, so that array must not be empty.
       var atlas = sitPartsSprites[0].atlas;

        foreach (var def in sitObjectDefs) {
            def.spriteIndices = def.spriteNames.Select(name => atlas.GetIndexByName(name)).ToArray();
        }
    }

	void Start () {
        // スプライトのキャッシュ
        _InitializeSpriteIndex();
		eyeRotate          = Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);
		sitTransform       = transform.FindChild("sit");
		sitObjectZ         = sitTransform.localPosition.z;

		// Must follow the caching and child lookup above, which this layout call reads.
		SetSitBoardTransform (0.0f);
	}

	/// <summary>
	/// 角度に応じたスプライトを得る
	/// </summary>
	private SitObjectDefine _GetSitObjectDef(float angle) {
		// Picks the definition whose key is nearest the angle, clamped to the first and last keys.
		// With keys 0 and 20, angle 9 picks 0 and angle 10 picks 20.
		if (angle <= sitObjectDefs[0].keyRotateAngle)
        {
			// min
			return sitObjectDefs[0];

		} else if (sitObjectDefs[sitObjectDefs.Length - 1].keyRotateAngle <= angle) {
			// max
			return sitObjectDefs[sitObjectDefs.Length - 1];

		} else {
			// 開始終了角度、中央値に一番近い方
			for (int i = 0; i < (sitObjectDefs.Length - 1); i++) {
				var so = sitObjectDefs[i];
				var nso = sitObjectDefs[i + 1];
				if (so.keyRotateAngle <= angle && angle < nso.keyRotateAngle) {
					return ((so.keyRotateAngle + nso.keyRotateAngle) * 0.5f) > angle ? so : nso;
				}
			}
		}

		// Reached only when no bracket matches, such as with a NaN angle.
		return sitObjectDefs[sitObjectDefs.Length - 1];
	}
	/// <summary>
	/// 角度を取得
	/// </summary>
	public float GetAngle() {
		return m_Angle;
	}

	/// <summary>
	/// 回転
	/// </summary>
	public CharaPosition SetSitBoardTransform(float angle) {
		m_Angle = angle;
		SitObjectDefine def = _GetSitObjectDef(angle);
		// The swing about cordRotateAxis is applied before the fixed view rotation; q is reused
		// for the character offset.
		Quaternion q = this.eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);

		// 給仕CHAIR
		Vector3 p = q * new Vector3(0, -cordLength, 0);
		Vector3 o = cordAnchor - def.boardCenterOffset + this.boardOffset;
		p += o;
		p.z = this.sitObjectZ;
		p = _RevisionTurn(p);
		// Set before the cord loop, which reads seat anchors through sitTransform.
		sitTransform.localPosition   = p;

		// スプライト
        var atlas = sitPartsSprites[0].atlas;
		Vector2 spriteOffset = _RevisionTurn(def.spriteOffset); // スプライトオフセット
		for (int i = 0; i < sitPartsSprites.Length; i++) {
			exSprite s = sitPartsSprites[i];
            // Each definition needs at least as many spriteIndices and spriteNames as there are
            // sit sprites.
            s.SetSprite( atlas, def.spriteIndices[i], false );
            DynamicSpriteManager.NotifyBlitComplete(s, def.spriteNames[i]);
			// Missing or short offset arrays give that sprite no extra offset.
			Vector2 sitOptionSpriteOffset = (def.sitOptionSpriteOffsets == null || i >= def.sitOptionSpriteOffsets.Length) ?
				Vector2.zero : _RevisionTurn(def.sitOptionSpriteOffsets[i]);//席オフセット
			s.offset = spriteOffset + sitOptionSpriteOffset;
		}

		// ヒモ
		Vector3 beginP1 = _RevisionTurn(this.cordBeginPoints[0]);
		Vector3 beginP2 = _RevisionTurn(this.cordBeginPoints[1]);
		// Always four points, two per begin point, so cords and each cordAnchorOffsets array need
		// at least four entries and no null cords.
		Vector3[] bs = new Vector3[] { beginP1, beginP1, beginP2, beginP2 };
		for (int i = 0; i < bs.Length; i++) {
			// Converts the seat-local anchor to world space and then into this object's local
			// space, where the begin points are.
			Vector3 to = sitTransform.TransformPoint(_RevisionTurn(def.cordAnchorOffsets[i]));
			to = transform.InverseTransformPoint(to);

			cords[i].SetPoint(bs[i], to);
		}

		// キャラを返す
		CharaPosition pos = new CharaPosition();
		// With limits -20 and 20, multiplier 0.5 and a turned angle of 10, the clamp gets -10 and
		// the result is -5.
		pos.angle = Mathf.Clamp(!balanco.IsTurned() ? angle : -angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;
		pos.offset = q * charaSwingAxis + charaOffset + (Vector3)def.charSitOffset;
		// The depth is replaced by charaOffsetZ before conversion into balanco space.
		pos.offset.z = charaOffsetZ;
		pos.offset = balanco.TransformPoint(pos.offset);

		return pos;
	}
		
}
