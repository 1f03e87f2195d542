/*
 * Animates a short-lived sprite in two phases, driven by a list of CUpdate steps that Update runs
 * every frame. First the sprite takes its initial color and grows vertically. When any step
 * reports IsChange, the list is swapped once for three steps: fade out, enlarge, and drift along a
 * slightly tilted upward direction. The object destroys itself when its random lifetime ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeowingEffect : MonoBehaviour
{
	public exAtlas FriendAtlas;

	private exSprite m_Sprite;
	private Color m_InitColor = Color.white;
	private Vector3 m_Direction = Vector3.up;

	private float m_DeadTimer = 0;
	private float m_DeadTime = 1f;

	private List<CUpdate> m_Update = new List<CUpdate>();

	internal class CUpdate
	{
		public CUpdate() { }

		public virtual bool IsChange() { return false; }
		public virtual void Update(){}
	}

	internal class CSpriteColorBase : CUpdate
	{
		protected exSprite m_Sprite;

		internal CSpriteColorBase(exSprite sp, Color initColor)
		{
			m_Sprite = sp;
			m_Sprite.color = initColor;
			m_Sprite.Commit();
		}
	}

	internal class CSpriteColor : CUpdate
	{
		protected exSprite m_Sprite;
		public float m_Delta = -1.0f;

		internal CSpriteColor(exSprite sp, float deadTime)
		{
			m_Sprite = sp;
			// Alpha reaches zero after 80% of the lifetime. For example, alpha 1 and deadTime 2.5
			// gives -0.5 per second.
			m_Delta = (0 - m_Sprite.color.a) / (deadTime * 0.8f);
		}

		public override void Update()
		{
			Color c = m_Sprite.color;
			c.a += m_Delta * Time.deltaTime;
			m_Sprite.color = c;
			m_Sprite.Commit();
		}
	}

	internal class CScaleBase : CUpdate
	{
		internal float m_InitScale;
		protected float m_DeltaScale;
		protected exSprite m_Sprite;

		internal CScaleBase(exSprite sp)
		{
			m_Sprite = sp;
		}
	}

	// 小さい状態から大きい状態への変化
	internal class CScaleFirst : CScaleBase
	{
		internal CScaleFirst(exSprite sp, float deadTime) :base(sp)
		{
			// Width is random from 0.9 to 1.4. Height starts at zero and reaches the width within
			// 10% of the lifetime.
			m_InitScale = 0.9f + (Random.value * 0.5f);
			m_Sprite.scale = new Vector2(m_InitScale, 0.0f);
			// 0.1fはなるべく早く大きくする
			m_DeltaScale = m_InitScale / (deadTime * 0.1f);
		}

		public override void Update()
		{
			Vector2 s = m_Sprite.scale;
			s.y += m_DeltaScale * Time.deltaTime;
			if (s.y >= m_InitScale)
			{
				m_Sprite.scale = new Vector2(m_InitScale, m_InitScale);
				m_Sprite.Commit();
				return;
			}
			m_Sprite.scale = s;
			m_Sprite.Commit();
		}

		/// <summary>
		/// Predicts the next step without applying it. Because Update has already clamped height to
		/// full size, this returns true on that frame, which switches to the moving state.
		/// </summary>
		public override bool IsChange()
		{
			Vector2 s = m_Sprite.scale;
			s.y += m_DeltaScale * Time.deltaTime;
			return s.y >= m_InitScale;
		}
	}

	// 大きい状態から更に大きくなる
	internal class CScaleSecond : CScaleBase
	{
		private float m_GoalScale;
		internal CScaleSecond(exSprite sp, float deadTime) :base(sp)
		{
			m_InitScale = m_Sprite.scale.x;
			m_GoalScale = m_Sprite.scale.x * 2f;
			// Adds the starting width again over 80% of the lifetime. Both axes grow at the same
			// rate, so they stay equal after the square end of the first phase.
			m_DeltaScale = (m_GoalScale - m_InitScale) / (deadTime * 0.8f);
		}

		public override void Update()
		{
			Vector2 s = m_Sprite.scale;
			s.x += m_DeltaScale * Time.deltaTime;
			s.y += m_DeltaScale * Time.deltaTime;
			m_Sprite.scale = s;
			m_Sprite.Commit();
		}
	}

	internal class CMoving : CUpdate
	{
		private Vector3 m_Direction;
		private Vector3 m_DeltaPos;
		private float m_Speed = 300;
		private Transform m_MoveObj;

		internal CMoving(Vector3 dir, Transform movingObj)
		{
			m_MoveObj = movingObj;
			m_Direction = dir;
			// Gives a speed of 270 to 310 units per second along the direction.
			m_DeltaPos = m_Direction * (m_Speed +  Random.Range(-30f, 10f));
		}

		public override void Update()
		{
			Vector3 p = m_MoveObj.localPosition;
			p += m_DeltaPos * Time.deltaTime;
			m_MoveObj.localPosition = p;
		}
	}

	void Start() {

		// 言語が日本語以外ならアトラス切り替え
		if (Property.LanguageIndex != Property.LANGUAGES.JP && FriendAtlas != null) {
			exSprite sprite = GetComponent<exSprite>();
			if (sprite != null) {
				sprite.SetSprite (FriendAtlas, FriendAtlas.GetIndexByName ("fr_nyankoVoice_en"), true);
			}
		}

		// Lifetime is 2 to 4 seconds. The color is applied just below, so SetData only takes
		// effect if it is called before Start.
		m_DeadTime = 2f + Random.value * 2.0f;
		m_DeadTimer = 0;
		m_Sprite = GetComponent<exSprite> ();
		m_Update.Add (new CSpriteColorBase (m_Sprite, m_InitColor));
		m_Update.Add (new CScaleFirst (m_Sprite, m_DeadTime));

		// 移動方向
		InitDir();
	}

	private void InitDir()
	{
		// 上方向を中心にランダムで回転
		float z = Random.Range(-15.1f, 15.1f);
		// Tilts the up direction by up to about 15 degrees either way, then rotates the object to
		// match, so the sprite leans along its path.
		m_Direction = Quaternion.Euler(0.0f, 0.0f, z) * m_Direction;
		m_Direction.Normalize();
		transform.localRotation = Quaternion.FromToRotation(Vector3.up, m_Direction);
	}

	void Update() {

		// 破棄チェック
		if (CheckDestroy())
		{
			return;
		}

		// 更新
		foreach (CUpdate u in m_Update)
		{
			u.Update();
		}

		ChangeNextState();
	}

	// 破棄のチェック
	private bool CheckDestroy()
	{
		// 生存時間が経過した
		if (m_DeadTimer > m_DeadTime)
		{
			// Destroy takes effect later, so returning true skips this frame's updates.
			Destroy(gameObject);
			return true;
		}
		
		m_DeadTimer += Time.deltaTime;
		return false;
	}

	// 状態の変更
	private void ChangeNextState()
	{
		if (!IsChange())
		{
			return;
		}
		ChangeMovingState();
	}

	// 状態の変更チェック
	private bool IsChange()
	{
		foreach (CUpdate u in m_Update)
		{
			if (u.IsChange())
			{
				return true;	
			}
		}
		return false;
	}

	// 移動処理の開始
	private void ChangeMovingState()
	{
		// 更新リストを移動処理に変更
		m_Update.Clear();
		m_Update.Add(new CSpriteColor(m_Sprite, m_DeadTime));
		m_Update.Add(new CScaleSecond(m_Sprite, m_DeadTime));
		m_Update.Add(new CMoving(m_Direction, transform));
	}

	void OnDisable() {
		// Any disable, including one from a parent, also destroys the effect.
		Destroy (gameObject);
	}

	public void SetData(Color c)
	{
		m_InitColor = c;
	}
}
