/*
 * Shows two characters and a smoke effect for a decoration part, and lets one character at a time
 * use it, depending on the reward state read from NamekoEventUtil each time it is needed. Update
 * compares that state with the one stored on the previous frame. On entering LEVEL5 it resets and
 * shows both characters, and on entering LEVEL4 it hides them. Initialize clears the in-use flag
 * and resets the objects; it runs on Awake, every frame while placement is not fixed, and on
 * position or turn changes. IsUsable claims the part by setting m_IsUsing, and Finish releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamekoEventReward : DecopartsManager
{
	#region 構造体
	// なめとこくん情報
	[System.Serializable]
	public class NamekoCharacter
	{
		public GameObject game;			// なめこゲーム
		public exSprite spriteAnime;	// アニメーションするために使われていたスプライト
		public Animation anime;			// アニメーション
		public CollaborationCharacter character;	// キャラクター情報
		public Transform transform;		// GameObjectの座標情報
		public float animeDelay;		// アニメーション時間
	}
	// 猫さいどの座標情報
	[System.Serializable]
	public class CatPos
	{
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList = new List<Vector3>();
		public List<Vector3> m_DancePointList = new List<Vector3>();
		public List<Vector3> m_HousePointList = new List<Vector3>();

		/// <summary>
		/// Each access returns a new list of the authored points passed through the owning part's
		/// TransformPointList, so m_Decoparts must be assigned before any of these properties is
		/// read.
		/// </summary>
		public List<Vector3> WaitPointList{
			get{ return m_Decoparts.TransformPointList(m_WaitPointList); }
		}
		public List<Vector3> SitPointList{
			get{ return m_Decoparts.TransformPointList(m_SitPointList); }
		}
		public List<Vector3> DancePointList{
			get{ return m_Decoparts.TransformPointList(m_DancePointList); }
		}
		public List<Vector3> HousePointList{
			get{ return m_Decoparts.TransformPointList(m_HousePointList); }
		}
	}
	// なめことくんの座標情報
	[System.Serializable]
	public class NamekoPos
	{
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList = new List<Vector3>();
		public List<Vector3> m_DancePointList = new List<Vector3>();
		public List<Vector3> m_HousePointList = new List<Vector3>();
		
		public List<Vector3> NoneWorkingPointList{
			get{ return m_Decoparts.TransformPointList(m_NoneWorkingPointList); }
		}
		public List<Vector3> WaitPointList{
			get{ return m_Decoparts.TransformPointList(m_WaitPointList); }
		}
		public List<Vector3> SitPointList{
			get{ return m_Decoparts.TransformPointList(m_SitPointList); }
		}
		public List<Vector3> DancePointList{
			get{ return m_Decoparts.TransformPointList(m_DancePointList); }
		}
		public List<Vector3> HousePointList{
			get{ return m_Decoparts.TransformPointList(m_HousePointList); }
		}
	}
	// ペロさんの座標情報
	[System.Serializable]
	public class PeroPos
	{
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList = new List<Vector3>();
		public List<Vector3> m_DancePointList = new List<Vector3>();
		public List<Vector3> m_HousePointList = new List<Vector3>();
		
		public List<Vector3> NoneWorkingPointList{
			get{ return m_Decoparts.TransformPointList(m_NoneWorkingPointList); }
		}
		public List<Vector3> WaitPointList{
			get{ return m_Decoparts.TransformPointList(m_WaitPointList); }
		}
		public List<Vector3> SitPointList{
			get{ return m_Decoparts.TransformPointList(m_SitPointList); }
		}
		public List<Vector3> DancePointList{
			get{ return m_Decoparts.TransformPointList(m_DancePointList); }
		}
		public List<Vector3> HousePointList{
			get{ return m_Decoparts.TransformPointList(m_HousePointList); }
		}
	}

	[System.Serializable]
	public class RoutineParam
	{
		
	}
	public enum ACTION_TYPE
	{
		/// <summary>
		/// SIT, DANCE and HOUSE take values 0 to 2 because GetActionParam uses the value as a list
		/// index. NONE and WAIT are negative, so they are outside that range.
		/// </summary>
		NONE = -2,
		WAIT = -1,
		SIT = 0,
		DANCE = 1,
		HOUSE = 2,
		MAX = 3,
	}
	[System.Serializable]
	public class ActionParam
	{
		public ACTION_TYPE actionType;	// アクションタイプ
		/// <summary>
		/// GetNextAction reads this as a weight: the number of table slots the action gets is the
		/// number of whole steps of i below it. For example, 2.5 gives i = 0, 1, 2, so three slots.
		/// </summary>
		public float actionPercent;		// 確率.
		public float minActionTime;		// 最小時間
		public float maxActionTime;		// 最大時間
	}
	#endregion
	#region Inspector
	// エントリーポイント
	[SerializeField]
	public Vector3 m_EntryPoint;
	#endregion

	#region 変数
	/// <summary>
	/// Set when a character is accepted in IsUsable. Cleared only by Finish or Initialize, and
	/// every busy query returns it.
	/// </summary>
	private bool m_IsUsing;
	/// <summary>
	/// Last frame's state, compared in Update so that each transition into LEVEL4 or LEVEL5
	/// triggers its reset only once.
	/// </summary>
	private NamekoEventUtil.STATE m_PrevState;
	#endregion

	#region 煙に必要な変数
	[SerializeField]
	private Transform m_SmokePos;
	private ParticleEmitter m_SmokeParticle;
	#endregion
	#region なめこくんに必要な変数
	[SerializeField]
	public NamekoCharacter m_NamekoKun;
	[SerializeField]
	public NamekoCharacter m_Pero;
	public CatPos m_CatPos;
	public NamekoPos m_NamekoPos;
	public PeroPos m_PeroPos;
    [SerializeField]
    public List<ActionParam> m_ActionParamList;
    /// <summary>
    /// Built lazily on the first GetNextAction call and never rebuilt, so later edits to
    /// m_ActionParamList do not change the draw.
    /// </summary>
    private Dictionary<int, ACTION_TYPE> m_CachedActionPer;
	#endregion

	#region プロパティ
	// 現在の状態取得.
	private NamekoEventUtil.STATE m_NowState{
		// Read fresh from NamekoEventUtil on every access, so the value can change between two
		// uses within the same method.
		get{ return NamekoEventUtil.GetRewardState(); }
	}
	// 状態取得----
	private NamekoEventUtil.STATE LEVEL4 { get { return NamekoEventUtil.STATE.LEVEL4; } }
	private NamekoEventUtil.STATE LEVEL5 { get { return NamekoEventUtil.STATE.LEVEL5; } }
	#endregion

    #region OverrideMethod群
    /// <summary>
    /// Offers no entry point while the part is occupied or outside LEVEL5. Otherwise it returns the
    /// single authored point, adjusted by RevisionTurn.
    /// </summary>
    public override Vector3[] GetEntryPoints(){
		if (m_IsUsing) {
			return null;
		}
		// 5段階目でない場合はエントリーさせない
		if (m_NowState != LEVEL5){
			return null;
		}
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }
	public Vector3 GetEntryPoint(){
		return TransformPoint (m_EntryPoint);
	}
	public ObjectManager GetObjectManager(){
		return objManager;
	}
	public override bool IsBusy(){ return m_IsUsing; }
	public override bool IsAllBusy(){ return IsBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex){ return IsBusy(); }
	public override bool IsPlayingAnimation(){ return IsAllBusy(); }
	public void Finish(){ m_IsUsing = false; }

	protected override void Awake(){
		base.Awake();
		// 煙Spriteを表示.
		EnableSmoke ();
		// 初期化
		Initialize ();
	}
	/// <summary>
	/// Initialize runs before the state check, and m_PrevState is saved last. This order means a
	/// transition detected this frame acts on already reset objects and is not seen again next
	/// frame.
	/// </summary>
	protected override void Update(){
		base.Update ();
		// 配置が確定していない間は初期化する
		if (objManager != null && objManager.IsFixed () == false) {
			Initialize ();
		}
		// 段階確認して処理をする
		if (m_PrevState != LEVEL5 && m_NowState == LEVEL5) {
			ObjectReset ();
			NamekokunPlay (ACTION_TYPE.WAIT);
			PeroPlay ();
		}
		if (m_PrevState != LEVEL4 && m_NowState == LEVEL4) {
			// オブジェクトをリセットする
			ObjectReset ();
		}
		// 現在の状態を保存
		m_PrevState = m_NowState;
	}
	protected override void OnChangePosition (){ Initialize (); }
	protected override void OnChangeTurn(){ Initialize (); }
    public override void OnObjectTurn(){}
	#endregion


	// 家具初期化処理.
	private void Initialize(){
		m_IsUsing = false;
		ObjectReset ();
	}

    /// <summary>
    /// Checks happen in this order: busy, then state, then the squared 3D distance between the
    /// turned entry point and the character's position relative to this part. Only after all three
    /// pass is the part marked in use, before the Param is built.
    /// </summary>
    protected override Param IsUsable(Character chara){
		// 全使用中だったら
		if (IsAllBusy() == true){
			return null;
		}
		// 5段階目でない場合はエントリーしないようにする
		if (m_NowState != LEVEL5) {
			return null;
		}
		Vector3 charaTrans = (chara.transform.localPosition - this.transform.localPosition);
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
        if ((entryPoint - charaTrans).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
            return null;
        }
		m_IsUsing = true;
		Param param = new Param (this, this, CharacterState.EventBreedNameko_Free);
		return CreateParam (CharacterState.EventBreedNameko_Free, param);
    }
	// アニメーションに入れるかの設定.
	public override bool IsAnimationEnable(){ return !IsBusy(); }
	// Tapされたときの処理.
	public void PlayTapAnimation(){
		// 使われていないかつ、5段階目
		if (!m_IsUsing && m_NowState == LEVEL5) {
			// アニメーション再生.
			GetComponent<Animation> ().Play ("DecopartsTap");
		}
	}
	public override void TapAction (){
		// Plays one sound effect picked at random from the tap list. Random.Range with int
		// arguments excludes the upper bound, so every index is valid. No sound plays in LEVEL4.
		if (m_tapSEList != null && 0 < m_tapSEList.Count) {
			// 4段階目ではない
			if (m_NowState != LEVEL4) {
				// SEを鳴らす.
				EL_Singleton<SoundManager>.GetInstance ().Play (
					m_tapSEList [ Random.Range ( 0, m_tapSEList.Count ) ], -1 );
			}
		}
	}
    // 同じじゃない次の行動を返す.
    public ACTION_TYPE GetNextAction ( ACTION_TYPE prevActionType )
    {
        // 作ってないのであれば作っといて.
        if( m_CachedActionPer == null )
        {
            // Gives each action one consecutive key per slot. For example, SIT with weight 3 and
            // DANCE with weight 1 give keys 0 to 2 for SIT and key 3 for DANCE.
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
            int totalIndex = 0;
            m_ActionParamList.ForEach( o =>
            {
                for( int i = 0 ; i < o.actionPercent; i++ )
                {
                    m_CachedActionPer.Add( totalIndex, o.actionType );
                    ++totalIndex;
                }
            } );
        }

        int keyId = 0;
        // Keeps drawing until the action differs from the previous one. With the example weights
        // and a previous SIT, only key 3 ends the loop. The table therefore needs at least one
        // slot of a different action.
        do
        {
            keyId = Random.Range( 0, m_CachedActionPer.Count );
        } while( m_CachedActionPer[keyId] == prevActionType );
        // 前回と異なる行動を返す
        return m_CachedActionPer[keyId];
    }

	// 家具リセット.
	public void ObjectReset(){
		NamekokunReset ();
		PeroReset ();
		SmokeReset ();
	}
	// ActionParam取得。
	public ActionParam GetActionParam (ACTION_TYPE actionType){
		// The list must be ordered to match the enum values: SIT first, then DANCE, then HOUSE.
		return m_ActionParamList[(int)actionType];
	}

	// なめこくん家具をリセットする.
	public void NamekokunReset(){
		// 4段階目は非表示、5段階目は初期位置に配置.
		if (m_NowState == LEVEL4) {
			// In LEVEL4 the character is hidden. In LEVEL5 it is stopped, faced the default way
			// and set to the NONEWORKING animation at the first none-working point, which must
			// exist. In any other state it is shown.
			m_NamekoKun.game.SetActive(false);
		} else if (m_NowState == LEVEL5) {
			m_NamekoKun.character.StopAnimation ();
			m_NamekoKun.character.SetDefaultDirection ();
			m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
			m_NamekoKun.transform.localPosition = TurnPosition (m_NamekoPos.m_NoneWorkingPointList [0]);
		} else {
			m_NamekoKun.game.SetActive(true);
		}
	}
	// なめこくんプレイ開始.
	public void NamekokunPlay(ACTION_TYPE type){
		m_NamekoKun.game.SetActive(true);
	}
	// ペロ家具をリセットする.
	public void PeroReset(){
		// 4段階目は非表示、5段階目は初期位置に配置.
		if (m_NowState == LEVEL4) {
			m_Pero.game.SetActive(false);
		} else if (m_NowState == LEVEL5) {
			m_Pero.character.StopAnimation ();
			m_Pero.character.SetDefaultDirection ();
			m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
			m_Pero.transform.localPosition = TurnPosition (m_PeroPos.m_NoneWorkingPointList [0]);
		} else {
			m_Pero.game.SetActive(true);
		}
	}
	// ペロさんプレイ開始.
	public void PeroPlay(){
		m_Pero.game.SetActive(true);
	}
	// 煙を出現させる.
	public void EnableSmoke(){
		// 4段階目は表示させない
		if (m_NowState == LEVEL4) {
		}
		else{
			if (m_SmokeParticle == null) {
				// Loads and places the smoke prefab only once; later calls do nothing while
				// m_SmokeParticle is set. It is skipped entirely in LEVEL4.
				m_SmokeParticle = ((GameObject)Instantiate (Resources.Load ("Smoke/Smoke"))).GetComponent<ParticleEmitter> ();
				// 位置調整
				m_SmokeParticle.transform.parent = m_SmokePos;
				m_SmokeParticle.transform.localPosition = Vector3.zero;
				m_SmokeParticle.transform.localScale = Vector3.one;
				// 初期化済みのパーティクル再生.
				m_SmokeParticle.emit = true;
			}
		}
	}
	// 煙をリセットする。
	public void SmokeReset(){
		// 4段階目ならemitをfalse
		if (m_NowState == LEVEL4) {
			// Only stops emission in LEVEL4. Other states leave the particle as it is.
			if (m_SmokeParticle != null) {
				m_SmokeParticle.emit = false;
			}
		}
	}
	// 逆座標にして返す.
	private Vector3 TurnPosition(Vector3 p){
		// Mirrors the x coordinate when the part is turned. For example, (2, 1, 0) becomes (-2, 1,
		// 0).
		return IsTurned() ? new Vector3 (p.x * -1, p.y, p.z) : p;
	}
}
