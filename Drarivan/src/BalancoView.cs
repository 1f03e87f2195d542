/*
 * Positions the swing seat, its sprites, its ropes and the riding character for a given swing
 * angle. Start caches atlas sprite indices, finds the "sit" child and lays out angle zero. Each
 * later SetSitBoardTransform call picks the SitObjectDefine nearest the angle, rotates a
 * rope-length vector to place the seat, swaps and offsets the seat sprites, stretches each cord
 * from a begin point to an anchor on the seat, and returns a CharaPosition in balanco space.
 * Positions and offsets pass through balanco.RevisionTurn, and the turned state of balanco also
 * mirrors the character angle.
 */
using UnityEngine;
using System;
using System.Linq;
using DynamicAtlas;

public class BalancoView : MonoBehaviour {

	//---|> Public

	// キャラブランコチェア部品転写用
	[SerializeField]
	private exSprite[] sitPartsSprites;            // キャラブランコブランコ給仕にセットするスプライトのレンダラー
	[SerializeField]
	private Balanco balanco;                       // キャラブランコボード
	[SerializeField]
	private Vector3 eyeRotate1;                    // ブランコの角度１（y軸反転time用）
	[SerializeField]
	private Vector3 eyeRotate2;                    // ブランコの角度２（y軸未反転time用）
	/// <summary>
	/// Set once in Start as the product of the two Euler rotations, so later edits to eyeRotate1 or
	/// eyeRotate2 have no effect until Start runs again.
	/// </summary>
	private Quaternion eyeRotate;                  // ブランコの角度
	[SerializeField]
	private bool isFunassyi;
	[SerializeField]
	private bool isRascal;                        // ランカイベント
	[SerializeField]
	private Transform eventCharacterOptionsRoot;
	public exSprite[] fixedPartsSprite;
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

	/// <summary>
	/// Local z of the sit child, captured in Start; every computed seat position is given this
	/// depth.
	/// </summary>
	private float sitObjectZ;

	// キャラ（ブランコ給仕）
	[SerializeField]
	private Vector3 boardOffset;                   // 回転の基準値
	[SerializeField]
	private Vector3 charaSwingAxis;                // キャラブランコの軸
	[SerializeField]
	private Vector3 charaOffset;                   // キャラオフセット位置
	[SerializeField]
	private float charaOffsetZ;                    // キャラＺ値
	[SerializeField]
	private float charaAngleMultipier;             // キャラ角度
	[SerializeField]
	private float minCharaAngle;                   // ブランコの角度が小さい時のキャラブランコ角度
	[SerializeField]
	private float maxCharaAngle;                   // ブランコの角度が大きい時のキャラブランコ角度
	[SerializeField]
	private bool enableCharaRotateRevision                = true;
	[SerializeField]
	private Vector3 charaRotateOffset          = Vector3.zero;

	[Serializable]
	public class CharaPosition {
		public float angle;
		public Vector3 offset;
	}

	[Serializable]
    public class SitObjectDefine
    {
		/// <summary>
		/// Definitions are matched against the swing angle by this value and must be sorted
		/// ascending for _GetSitObjectDef to pick correctly.
		/// </summary>
		public float keyRotateAngle;         // キー変数角度
		public string[] spriteNames;         // 陰アニメスプライト名
		public Vector2 spriteOffset;         // 陰アニメスプライトオフセット
		public Vector2[] sitOptionSpriteOffsets; // 陰オプションスプライトオフセット
		public Vector2 turnChangeSpriteOffset; // 反転し値の陰オプションスプライトオフセット
		public Vector3[] cordAnchorOffsets;  // 綱のアンカーオフセット
		public Vector2 charSitOffset;        // キャラ座位置オフセット
		public Vector3 boardCenterOffset;    // ブランコ回転軸オフセット
		[HideInInspector]
		public int[] spriteIndices;          // スプライト
		public string[] fixedSpriteNames;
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
       // All names are looked up in the atlas of the first sit sprite, so sitPartsSprites needs at
       // least one entry and every definition's sprites must live in that atlas.
       var atlas = sitPartsSprites[0].atlas;

        foreach (var def in sitObjectDefs) {
            def.spriteIndices = def.spriteNames.Select(name => atlas.GetIndexByName(name)).ToArray();
        }
    }

	Quaternion CalculateEyeRotate() {
		return Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);
	}

	void Start () {
        // スプライトのキャッシュ
        _InitializeSpriteIndex();
		eyeRotate = CalculateEyeRotate();
		sitTransform       = transform.FindChild("sit");
		sitObjectZ         = sitTransform.localPosition.z;
		if (HasRascal ()) {
			eventCharacterOptionsRoot = transform.FindChild ("options_root");
		}

		// Runs last because it needs eyeRotate, sitTransform, sitObjectZ and the cached sprite
		// indices set above; it lays out the rest pose.
		SetSitBoardTransform (0.0f);
	}

	/// <summary>
	/// 角度に応じたスプライトを得る
	/// </summary>
	private SitObjectDefine _GetSitObjectDef(float angle) {
		// Returns the first definition at or below the lowest key, the last at or above the
		// highest key, and otherwise the nearer of the two bracketing keys. With keys -30, 0 and
		// 30, angle 10 gives the 0 definition because the midpoint 15 is greater than 10, and
		// angle 20 gives the 30 definition. A tie at the midpoint picks the upper one.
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

		// Reached only when no bracket matches, such as a NaN angle, for which every comparison
		// above is false.
		return sitObjectDefs[sitObjectDefs.Length - 1];
	}

	/// <summary>
	/// ランカールが有るか
	/// </summary>
	private bool HasRascal() {
		return this.isRascal && this.fixedPartsSprite.Length > 0 && this.fixedPartsSprite != null;
	}

	/// <summary>
	/// 給仕位置を計算
	/// </summary>
	Vector3 CalculateSitPosition(Quaternion rotate, SitObjectDefine def) {
		// With identity rotation and cordLength 2 this is (0, -2, 0); the rotation swings it about
		// the top of the rope.
		Vector3 p = rotate * new Vector3(0, -cordLength, 0);
		// The rope anchor, minus where this definition's board pivots, plus the fixed boardOffset,
		// moves the swung point into this object's local space.
		Vector3 o = cordAnchor - def.boardCenterOffset + this.boardOffset;
		p += o;
		p.z = this.sitObjectZ;
		p = _RevisionTurn(p);

		return p;
	}

	/// <summary>
	/// 回転
	/// </summary>
	public CharaPosition SetSitBoardTransform(float angle) {
		SitObjectDefine def = _GetSitObjectDef(angle);
		// The swing around cordRotateAxis is applied first, then the fixed view rotation; the same
		// q places both the seat and the character.
		Quaternion q = this.eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);

		// 給仕CHAIR
		Vector3 p = CalculateSitPosition(q, def);
		// Must be set before the cord loop, which reads anchor positions through sitTransform.
		sitTransform.localPosition = p;

		// スプライト
		var atlas = sitPartsSprites[0].atlas;
		Vector2 spriteOffset = _RevisionTurn(def.spriteOffset); // スプライトオフセット
		for (int i = 0; i < sitPartsSprites.Length; i++) {
			exSprite s = sitPartsSprites[i];
			if (isFunassyi && balanco.IsTurned() && i == 2) {
				SpriteUtility.SetSpriteFromName (s, def.spriteNames [i] + "_reverse", ItemMaterialType.Default);
				DynamicSpriteManager.NotifyBlitComplete (s, def.spriteNames [i] + "_reverse");
				Vector2 turnChangeSpriteOffset = _RevisionTurn (def.turnChangeSpriteOffset);	//席オフセット
				s.offset = spriteOffset + turnChangeSpriteOffset;
			} else {
				// Requires each definition to have at least as many spriteIndices and spriteNames
				// as there are sit sprites.
				s.SetSprite (atlas, def.spriteIndices [i], false);
				DynamicSpriteManager.NotifyBlitComplete (s, def.spriteNames [i]);
				// A missing or short sitOptionSpriteOffsets array gives that sprite zero extra
				// offset.
				Vector2 sitOptionSpriteOffset = (def.sitOptionSpriteOffsets == null || i >= def.sitOptionSpriteOffsets.Length) ?
					Vector2.zero : _RevisionTurn (def.sitOptionSpriteOffsets [i]);//席オフセット
				s.offset = spriteOffset + sitOptionSpriteOffset;
			}
		}

		// 固定キャラ
		if (HasRascal () && def.fixedSpriteNames.Length > 0 && def.fixedSpriteNames != null) {
			exAtlas atlass = fixedPartsSprite [0].atlas;
			for (int i = 0; i < this.fixedPartsSprite.Length; i++) {
				exSprite s = this.fixedPartsSprite [i];
				// Any pending load is cancelled before the name changes, and completion is
				// reported here only when the load has already finished.
				s.CancelLoad ();
				SpriteUtility.SetSpriteFromName (s, def.fixedSpriteNames [i], ItemMaterialType.Default);
				s.LoadDynamicSprite (ResourceLoader.PRIORITY.MIDDLE);
				if (s.IsLoadComplete () == true) {
					DynamicSpriteManager.NotifyBlitComplete (s, def.fixedSpriteNames [i]);
				}
			}
		}
		// ヒモ
		Vector3[] cordBeginPoints = CalculateCordBeginPoint();
		for (int i = 0; i < cordBeginPoints.Length; i++) {
			// Anchor offsets are in seat-local space; passing through world space converts them
			// into this object's local space, where the cord begin points are.
			Vector3 o = sitTransform.TransformPoint(_RevisionTurn(def.cordAnchorOffsets[i]));
			o = transform.InverseTransformPoint(o);
			var cord = this.cords[i];
			// Null cord slots are skipped, but cordAnchorOffsets still needs one entry per begin
			// point.
			if (cord != null) {
				cord.SetPoint (cordBeginPoints [i], o);
			}
		}
		// キャラを返す
		CharaPosition pos = new CharaPosition ();
		// Mirrors the angle when balanco is turned, clamps it, then scales it. With limits -20 and
		// 20, multiplier 0.5 and an unturned angle of 30, the result is 20 × 0.5 = 10.
		pos.angle = Mathf.Clamp(!balanco.IsTurned() ? angle : -angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;
		pos.offset = q * charaSwingAxis + charaOffset + (Vector3)def.charSitOffset;
		if (enableCharaRotateRevision) {
			// Rotates charaRotateOffset about z against the character's tilt, with the sign
			// flipped when turned.
			pos.offset += Quaternion.Euler (0,0,!balanco.IsTurned()? -pos.angle:pos.angle) * charaRotateOffset;
		}
		// The depth is forced to charaOffsetZ before conversion, replacing any z produced by the
		// swing.
		pos.offset.z = charaOffsetZ;
		pos.offset = balanco.TransformPoint (pos.offset);
		// Equality holds whenever the clamp hit a limit, so the swing sound plays on every call
		// while the angle stays at or past either end.
		if (pos.angle == minCharaAngle * charaAngleMultipier || pos.angle == maxCharaAngle * charaAngleMultipier) {
			balanco.PlaySwingSE ();
		}

		return pos;
	}
		
	/// <summary>
	/// 先頭アンカーのポイント
	/// </summary>
	private Vector3[] CalculateCordBeginPoint() {
		Vector3 beginP1 = _RevisionTurn(this.cordBeginPoints[0]);
		Vector3 beginP2 = _RevisionTurn(this.cordBeginPoints[1]);
		
		Vector3[] bs = null;
		// Up to two cords get one begin point each. More cords get four points, where each begin
		// point feeds a pair: cords 0 and 1 start at the first point and cords 2 and 3 at the
		// second.
		if (this.cords.Length <= 2)
        {
			bs = new Vector3[] { beginP1, beginP2 };
		}
        else
        {
			bs = new Vector3[] { beginP1, beginP1, beginP2, beginP2 };
		}

		return bs;
	}
}
