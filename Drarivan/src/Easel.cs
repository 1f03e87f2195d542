/*
 * Controls an easel where characters reserve entry points, and lights a book when the player has
 * puzzle pieces to place. With m_simultaneousUse off, one reservation blocks the whole easel; with
 * it on, each entry index gets its own bit in m_used. Awake subscribes OnAddItem to the player's
 * item event and checks the save data once, and OnDestroy unsubscribes. Turning the object mirrors
 * the picture's shear and rebuilds the book mesh and collider.
 */
using UnityEngine;


public class Easel : DecopartsManager
{
	[SerializeField]
	private bool			m_simultaneousUse;
	[SerializeField]
	private Vector3[]		m_entryPoints;
	[SerializeField]
	private Vector3[]		m_movePoints;
	[SerializeField]
	private float			m_minSitTime		= 5.0f;
	[SerializeField]
	private float			m_maxSitTime		= 10.0f;

	[SerializeField]
	private Animation		m_dictionaryAnime	= null;
	[SerializeField]
	private ParticleEmitter	m_particle			= null;
	[SerializeField]
	private exSprite		m_picture			= null;

	[SerializeField]
	private EaselController	m_easelController	= null;
	[SerializeField]
	private CharacterState	m_changeState	= CharacterState.Decoparts_Easel;


	private int				m_used				= 0;
	private bool			m_isNewPiece		= false;

	public bool IsNewPiece()
	{
		return this.m_isNewPiece;
	}

	void OnDestroy()
	{
		PlayerController.I.OnAddItem -= this.OnAddItem;
	}

	public EaselController GetEaselController()
	{
		return this.m_easelController;
	}

	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(this.m_entryPoints);
	}

	public override void OnObjectTurn()
	{
		if (this.m_picture != null)
		{
			// Negating the x shear mirrors the picture's slant along with the turned object.
			this.m_picture.shear = new Vector2(this.m_picture.shear.x * -1.0f, this.m_picture.shear.y);
		}

		this.TurnBook();
	}

	/// <summary>
	/// 本の画像のUVとメッシュを調整する
	/// </summary>
	private void TurnBook()
	{
		var target = this.m_easelController.gameObject;

		var sprite = target.GetComponent<exSprite>();
		var meshFilter = target.GetComponent<MeshFilter>();
		var meshCol = target.GetComponent<MeshCollider>();
		if (sprite != null && meshFilter != null && meshCol != null)
		{
			Mesh	mesh = null;

			mesh = meshFilter.sharedMesh;

			if (mesh != null)
			{
				// The shared mesh is refreshed and assigned to the MeshCollider again, so the
				// collider follows the updated shape.
				mesh.RecalculateBounds();
				mesh.RecalculateNormals();
				sprite.ForceUpdateMesh(mesh);
				meshCol.sharedMesh = mesh;
			}
		}

		base.transform.localScale = new Vector3(1.0001f, 1.0001f, 1.0f);
	}

	public override bool IsBusy()
	{
		return this.m_used != 0;
	}

	public override bool IsAllBusy()
	{
		// Single use: busy as soon as any bit is set. Shared use: every entry bit must be set; for
		// example, three entries need m_used == 7.
		return (this.m_simultaneousUse == false && this.m_used != 0) ||
			(this.m_simultaneousUse == true && this.m_used == (1 << this.m_entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return this.m_simultaneousUse == false ? this.IsBusy() : this.IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (this.m_simultaneousUse == true)
		{
			return (((1 << entryPointIndex) & this.m_used) != 0);
		}
		return this.m_used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_used = 0;

		//アイテムをすべて邪魔をせずに受け取ると、
		//絵が出てこないので、OnAddItemで絵がもらえるかでかえればよい
		PlayerController.sInstance.OnAddItem += OnAddItem;
		CheckNewPuzzlePiece();
	}


	public void Finish(int useFlag)
	{
		this.m_used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (this.m_simultaneousUse == false && this.m_used != 0)
		{
			return null;
		}

		var charaPosition = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < this.m_entryPoints.Length; i++)
		{
			var position = this.RevisionTurn(this.m_entryPoints[i]);

			int useFlag = (1 << i);
			if ((useFlag & this.m_used) != 0)
			{
				continue;
			}
			// Distance is measured in the x-y plane only, ignoring z.
			var distance = Vector2.Distance(new Vector2(position.x, position.y), new Vector2(charaPosition.x, charaPosition.y));
			if (distance > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			this.m_used |= useFlag;

			var param = new RoutineParam();
			param.entryPoint = position;
			param.movePoints = this.RevisionTurn(this.m_movePoints);
			param.minSitTime = this.m_minSitTime;
			param.maxSitTime = this.m_maxSitTime;
			// index carries the bit flag, not the loop index: entry 2 gives 4, the same kind of
			// value Finish clears.
			param.index = useFlag;

			return this.CreateParam(this.m_changeState, param);
		}

		return null;
	}

	public void CheckNewPuzzlePiece()
	{
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if( saveData != null && 
		   saveData.m_commonData != null && 
		   saveData.m_commonData.puzzleData != null ){

			//パズルの総数を求める
			PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
			// Stops at the first puzzle whose held pieces outnumber its placed pieces while it is
			// not yet complete. For example, 3 held, 2 placed and divCnt 9 sets the flag. Without
			// save data there is no new piece.
			foreach( var puzzleData in puzzleParam.Params ){
				//所持しているピースの量を求める
				int item_num = PlayerController.GetItemCount( puzzleData.pieceID );
				int puzzleNum = 0;

				//すでに獲得しているピースの量を求める
				foreach( var data in saveData.m_commonData.puzzleData.puzzleList ){
					if( data.id == puzzleData.id ){
						// Each set bit in the saved pieces counts as one placed piece for the
						// puzzle with the same id.
						var bit = new Bits( data.pieces );
						for( int i=0; i<bit.Length; ++i ){
							puzzleNum += bit[i] ? 1 : 0;
						}
					}
				}
				
				//所持しているピースの量のほうが多いパズルがあったら獲得可能と知らせる
				if( puzzleNum < item_num && puzzleNum < puzzleData.divCnt ){
					SetNewPiece( true );	//ピース獲得可能
					return;
				}
			}
		}

		SetNewPiece( false );	//ピース獲得不可能
	}

	//プレイヤーがアイテム受け取った時
	public void OnAddItem( ItemList item , int itemCount )
	{
		// this != null uses Unity's overloaded check, so a destroyed easel ignores the event. This
		// handler only ever turns the flag on; CheckNewPuzzlePiece can turn it off.
		if( this != null && itemCount > 0 ){
			ItemListParam.InnerClass data = GameController.GetItemParam( item );
			if( data.ShopType == ShopType.PUZZLE_PIECE ){
				SetNewPiece( true );
			}
		}
	}

	//新しいピースがあるか
	private void SetNewPiece( bool isNew )
	{
		this.m_isNewPiece = isNew;

		//新しいパズルのピースを持っていた場合本を光らせる、それ以外は非表示
		if( isNew == true )
		{
			if (this.m_dictionaryAnime != null)
			{
				this.m_dictionaryAnime.Play();
			}
			if (this.m_particle != null)
			{
				this.m_particle.emit = true;
			}
		}
		else
		{
			if (this.m_dictionaryAnime != null)
			{
				this.m_dictionaryAnime.Stop();
				// Stopping leaves the book where the animation left it, so its local position is
				// reset to zero.
				this.m_dictionaryAnime.transform.localPosition = Vector3.zero;
			}
			if (this.m_particle != null)
			{
				this.m_particle.emit = false;
			}
		}
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public float minSitTime;
		public float maxSitTime;
		public int index;
	}
}
