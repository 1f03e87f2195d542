/*
 * Positions a swinging seat board, its part sprites, its cords and its riders for a given swing
 * angle. Start resolves every seat definition's sprite names to atlas indices, caches the combined
 * eye rotation, the "sit" child and its depth, and then poses the board at angle 0.
 * SetSitBoardTransform picks the seat definition whose key angle is nearest to the angle. It then
 * hangs the board cordLength away from the cord anchor along the rotated direction, swaps each
 * part sprite, re-anchors the four cords and rewrites every rider pose. Offsets go through the
 * viking's RevisionTurn before use.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ウォータースライド　海賊船の動き
/// </summary>
public class WaterSideVikingView : MonoBehaviour
{
	/// <summary>
	/// One seat pose chosen by swing angle; sitObjectDefs must be sorted by ascending
	/// keyRotateAngle for the nearest-key lookup to pick correctly.
	/// </summary>
	[Serializable]
	public class SitObjectDefine
	{
		public float keyRotateAngle;
		public string[] spriteNames;
		public Vector2 spriteOffset;
		public Vector2[] sitOptionSpriteOffsets;
		public Vector3[] cordAnchorOffsets;
		public Vector2[] charSitOffset;
		public Vector3 boardCenterOffset;

		/// <summary>
		/// Filled in Start from spriteNames, one atlas index per name, in the same order as
		/// sitPartsSprites.
		/// </summary>
		[HideInInspector]
		public int[] spriteIndices;

		public int index;
	}

	/// <summary>
	/// Per-rider pose: angle and offset are rewritten by every SetSitBoardTransform, while
	/// slideOffset and offsetWeights are inputs added into the offset.
	/// </summary>
	[Serializable]
	public class CharaPosition
	{
		public float angle;
		public Vector3 offset;
		public Vector3 offsetWeights;
		public Vector3 slideOffset;
	}

	[SerializeField]
	exSprite[] sitPartsSprites;
	[SerializeField]
	WaterSideViking viking;
	[SerializeField]
	private Vector3 eyeRotate1;
	[SerializeField]
	private Vector3 eyeRotate2;
	private Quaternion eyeRotate;

	/// <summary>
	/// 角度ごとの座席の設定
	/// </summary>
	[SerializeField]
	public SitObjectDefine[] sitObjectDefs;

	/// <summary>
	/// 紐の開始位置
	/// </summary>
	[SerializeField]
	public Vector3[] cordBeginPoints;

	private Transform sitTransform;

	/// <summary>
	/// 板の紐
	/// </summary>
	[SerializeField]
	private BalancoCord[] cords;

	/// <summary>
	/// 紐の長さ
	/// </summary>
	[SerializeField]
	private float cordLength;
	public Vector3 cordAnchor;

	/// <summary>
	/// 紐の回転軸
	/// </summary>
	[SerializeField]
	private Vector3 cordRotateAxis;

	private float sitObjectZ;

	[SerializeField]
	private float m_Angle;

	/// <summary>
	/// 現在使用している座席設定
	/// </summary>
	public SitObjectDefine CurrentDef;

	public SitObjectDefine BeforeDef;

	[SerializeField]
	private Vector3 boardOffset;

	[SerializeField]
	private Vector3 charaSwingAxis;

	[SerializeField]
	private float charaOffsetZ;
	[SerializeField]
	public float[] charaOffsetZAddWeights;
	[SerializeField]
	public Vector3[] characterWeightOffset;
	[SerializeField]
	public Vector3 charaOffsetAddSleep;

	[SerializeField]
	private float charaAngleMultipier;
	[SerializeField]
	private float minCharaAngle;
	[SerializeField]
	private float maxCharaAngle;

	[SerializeField]
	private List<CharaPosition> m_CharaPosition = new List<CharaPosition>();

	/// <summary>
	/// Is revision turn
	/// </summary>
	Vector3 _RevisionTurn( Vector3 p )
	{
		return viking.RevisionTurn( p );
	}

	/// <summary>
	/// Inits the sprite index.
	/// </summary>
    void _InitializeSpriteIndex()
	{
		// Every name is resolved against the first part sprite's atlas, so all names must exist
		// there; this has to run before SetSitBoardTransform, which reads spriteIndices.
		exAtlas atlas = sitPartsSprites[0].atlas;

		foreach( SitObjectDefine def in sitObjectDefs )
		{
			def.spriteIndices = def.spriteNames.Select( name => atlas.GetIndexByName(name) ).ToArray();
		}
	}

    // Use this for initialization
    void Start()
    {
        _InitializeSpriteIndex();

		// Combined once here; applied to a vector, eyeRotate2 acts first and eyeRotate1 second,
		// and the result is the outermost rotation of each pose.
		eyeRotate = Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);
		sitTransform = transform.FindChild("sit");
		// The depth is captured before the first pose, and every later pose puts the board back at
		// this z.
		sitObjectZ = sitTransform.localPosition.z;

		SetSitBoardTransform(0.0f, 0);
    }

	/// <summary>
	/// Returns the definition whose key angle is nearest, clamping to the first and last. With keys
	/// -30, 0, 30: angle 10 lies in [0,30) and the midpoint 15 is above it, giving the 0
	/// definition; angle 20 gives the 30 definition; exactly 15 gives the upper one.
	/// </summary>
	private SitObjectDefine _GetSitObjectDef( float angle )
	{
		if( angle <= sitObjectDefs[0].keyRotateAngle )
			return sitObjectDefs[0];

		if( sitObjectDefs[sitObjectDefs.Length-1].keyRotateAngle <= angle )
			return sitObjectDefs[sitObjectDefs.Length-1];

		for( int i = 0; i < sitObjectDefs.Length-1; i++ )
		{
			float key0 = sitObjectDefs[i].keyRotateAngle;
			float key1 = sitObjectDefs[i+1].keyRotateAngle;

			if( key0 <= angle && angle < key1 )
			{
				float mid = (key0+key1)*0.5f;
				return mid > angle ? sitObjectDefs[i] : sitObjectDefs[i+1];
			}
		}

		return sitObjectDefs[sitObjectDefs.Length-1];
	}

	public float GetAngle()
	{
		return m_Angle;
	}

	public CharaPosition SetSitBoardTransform( float angle, int index = 0 )
	{
		m_Angle = angle;

		this.BeforeDef = this._GetSitObjectDef( angle );

		SitObjectDefine sitDef = this._GetSitObjectDef( angle );

		this.CurrentDef = sitDef;

		// The board hangs cordLength below the anchor, rotated by the swing angle about
		// cordRotateAxis and then by the eye rotation. With no eye rotation, a Z axis and angle
		// 90, (0,-L,0) becomes (L,0,0).
		Quaternion rotateQ = eyeRotate * Quaternion.AngleAxis( angle, cordRotateAxis );
		Vector3 p = rotateQ * new Vector3(0,-cordLength,0);
		Vector3 anchor = cordAnchor - sitDef.boardCenterOffset + boardOffset;
		p += anchor;
		p.z = sitObjectZ;

		p = _RevisionTurn(p);
		sitTransform.localPosition = p;

		exAtlas atlas = sitPartsSprites[0].atlas;

		Vector2 spriteOffset = _RevisionTurn(sitDef.spriteOffset);

		for( int i = 0; i < sitPartsSprites.Length; i++ )
		{
			exSprite sprite = sitPartsSprites[i];
			// spriteIndices and spriteNames need at least as many entries as sitPartsSprites.
			sprite.SetSprite( atlas, sitDef.spriteIndices[i], false );
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sitDef.spriteNames[i]);

			// Optional extra offset per sprite; a null array, or one shorter than the sprite list,
			// gives zero for the sprites it does not cover.
			Vector2 spriteOption
				= (sitDef.sitOptionSpriteOffsets == null || i >= sitDef.sitOptionSpriteOffsets.Length)
				? Vector2.zero
				: _RevisionTurn(sitDef.sitOptionSpriteOffsets[i]) ;

			sprite.offset = spriteOffset + spriteOption;
		}

		Vector3 cordOffset0 = _RevisionTurn( cordBeginPoints[0] );
		Vector3 cordOffset1 = _RevisionTurn( cordBeginPoints[1] );

		// Two cords per begin point: cords 0 and 1 start at the first point, and cords 2 and 3 at
		// the second. So cords and cordAnchorOffsets need four entries whenever cords is not
		// empty.
		Vector3[] cordOffsets = new Vector3[]{
			cordOffset0,
			cordOffset0,
			
			cordOffset1,
			cordOffset1,
		};

		if( cords.Length > 0 )
		{
			for( int i = 0; i < cordOffsets.Length; i++ )
			{
				// The anchor offset is taken in the board's space, then brought into this object's
				// local space through world space so it matches the begin points.
				Vector3 worldPoint = sitTransform.TransformPoint( _RevisionTurn(sitDef.cordAnchorOffsets[i]) );
				worldPoint = base.transform.InverseTransformPoint( worldPoint );

				cords[i].SetPoint( cordOffsets[i], worldPoint );
			}
		}

		// CharaPosition is a class, so this reference sees the updates the loop below makes; index
		// must be a valid list index.
		CharaPosition charaPos = m_CharaPosition[index];

		CharaPosition[] charaPositions = m_CharaPosition.ToArray();
		for( int i = 0; i < charaPositions.Length; i++ )
		{
			CharaPosition savedCharaPos = m_CharaPosition[i];
			// The angle is negated when the viking is not turned, clamped, then scaled. Angle 20
			// unturned gives -20; with minCharaAngle -15 and multiplier 2, the rider gets -30.
			savedCharaPos.angle = Mathf.Clamp( viking.IsTurned() ? angle : -angle, minCharaAngle, maxCharaAngle ) * charaAngleMultipier;
			// charSitOffset needs one entry per rider. The z value is then forced to charaOffsetZ
			// before the viking's TransformPoint.
			savedCharaPos.offset = rotateQ * charaSwingAxis + savedCharaPos.slideOffset + savedCharaPos.offsetWeights + (Vector3)sitDef.charSitOffset[i];
			savedCharaPos.offset.z = charaOffsetZ;

			savedCharaPos.offset = viking.TransformPoint( savedCharaPos.offset );
		}

		return charaPos;
	}
}
