/*
 * Runs a podium where the first three entry indices are podium places and the rest are audience
 * slots. IsUsable claims a free entry point in the used bitmask and fills a RoutineParam. Assign
 * and Release track which character state holds each slot, and Finish frees both the bit and the
 * slot. Audience helpers count occupied slots past index 2, test whether more than half are
 * filled, and average their action points into a toss position. getReady flags let
 * IsAllGetReadyAction see when all three podium places have begun acting.
 */
using UnityEngine;

public class VictoryStand : DecopartsManager {
	
	public class RoutineParam{
		public int characterIndex;
		public bool getReady;
		public Vector3 entryPoint;		// 入場地点
		public Vector3 actionPoint;		// アクション地点
		public Vector3 landingPoint;    //  踊場地点
		public ActionType type;			// Actionの種類
	};
	
	public enum ActionType{
		First,Second,Third,Audience
		
	}
	
 	/// <summary>
 	/// Slots 0 to 2 are podium places; the helpers below treat every index from 3 up as audience.
 	/// </summary>
 	private const int MAX_PLAYER_NUMBER = 3;
	
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] public Vector3[] landingPoints;
	[SerializeField] private ActionType[] types;
    [SerializeField] private Vector3[] EndPositions;
	
	[SerializeField] private bool simultaneousUse = true;		// 同時使用を許可するか否か
	[SerializeField] public float waitActionInterval = 0.5f;	// くるくる接続を使用している場合の表彰台アクション へのインターバル
	
	[SerializeField] public float maxWaitTime = 10f;			// 見物している猫が待つ時間
	
	[SerializeField] public int ProbabilityGetAngry;			// 表彰台乗りがMad状態になる確率(0～100)
	
	[SerializeField] public int ProbabilityAllSleeping;			// 観客の全猫が眠る確率(0～100)
	[SerializeField] public int minActionTime = 5;				// 観客のAction最小継続時間 
	[SerializeField] public int maxActionTime = 10;				// 観客のAction最大継続時間
	[SerializeField] public float minSleepTime = 10f;			// 観客の寝る最小時間
	[SerializeField] public float maxSleepTime = 20f;			// 観客の寝る最大時間
	
	CharacterState_Decoparts_VictoryStand[] charas;		//OnAction状態にあるキャラを記録するための配列
	bool[] getReady;                                    //GetReady状態にあるキャラを記録するための配列
		
	/// <summary>
	/// Bit i set means entry index i is taken; distinct bits exist only for indices 0 to 31.
	/// </summary>
	int used;	// 各地点でのアクションが使用中であるか否かを表す２進フラグ
	
	public override Vector3[] GetEntryPoints(){
	    return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy(){
		return used != 0;
	}
	public override bool IsAllBusy(){
		// With five entry points the mask is 31, so this is true only when all five bits are set.
		return used == ( ( 1 << entryPoints.Length ) - 1 );
	}
    public override bool IsPlayingAnimation(){
        return IsBusy();
    }
    public override bool IsBusyByEntryPoint( int entryPointIndex ){
		return ( ( 1 << entryPointIndex ) & used ) != 0;
	}
	
	public void Finish( RoutineParam param ){
		int i = param.characterIndex;
		// Clears the bit and the slot by the param's index, whichever character currently holds
		// it.
		used &= ~( 1 << ( i & 31 ) );
		charas[ i ] = null;
	}

	protected override void Awake()
	{
		base.Awake();
		// Both arrays are sized per entry point, so the characterIndex handed out by IsUsable
		// always fits them.
		charas = new CharacterState_Decoparts_VictoryStand[entryPoints.Length];
		getReady = new bool[entryPoints.Length];
		used = 0;
	}
	
	// キャラに特定のindex番地を割り振る
	public void Assign( CharacterState_Decoparts_VictoryStand chara, RoutineParam param ){
		charas[ param.characterIndex ] = chara;
        getReady [ param.characterIndex ] = false;
	}
	
	// キャラから特定のindex番地を手放させる
	public void Release( CharacterState_Decoparts_VictoryStand chara, RoutineParam param ){
		int index = param.characterIndex;
		
		// Clears the slot only if this character still holds it, so a late release cannot evict a
		// newer holder; the ready flag is cleared either way.
		if ( charas[ index ] == chara ) { charas[ index ] = null; }
        getReady [ param.characterIndex ] = false;
	}
	
	public Vector3[] getRoute( RoutineParam param ){
		Vector3[] 左表彰台ルート = new Vector3[]{
			new Vector3( 1.0f, 0.5f,-1.51f ),
			new Vector3( 4.0f, 2f, -0.01f )
		};
		Vector3[] 右表彰台ルート = new Vector3[]{
			new Vector3(-3.0f, 2.5f, 0.49f ),
			new Vector3( 0.0f, 4f,   1.99f )
		};
		 
		
		// An even characterIndex picks 左表彰台ルート and an odd one 右表彰台ルート; both arrays are built fresh
		// each call, so converting them in place leaves nothing shared between calls.
		Vector3[] Route = ( param.characterIndex % 2 == 0 )? 左表彰台ルート : 右表彰台ルート;
		
		for( int i = 0 ; i < Route.Length ; i++ ){
			Route[i] = TransformPoint( Route[ i ] );
		}
		
		return Route;
	}
    
    public void isGetReady( RoutineParam param, bool flag ){
        getReady[ param.characterIndex ] = flag;
    }
    
    // 今いるexceed猫が全員Actionを開始したら
    // trueを返す
    public bool IsAllGetReadyAction()
    {
        bool t = true;
        // Checks only the three podium places, so entryPoints needs at least three entries.
        for( int i = 0; i < MAX_PLAYER_NUMBER; i++ )
        {
            t &= getReady[i];
        }
        return t;
    }
    
	public Vector3 getFirstPersonPosition(){
		return TransformPoint( landingPoints[ 0 ] );
	}
	
	// 現在見物しているキャラ数を数えて返す
	public int getCurrentAudienceNum(){
		CharacterState_Decoparts_VictoryStand[] viewers = GetAudience();
		
		int viewerCount = 0;
		// The viewers array only supplies the audience count; occupancy is read from charas
		// directly.
		for( int i = 0; i < viewers.Length; i++ )
		{
			if( charas[ MAX_PLAYER_NUMBER + i ] != null ) { viewerCount++; }
		}
		
		return viewerCount;
	}
	
	public bool IsSufficientAudienceNum(){
		int audienceCount = entryPoints.Length - MAX_PLAYER_NUMBER;
		int viewerCount = getCurrentAudienceNum() ;
		// With seven entry points there are four audience slots and Ceil(2) is 2, so three viewers
		// are needed; with eight, Ceil(2.5) is 3 and four are needed.
		return ( viewerCount > Mathf.Ceil( audienceCount / 2f ) )? true : false;
	}
	
	public CharacterState_Decoparts_VictoryStand[] GetAudience()
	{
		CharacterState_Decoparts_VictoryStand[] audience = new CharacterState_Decoparts_VictoryStand[ entryPoints.Length - MAX_PLAYER_NUMBER ];
		for( int i = 0; i < audience.Length; i++ ) {
			audience[ i ] = charas[ MAX_PLAYER_NUMBER + i ];
		}
		
		return audience;
	}
	
	// 見物人が押す宙返り台の位置を導出して返す
	public Vector3 getTossPosition(){
		Vector3 nominatePosition = new Vector3( 0f, 0f, -0.05f ) ; // 見物人が押す宙返り台の位置の候補
		
		CharacterState_Decoparts_VictoryStand[] viewers = GetAudience();
		for( int i = 0; i < viewers.Length; i++ )
		{
			if( charas[ MAX_PLAYER_NUMBER + i ] != null ) {
				nominatePosition += actionPoints[ MAX_PLAYER_NUMBER + i ];
			}
		}
		// Because the starting x and y are zero, x and y become the mean action point of the
		// occupied audience slots; z is then fixed at -0.001 before conversion.
		nominatePosition = nominatePosition / (float) getCurrentAudienceNum();
		nominatePosition.z = -0.001f;
		
		return ( TransformPoint( nominatePosition ) );
	}
	
	public Vector3 getEndPosition(int index)
	{
		if(index >= EndPositions.Length)
		{
			// An out-of-range index falls back to the first end position.
			return TransformPoint(EndPositions[0]);
		}

		return TransformPoint(EndPositions[index]);
	}

	protected override Param IsUsable(Character chara){

		// Here the character offset is turned and compared with the raw entry point in all three
		// axes, unlike the other parts, which turn the entry point and test x/y.
		Vector3 pos = RevisionTurn( chara.transform.localPosition - this.transform.localPosition );
		for( int i = 0; i < entryPoints.Length; i++ ){
			int flag = 1 << i;
			if( ( flag & used ) != 0 ){ continue; }
			
			if ( ( entryPoints[ i ] - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) { continue; }
			
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.entryPoint =TransformPoint(entryPoints[ i ]);
			param.actionPoint = TransformPoint( actionPoints[ i ]);
			param.landingPoint = TransformPoint( landingPoints[ i ] );
			param.characterIndex = i;
			// types is read by entry index, so it needs an element for each entry point.
			param.type = types[ i ];
			return CreateParam( CharacterState.Decoparts_VictoryStand, param );
		}
		return null;
	}
}
