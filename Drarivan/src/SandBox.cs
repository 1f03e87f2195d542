/*
 * Sandbox decoration. With simultaneousUse off, one character at a time may use it; with it on,
 * each entry is a separate bit in used. IsUsable takes the first free entry within reach, turns
 * the jump points, and builds a four-step action sequence through setActionType. EmitDustParticle
 * plays one of two dust emitters with settings that depend on the mode.
 */
using UnityEngine;



/// <summary>
///
///     砂場とオブジェを操作します
///     現在は砂(パーティクル)とテレビ（板）を操作します。
/// 
/// </summary>
public class SandBox : DecopartsManager
{
	// アクション
	public enum ActionType
	{
		None = -1,
		Play,
		Look,
		Glad,
		Sleep,
		Build,
		Watering,
		JumpMove
	}
	
	public class RoutineParam
	{
		/// <summary>
		/// IsUsable replaces this with a fresh array of the same length, 4.
		/// </summary>
		public ActionType[] actionType = new ActionType[ 4 ];
		
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 [] JumpingPoints;
		public bool jumpMoveFlag;
		public int ProbabilityWillTumble;
		public int useFlag;
		public float minActionTime;
		public float maxActionTime;
	}
	
	// 砂酔いのモード
	public enum DustMode
	{
		None = 0,
		Glad,
		Tumble,
		Build,
	}

	[SerializeField] private bool simultaneousUse;
	
	// 入口
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] JumpMovePoints;
	[SerializeField] public int[] ProbabilityWillTumble;
	private int used;
	
	// 砂酔いのパーティクル
	[SerializeField] private ParticleSystem[] dustParticle = null;
	
	[SerializeField] private float minActionTime = 5.0f;
	[SerializeField] private float maxActionTime = 10.0f;
	
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Bench;

	/// <summary>
	/// 砂埃を出す [public]
	/// </summary>
	/// <param name="Mode"> モード </param>
	/// <param name="isLeft"> 左出す？ </param>
	public void EmitDustParticle( DustMode Mode, bool isLeft = true ) {
		
		// When turned, left and right swap, so the dust stays on the same visual side.
		if( IsTurned() )
		{
			isLeft = !isLeft;
		}
		
		int emitPos = isLeft ? 0 : 1;
		
		float lifeTime, speed;
		// For example, Tumble gives a lifetime of 1.5 at speed 1.3, and Build gives a lifetime of
		// 0.1 at speed 0.5.
		switch( Mode )
		{
			case DustMode.Glad:
				lifeTime = 0.3f;
				speed = 1.3f;
				break;
			case DustMode.Tumble:
				lifeTime = 1.5f;
				speed = 1.3f;
				break;
			case DustMode.Build:
				lifeTime = 0.1f;
				speed = 0.5f;
				break;
			case DustMode.None: default:
				lifeTime = 0.8f;
				speed = 1.3f;
				break;
		}
		if( dustParticle != null )
		{
			// Index 0 is left and index 1 is right, so dustParticle needs two elements.
			dustParticle[emitPos].startLifetime = lifeTime;
			dustParticle[emitPos].startSpeed = speed;
			dustParticle[emitPos].Play();
		}
	}
	
	// 位置取得
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	// 利用中のチェック
	public override bool IsBusy()
	{
		return used != 0;
	}

	// 全入水中のチェック
	public override bool IsAllBusy()
	{
		// In single-use mode any bit means full; otherwise full needs every entry bit set.
		return
			( !simultaneousUse && used != 0 ) ||
			( simultaneousUse && used == ( 1 << entryPoints.Length ) - 1 );
	}

	// 動作中に入口への余計な来場を拒否するかどうか。
	public override bool IsPlayingAnimation()
	{
		return ( !simultaneousUse ) ? IsBusy() : IsAllBusy();
	}

	// 入水中のチェック
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// In single-use mode every entry counts as busy once any entry is taken.
		return
			( simultaneousUse && ( 1 << entryPointIndex & used ) != 0 ) ||
			( !simultaneousUse && used != 0 );
	}
		
	// 初期化
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}
	
	// 終了時処理
	public void Finish( int useFlag )
	{
		used &= ~useFlag;
	}
	
	// 利用に関する処理
	protected override Param IsUsable( Character chara )
	{
		// Single-use mode refuses once any slot is taken.
		if( !simultaneousUse && used != 0 ) return null;
		
		Vector3 charaPos, entryPoint;
		float sqrDis;
		RoutineParam param;
		
		// 親からのオフセットを考慮する
		charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for( int idx = 0; idx < entryPoints.Length; ++idx )
		{
		    entryPoint = RevisionTurn(entryPoints[idx]);
			int flag = 1 << idx;
			if( ( flag & used ) != 0 ) continue;
			
			sqrDis = ( entryPoint - charaPos ).sqrMagnitude;
			if( sqrDis > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			// 使用中に変更
			used |= flag;
			
			// パラメータ撃ち出し
			param = new RoutineParam();
			param.actionPoint = RevisionTurn( sitPoints[idx] );
			param.entryPoint = RevisionTurn( entryPoints[idx] );
			
			//ジャンプ箇所
			param.JumpingPoints = new Vector3[JumpMovePoints.Length];
			for (int i = 0; i < JumpMovePoints.Length; i++) {
				param.JumpingPoints[i] = RevisionTurn(JumpMovePoints[i]);
			}
			// Entries 2 and up get the JumpMove sequence; jumpMoveFlag below is true only for
			// entries 0 and 1.
			param.actionType = setActionType(param.actionType.Length, ( 2 <= idx ));
			param.jumpMoveFlag = (0 <= idx && idx < 2);
			
			
			//跳ねる確率
			param.ProbabilityWillTumble = ProbabilityWillTumble[idx];
			
			// 他設定
			param.useFlag = flag;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			
			return CreateParam( changeState, param );
		}
		
		return null;
	}
	
	
	/// <summary>
	/// 
	/// キャラクターの行動決定
	/// 
	/// </summary>
	/// <param name="length"> 配列の長さ設定 </param>
	/// <param name="JumpMove"> ジャンプ移動するか </param>
	/// <returns> 長さ形配列 </returns>
	
	private ActionType[] setActionType( int length, bool JumpMove = false ){
		// Draws from 0 to 9: Play has 5 chances in 10, Look 1, Glad 2 and Sleep 2. The default
		// case is never reached. The while loop redraws until the result differs from the previous
		// step, so no two adjacent steps match; for example, Play followed by another Play is
		// redrawn, giving something like Sleep.
		ActionType current = ActionType.None;
		ActionType preactionType = ActionType.None;
		ActionType[] output = new ActionType[length];
		
		for(int i = 0; i < length ; i++ ){
			while( preactionType == current ){
				switch ( UnityEngine.Random.Range( 0, 10 ) ){
				case 6:case 7: case 0:case 1:case 2:
					current = ActionType.Play;
					break;
				
				case 3:
					current = ActionType.Look;
					break;
				
				case 4:case 5:
					current = ActionType.Glad;
					break;
				
				case 8: case 9:
					current = ActionType.Sleep;
					break;
				
				default:
					current = ActionType.None;
					break;
				}
			}
			preactionType = current;
			output[i] = current;
		}
		
		if( JumpMove ){
			
			// Overrides the random draws, giving JumpMove followed by None for the remaining
			// steps.
			output[0] = ActionType.JumpMove;
			for(int i = 1; i < length ; i++ ){
				output[i] = ActionType.None;
			}
		}
		
		return output;
	}

}
