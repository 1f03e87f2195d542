/*
 * Turns a rocking angle into the reindeer's shown head and body frames and into the seated
 * characters' positions and rotations. _Initialize, run from Awake (also in edit mode), finds the
 * head and body child sprites and resolves each FrameDef's sprite names to atlas indexes. It also
 * finds the parent RockingReindeer and creates one CharaTransform per charaAnchor element.
 * SetAngle picks the rotateDefs entry nearest the angle, shows its frame through _SetFrame, and
 * fills every CharaTransform from the matching charaPositions and charaRotations. The parent reads
 * these through GetCharaTransform.
 */
using System;
using UnityEngine;
using DynamicAtlas;

[ExecuteInEditMode]
public class RockingReindeerManager : MonoBehaviour
{
	private RockingReindeer parent;
	/// <summary>
	/// Fixed view tilt: 30° about x composed with −45° about y. SetAngle multiplies the rocking
	/// rotation onto it.
	/// </summary>
	private Quaternion eyeRotate;
	
	[SerializeField]
	private Vector3[] charaPositions;
	[SerializeField]
	private float[] charaRotations;
	
	[SerializeField]
	private Vector3 headAnchor;
	[SerializeField]
	private Vector3 bodyAnchor;
	
	public exSprite head;
	public exSprite body;
	
	// 椅子に座るキャラクターの位置を調整するパラメータ
	[SerializeField]
	private Vector3[] charaAnchor;
	[SerializeField]
	private float[] charaPositoinZ;
	
	// 椅子に座るキャラクターの変換行列を保存する場所
	public class CharaTransform
	{
		public Vector3 position;
		public float rotate;
	}
	
	// 椅子に座るキャラクターの配置変換行列
	private CharaTransform[] charaTransforms;

	[Serializable]
	public class FrameDef
	{
		// 表示スプライト名
		public string headSpriteName;
		public string bodySpriteName;
		// 指定スプライト名のインデックス
		[NonSerialized]
		public int headSpriteIndex;
		[NonSerialized]
		public int bodySpriteIndex;
	}
	
	[Serializable]
	public class RotateDef
	{
		// この角度内ならこのフレーム
		public float angle;
		// フレーム定義
		public int frameIndex;
	}

	private Vector3 saddlePosition;
	private Quaternion rotate;

	[SerializeField]
	public Vector3[] standOffset = null;
	[SerializeField]
	public Vector3[] sitOffset = null;
	[SerializeField]
	private float charaRotateCofficient;

	public FrameDef[] frames;
	public RotateDef[] rotateDefs;
	
	private void _Initialize ()
	{
		this.eyeRotate = 	Quaternion.Euler( 30f, 0f, 0f ) *
							Quaternion.Euler( 0f, -45f, 0f );
		
		Transform tr = this.transform;
		// Needs direct children named "head" and "body" that carry exSprite components.
		Transform photo = tr.FindChild( "head" );

		this.head = photo.GetComponent<exSprite>();
		this.body = tr.FindChild( "body" ).GetComponent<exSprite>();

		exAtlas atlas = this.head.atlas;

		foreach (FrameDef frame in this.frames )
		{
			// The indexes are not serialized, so they are worked out again from the names on each
			// initialization.
			frame.headSpriteIndex = atlas.GetIndexByName(frame.headSpriteName);
			frame.bodySpriteIndex = atlas.GetIndexByName(frame.bodySpriteName);
		}
		
		// The RockingReindeer must sit on the direct parent; SetAngle uses it for TransformPoint
		// and IsTurned.
		parent = this.transform.parent.GetComponent<RockingReindeer>();
		
		this.charaTransforms = new CharaTransform[charaAnchor.Length];
		for (int i = 0; i < charaAnchor.Length; i++)
			this.charaTransforms[i] = new CharaTransform();
	}
	
	private void Awake ()
	{
		this._Initialize ();
	}
	
	private Vector3 _RevisionTurn (Vector3 p)
	{
		return parent.RevisionTurn(p);
	}
	
	public CharaTransform GetCharaTransform( int index )
	{
		return charaTransforms[index];
	}

	public void SetSaddlePosition()
	{
		saddlePosition = base.transform.localPosition;
	}
	
	public void ResetParam()
	{
		this.saddlePosition = Vector3.zero;
		this.rotate = Quaternion.Euler(Vector3.zero);
	}
	
	/**
	指定の角度に応じて、木馬の表示状態を変更する
	@param angle 角度
	*/
	public void SetAngle (float angle)
	{
		// 木馬そのものの座標と回転
		this.rotate = this.eyeRotate * Quaternion.AngleAxis(angle, Vector3.left);
		
		int i;
		
		// 上アニメーションを行う木馬は上下座標を保持している
		this.saddlePosition = this.transform.localPosition;
		
		// 上下アニメーションも行うが、キャラクターもアニメーションさせるので、
		// 結局常に呼びだし、キャラクターのアニメーション処理を行わせる
		
		// 木馬の動きに対応したフレームを探し
		// 表示フレームを更新する
		int index = 0;
		// 最初角度が最後までいているなら、あるいは最後の要素
		if (angle <= rotateDefs[0].angle)
		{
			index = 0;
		}
		else if (rotateDefs[rotateDefs.Length - 1].angle <= angle)
		{
			index = rotateDefs.Length - 1;
		}
		else
		{
			// 最初と最後以外
			for (i = 1; i < rotateDefs.Length; ++i)
			{
				float lower = rotateDefs[i - 1].angle;
				float upper = rotateDefs[i].angle;
				if (angle < lower || upper < angle)
					continue;

				// 上の方に近ければ上、下の方なんだったら下
				index = lower + upper < angle + angle ? i : i - 1;
				break;
			}
		}
		RotateDef current = rotateDefs[index];
		this._SetFrame(frames[current.frameIndex]);
		
		// キャラクターの位置も合わせる
		for (i = 0; i < charaAnchor.Length; i++)
		{
			// With z zeroed, only x and y of this transform's position offset the characters.
			this.saddlePosition.z = 0.0f;
			// Every CharaTransform gets the same position and rotation, both taken from the
			// current frame.
			Vector3 pos = parent.TransformPoint(charaPositions[current.frameIndex]) + 
						saddlePosition;
			this.charaTransforms[i].position = pos;
			// When the parent is turned, the rotation is negated to mirror it.
			if (parent.IsTurned() == false)
			{
				this.charaTransforms[i].rotate = charaRotations[current.frameIndex];
			}
			else
			{
				this.charaTransforms[i].rotate = -charaRotations[current.frameIndex];
			}
		}
	}
	/** 木馬に表示するフレームを更新する */
	private void _SetFrame (FrameDef frame)
	{

		exAtlas atlas = this.head.atlas;

		// Pending loads are cancelled before the new indexes are set; both sprites then load at
		// middle priority and are reported to DynamicSpriteManager straight away.
		this.head.CancelLoad();
		this.body.CancelLoad();

		this.head.SetSprite(atlas, frame.headSpriteIndex, false);
		this.body.SetSprite(atlas, frame.bodySpriteIndex, false);
		this.head.LoadDynamicSprite( ResourceLoader.PRIORITY.MIDDLE );
		this.body.LoadDynamicSprite( ResourceLoader.PRIORITY.MIDDLE );

		DynamicSpriteManager.NotifyBlitComplete( this.head );
		DynamicSpriteManager.NotifyBlitComplete( this.body );
	}
}
