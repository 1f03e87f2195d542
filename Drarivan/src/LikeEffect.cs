/*
 * Animates a short-lived floating sprite in two phases driven by a swappable list of updaters.
 * Start tints the sprite with a random color and adds a phase that stretches its height from zero
 * to a random size. When that phase reports completion, the list is replaced with updaters that
 * fade, grow and move the sprite. The object destroys itself after a random lifetime of two to
 * four seconds, or as soon as it is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class LikeEffect : MonoBehaviour {

	[SerializeField]		
		private List<Color> m_Colors;
	public exAtlas FriendAtlas = null;
	private Color m_InitColor = Color.white;

	private exSprite m_Sprite = null;	
	private Vector3 m_Direction = Vector3.up;

	private float m_DeadTimer = 0.0f;
	private float m_DeadTime = 1.0f;

	private List<CUpdate> m_Update = new List<CUpdate>();
	class CUpdate	
	{
		public virtual void Update(){}
		public virtual bool IsChange(){ return false; }
	}
	class CSpriteColorBase : CUpdate
	{
		protected exSprite m_Sprite = null;
		/// <summary>
		/// Applies the start color once at construction; its Update stays the base no-op.
		/// </summary>
		internal CSpriteColorBase(exSprite sp , Color initColor){
			m_Sprite = sp;
			m_Sprite.color = initColor;
			m_Sprite.Commit();			
		}
	}

	class CSpriteColor : CUpdate
	{
		public float m_Delta = -0.5f;
		protected exSprite m_Sprite = null;
		internal CSpriteColor(exSprite sp , float deadTime){
			m_Sprite = sp;
			// Rate that brings alpha from its current value to zero in 80% of the lifetime, e.g.
			// alpha 1 and lifetime 3 s gives -1/2.4 per second.
			m_Delta = (0.0f - m_Sprite.color.a)/(deadTime*0.8f);
		}
		public override void Update ()
		{
			var color = m_Sprite.color;
			color.a += m_Delta * Time.deltaTime; 
			m_Sprite.color = color;
			m_Sprite.Commit();
		}
	}
	class CScaleBase : CUpdate
	{
		protected exSprite m_Sprite = null;
		protected float m_DeltaScale = 10.0f;
		internal float m_InitScale = 0.0f;
		internal CScaleBase(exSprite sp){
			m_Sprite = sp;
		}
	}
	class CScaleFirst : CScaleBase
	{
		internal CScaleFirst(exSprite sp , float deadTime) : base(sp){
			// Width is fixed at 0.9 to 1.4 and height starts at zero, growing fast enough to reach
			// full size in 10% of the lifetime, e.g. 1.2 over 0.3 s is 4 per second.
			m_InitScale = 0.9f + Random.value * 0.5f;
			m_Sprite.scale = new Vector2(m_InitScale, 0.0f);
			m_DeltaScale = m_InitScale/(deadTime*0.1f);
		}
		public override void Update ()
		{
			var scl = m_Sprite.scale;
			scl.y += m_DeltaScale * Time.deltaTime; 
			if(scl.y >= m_InitScale){
				m_Sprite.scale = new Vector2(m_InitScale, m_InitScale);
				m_Sprite.Commit();				
				return;
			}
			m_Sprite.scale = scl;
			m_Sprite.Commit();
		}
		public override bool IsChange ()
		{
			// Predicts whether the next step reaches full height, without changing the sprite.
			var scl = m_Sprite.scale;
			scl.y += m_DeltaScale * Time.deltaTime; 
			return (scl.y >= m_InitScale);
		}
	}

	class CScaleSecond : CScaleBase
	{
		private float m_GoalScale = 0.0f;
		internal CScaleSecond(exSprite sp , float deadTime) : base(sp)
		{
			m_InitScale = m_Sprite.scale.x;
			m_GoalScale = m_Sprite.scale.x * 5.0f;
			// Both axes grow at the same rate, so the width reaches five times its start after 80%
			// of the lifetime.
			m_DeltaScale = (m_GoalScale - m_InitScale)/(deadTime*0.8f);
		}
		public override void Update ()
		{
			var scale = m_Sprite.scale;
			scale.x += m_DeltaScale * Time.deltaTime; 
			scale.y += m_DeltaScale * Time.deltaTime; 
			m_Sprite.scale = scale;
			m_Sprite.Commit();
		}
	}
	class CMoving : CUpdate
	{
		private float m_Speed = 600f;
		private Vector3 m_Direction;
		private Vector3 m_DeltaPos;
		private Transform m_MoveObj;
		internal CMoving(Vector3 dir, Transform movingObj){
			this.m_MoveObj = movingObj;		
			this.m_Direction = dir;		
			// Speed is fixed at construction, between 570 and 610 units per second along the
			// direction.
			this.m_DeltaPos = m_Direction * (this.m_Speed + UnityEngine.Random.Range(-30f, 10f));
		}
		
		public override void Update ()
		{
			Vector3 pos = this.m_MoveObj.localPosition;
			pos += m_DeltaPos * Time.deltaTime; 
			this.m_MoveObj.localPosition = pos;
		}
	}
	void Start () {

		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			if (null != FriendAtlas)
			{
				exSprite sprite = this.GetComponent<exSprite>();
				if (sprite != null)
				{
					// Non-Japanese builds swap in the English text sprite before m_Sprite is read.
					sprite.SetSprite(FriendAtlas, FriendAtlas.GetIndexByName("like_text_tate_en"), true);
				}
			}
		}

		//変数初期化
		m_DeadTime = 2.0f + Random.value * 2.0f; 
		m_DeadTimer = 0.0f;		
		m_Sprite = this.GetComponent<exSprite>();		
		
		SetData();

		//更新を追加
		m_Update.Add(new CSpriteColorBase(m_Sprite , m_InitColor));
				
		m_Update.Add(new CScaleFirst(m_Sprite , m_DeadTime));		
		
		//初期移動方向
		InitDir();
	}
	void InitDir()
	{
		// Tilts the up vector by an angle between 15 and 40 degrees about z and turns the object
		// to face it.
		float rad = Random.Range(40.0f , 15.0f);
		m_Direction = Quaternion.Euler(0f, 0f ,rad) * m_Direction;
		m_Direction.Normalize();
		this.transform.localRotation = Quaternion.FromToRotation(Vector3.up , m_Direction); 
	}
	// Update is called once per frame
	void Update () {
		if(CheckDestroy()){//オブジェクトが破棄されている
			return;
		}	

		//更新
		foreach(var item in m_Update){
			item.Update();
		}

		// Runs after the updaters; once the first phase is replaced no updater reports a change,
		// so the switch happens only once.
		ChangeNextState();
	}
	//オブジェクトの破壊
	bool CheckDestroy()
	{
		// Destroy takes effect at frame end, so returning true skips this frame's remaining
		// updates.
		if(m_DeadTimer > m_DeadTime){
			Object.Destroy(this.gameObject);
			return true;
		}
		m_DeadTimer += Time.deltaTime;
		return false;
	}	
	//状態遷移
	void ChangeNextState()
	{
		if(!IsChange()){
			return ;
		}
		ChangeMovingState();
	}
	bool IsChange()
	{
		foreach(var item in m_Update){
			if(item.IsChange()){
				return true;
			}
		}
		return false;
	}

	void ChangeMovingState()
	{
		//更新リスト更新
		m_Update.Clear();		
		
		m_Update.Add(new CSpriteColor(m_Sprite , m_DeadTime));		
		
		m_Update.Add(new CScaleSecond(m_Sprite , m_DeadTime));		
		
		//移動
		m_Update.Add(new CMoving(m_Direction , this.transform));
	}

	protected void OnDisable()
	{
		// Any disable ends the effect for good.
		Object.Destroy(this.gameObject);
	}

	public void SetData()
	{
		// Falls back to white when no colors are configured.
		if(null == m_Colors || m_Colors.Count == 0){
			m_InitColor = Color.white;
			return;
		}
		var index = UnityEngine.Random.Range(0 , m_Colors.Count);
		m_InitColor = m_Colors[index];
	}
}
