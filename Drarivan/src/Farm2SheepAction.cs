/*
 * Moves and animates one sheep of the farm decoration as a two-state machine. In WAIT it counts
 * down a random rest of 10 to 20 seconds; once that reaches zero, CheckMove turns false and the
 * owning Farm2Sheep may call ReqMove with a target spot and a waypoint array. In MOVE it walks the
 * waypoints at one unit per second and picks its facing from its motion. On arrival it frees the
 * spot it left, takes the new one and returns to WAIT. Reset places the sheep on a spot and claims
 * it, and the Front, Back and Lock children found in Init provide the two facing sprites and the
 * character anchor.
 */
using UnityEngine;
using System;

public class Farm2SheepAction : MonoBehaviour
{
	public enum STATE{
		WAIT,	//何もしない状態
		MOVE,	//移動中
		NUM
	}

	public Farm2Sheep parentObj;

	private STATE m_State;
	/// <summary>
	/// The spot the sheep is at; its use flag stays true while the sheep holds it.
	/// </summary>
	private Farm2Sheep.SheepActionParam m_NowActionParam;
	/// <summary>
	/// The target spot of the current walk, reserved in ReqMove.
	/// </summary>
	private Farm2Sheep.SheepActionParam m_NextActionParam;
	private GameObject m_FrontObj;
	private GameObject m_BackObj;
	private GameObject m_AnchorObj;
	private exSpriteAnimation m_FrontAnim;
	private exSpriteAnimation m_BackAnim;
	private exSprite m_FrontSprite;
	private exSprite m_BackSprite;
	private GameObject m_SheepObj;
	private Farm2Sheep.SheepActionType m_Type;
	/// <summary>
	/// Distance walked along the current segment; time and distance are the same number here, which
	/// gives a speed of one unit per second.
	/// </summary>
	private float m_Time = 0.0f;
	/// <summary>
	/// Total x/y length of the route, summed in ReqMove.
	/// </summary>
	private float m_Distance = 0.0f;
	private Vector3[] m_PathArray;
	private int m_PathIndex = 0;

	private string m_FrontAnimeName;
	private string m_BackAnimeName;

	/// <summary>
	/// Seconds of rest left; zero means the sheep is ready for a new move.
	/// </summary>
	private float m_WaitTime = 0.0f;

	/// <summary>
	/// The character attached to this sheep; GetBlankSheep treats null as free.
	/// </summary>
	private Character m_Character;
	private Character.DIRECTION m_Direction;

	private Animation m_SheepAnim1;
	private Animation m_SheepAnim2;

	private float m_SheepAnimeTime;
	/// <summary>
	/// While set, ReqMove ignores requests.
	/// </summary>
	private bool m_MoveLock = false;

	//--------------------------------------------
	// Init●New☆
	//--------------------------------------------
	void Awake(){
		Init();
	}
	/// <summary>
	/// Each lookup is skipped once its field is filled, so Init can run from both Awake and Reset;
	/// the named child objects must exist.
	/// </summary>
	void Init(){
		if( m_SheepObj == null ){
			m_SheepObj = this.gameObject;
		}
		if( m_FrontObj == null ){
			m_FrontObj = this.gameObject.transform.FindChild("Front").gameObject;
		}
		if( m_BackObj == null ){
			m_BackObj = this.gameObject.transform.FindChild("Back").gameObject;
		}
		if( m_AnchorObj == null ){
			m_AnchorObj = this.gameObject.transform.FindChild("Lock").gameObject;
		}
		if( m_FrontAnim == null ){
			m_FrontAnim = this.gameObject.transform.FindChild("Front/Anim/Body").GetComponent<exSpriteAnimation>();
		}
		if( m_BackAnim == null ){
			m_BackAnim = this.gameObject.transform.FindChild("Back/Anim/Body").GetComponent<exSpriteAnimation>();
		}
		if( m_SheepAnim1 == null ){
			m_SheepAnim1 = this.gameObject.transform.FindChild("Front/Anim").GetComponent<Animation>();
		}
		if( m_SheepAnim2 == null ){
			m_SheepAnim2 = this.gameObject.transform.FindChild("Back/Anim").GetComponent<Animation>();
		}
		if( m_FrontSprite == null ){
			m_FrontSprite = m_FrontAnim.GetComponent<exSprite>();
		}
		if( m_BackSprite == null ){
			m_BackSprite = m_BackAnim.GetComponent<exSprite>();
		}
	}

	//--------------------------------------------
	// Update●呻く☆
	//--------------------------------------------
	void Update(){
		switch( this.m_State ){
		case STATE.WAIT:
			ExecWait();
			break;
		case STATE.MOVE:
			ExecMove();
			break;
		}
	}

	//--------------------------------------------
	// アクション開始
	//--------------------------------------------
	void ExecWait(){
		// Counts down and stops at zero, so CheckMove's timer test stays false once the rest is
		// over.
		m_WaitTime -= Time.deltaTime;
		if( m_WaitTime <= 0.0f ){
			m_WaitTime = 0.0f;
		}
	}
	void ExecMove(){
		bool reachedEnd=false;
		// Walks one segment at a time: m_Time grows by the frame time and is used as the distance
		// walked, so a segment of length 3 takes about 3 seconds, and a zero-length segment ends
		// at once. The array needs at least two points.
		float dis = Vector3.Distance(m_PathArray[m_PathIndex], m_PathArray[(m_PathIndex+1)]);

		m_Time += Time.deltaTime;
		if( m_Time >= dis ){
			reachedEnd=true;
			m_Time = dis;
		}
		if( dis > 0.0f ){
			Vector3 prevPos = m_SheepObj.transform.localPosition;
			Vector3 pos = Vector3.Lerp( m_PathArray[m_PathIndex], m_PathArray[m_PathIndex+1], m_Time/dis );
			m_SheepObj.transform.localPosition = pos;

			// Facing comes from the motion in this frame. Moving toward smaller x gives Left, or
			// Back if y rose. Otherwise, a y change of at least 0.001 gives Right when y fell and
			// BackRight when y rose. Moving only toward larger x keeps the last facing, and
			// forceTurn mirrors these on a turned decoration.
			if( (prevPos.x - pos.x) > 0.0f && Mathf.Abs(prevPos.x - pos.x) >= 0.001f ){
				if( (prevPos.y - pos.y) >= 0.0f ){
					UpdateDirection(Character.DIRECTION.Left, true);
				}else{
					UpdateDirection(Character.DIRECTION.Back, true);
				}
			}else if( Mathf.Abs(prevPos.y - pos.y) >= 0.001f ){
				if( (prevPos.y - pos.y) >= 0.0f ){
					UpdateDirection(Character.DIRECTION.Right, true);
				}else{
					UpdateDirection(Character.DIRECTION.BackRight, true);
				}
			}
			
		}

		// After each segment the index moves on; with a 4-point array the walk ends when
		// m_PathIndex reaches 3.
		if( reachedEnd ){
			m_PathIndex++;
			m_Time = 0.0f;
			if(m_PathIndex>=m_PathArray.Length-1) {

				// 現在のアクションしていたものは終了
				if( m_NowActionParam != null ){
					m_NowActionParam.use = false;
					m_NowActionParam = m_NextActionParam;
				}

				// アニメーションの変更
				SetAnimeName( m_NextActionParam );
				UpdateDirection( m_NextActionParam.dir );

				// 待機時間を設定
				m_WaitTime = UnityEngine.Random.Range( 10.0f, 20.0f );
				
				this.m_State = STATE.WAIT;
			}
		}
	}

	/// <summary>
	/// nonTime ignores the rest timer, so the result then reports only actual walking.
	/// </summary>
	public bool CheckMove( bool nonTime = false ){
		if( this.m_State == STATE.MOVE ){
			return true;
		}else if( this.m_State == STATE.WAIT && m_WaitTime > 0.0f && nonTime == false ){
			return true;
		}
		return false;
	}

	/// <summary>
	/// clear sets the rest to zero, so CheckMove(false) reports idle at once.
	/// </summary>
	public void SetMoveLock( bool flag, bool clear=false ){
		m_MoveLock = flag;
		if( clear ){
			m_WaitTime = 0.0f;
		}
	}

	/// <summary>
	/// Null selects walking, EAT selects the wait loop, and both sit types select the sit loop;
	/// NONE leaves the previous names as they were.
	/// </summary>
	private void SetAnimeName( Farm2Sheep.SheepActionParam param ){
		if( param == null ){
			m_FrontAnimeName = "FARM2SHEEP_Front_Walk";
			m_BackAnimeName = "FARM2SHEEP_Back_Walk";
			return;
		}
		if( param.type == Farm2Sheep.SheepActionType.EAT ){
			m_FrontAnimeName = "FARM2SHEEP_Front_Wait";
			m_BackAnimeName = "FARM2SHEEP_Back_Wait";
		}
		if( param.type == Farm2Sheep.SheepActionType.HOUSE_SIT ){
			m_FrontAnimeName = "FARM2SHEEP_Front_Sit";
			m_BackAnimeName = "FARM2SHEEP_Back_Sit";
		}
		if( param.type == Farm2Sheep.SheepActionType.PARK_SIT ){
			m_FrontAnimeName = "FARM2SHEEP_Front_Sit";
			m_BackAnimeName = "FARM2SHEEP_Back_Sit";
		}
	}
	/// <summary>
	/// Drops any current or pending spot, detaches the character, places the sheep on param's
	/// turn-adjusted position, starts its resting animation and marks param as in use; param must
	/// not be null. The rest timer starts fresh at 10 to 20 seconds.
	/// </summary>
	public void Reset( Farm2Sheep.SheepActionParam param ){
		Init();
		if( m_NowActionParam != null ){
			m_NowActionParam.use = false;
		}
		if( m_NextActionParam != null ){
			m_NextActionParam.use = false;
		}
		m_State = STATE.WAIT;
		m_NowActionParam = param;
		m_NextActionParam = null;
		m_Time = 0.0f;
		m_Distance = 0.0f;
		m_PathIndex = 0;
		m_WaitTime = UnityEngine.Random.Range( 10.0f, 20.0f );
		m_Character = null;
		m_Direction = Character.DIRECTION.Left;
		m_SheepAnimeTime = UnityEngine.Random.Range( 2.0f, 4.0f );
		m_MoveLock = false;

		m_SheepObj.transform.localPosition = parentObj.RevisionTurn(param.pos);

		SetAnimeName( m_NowActionParam );
		m_FrontAnim.Stop();
		m_FrontAnim.Play( m_FrontAnimeName );
		m_BackAnim.Stop();
		m_BackAnim.Play( m_BackAnimeName );

		Vector3 scale = Vector3.one;
		if( parentObj.IsTurned() ){
			scale.x = -scale.x;
		}
		m_FrontSprite.transform.localScale = scale;
		m_BackSprite.transform.localScale = scale;
		UpdateDirection( param.dir );

		param.use  = true;
	}

	/// <summary>
	/// Ignored unless the sheep is in WAIT and not locked; the rest timer is not checked here,
	/// since the caller does that through CheckMove. The target is marked in use at once, so the
	/// other sheep cannot pick it during the walk.
	/// </summary>
	public void ReqMove( Farm2Sheep.SheepActionParam param, Vector3[] array ){
		if( this.m_State != STATE.WAIT ){
			return;
		}
		if( m_MoveLock ){
			return;
		}

		this.m_State = STATE.MOVE;
		m_NextActionParam = param;
		m_Time = 0.0f;
		m_PathArray = array;
		m_Distance = 0.0f;
		m_PathIndex = 0;

		SetAnimeName( null );
		m_FrontAnim.Stop();
		m_FrontAnim.Play( m_FrontAnimeName );
		m_BackAnim.Stop();
		m_BackAnim.Play( m_BackAnimeName );
		
		if( m_NextActionParam != null ){
			m_NextActionParam.use = true;
		}
		// Vector2.Distance drops z, so m_Distance is the route length in x and y only.
		for( int i=0; i<m_PathArray.Length-1; i++ ){
			m_Distance += Vector2.Distance( m_PathArray[i], m_PathArray[i+1] );
		}
	}
	/// <summary>
	/// On a turned decoration with forceTurn set, Left and Right swap, and so do Back and
	/// BackRight. Left and Right show the Front object, while Back and BackRight show the Back
	/// object. Right and BackRight flip the x scale of the animation transforms, and any other
	/// direction leaves visibility alone but resets the scale. An animation restarts only if its
	/// current name is not already playing.
	/// </summary>
	public void UpdateDirection( Character.DIRECTION dir, bool forceTurn=false ){
		Vector3 scale = Vector3.one;

		if( parentObj.IsTurned() == true ){
			if( forceTurn == true ){
				if( dir == Character.DIRECTION.Left ){
					dir = Character.DIRECTION.Right;
				}else if( dir == Character.DIRECTION.Right ){
					dir = Character.DIRECTION.Left;
				}
				if( dir == Character.DIRECTION.Back ){
					dir = Character.DIRECTION.BackRight;
				}else if( dir == Character.DIRECTION.BackRight ){
					dir = Character.DIRECTION.Back;
				}
			}
		}

		// 向きは補正しない
		if( dir == Character.DIRECTION.Left ){
			if( m_FrontObj.activeInHierarchy != true ){
				m_FrontObj.SetActive(true);
			}
			if( m_FrontAnim.IsPlaying(m_FrontAnimeName) == false ){
				m_FrontAnim.Stop();
				m_FrontAnim.Play( m_FrontAnimeName );
			}
			if( m_BackObj.activeInHierarchy != false ){
				m_BackObj.SetActive(false);
			}
		}
		if( dir == Character.DIRECTION.Right ){
			if( m_FrontObj.activeInHierarchy != true ){
				m_FrontObj.SetActive(true);
			}
			if( m_FrontAnim.IsPlaying(m_FrontAnimeName) == false ){
				m_FrontAnim.Stop();
				m_FrontAnim.Play( m_FrontAnimeName );
			}
			if( m_BackObj.activeInHierarchy != false ){
				m_BackObj.SetActive(false);
			}
			scale.x = -scale.x;
		}

		if( dir == Character.DIRECTION.Back ){
			if( m_BackObj.activeInHierarchy != true ){
				m_BackObj.SetActive(true);
			}
			if( m_BackAnim.IsPlaying(m_BackAnimeName) == false ){
				m_BackAnim.Stop();
				m_BackAnim.Play( m_BackAnimeName );
			}
			if( m_FrontObj.activeInHierarchy != false ){
				m_FrontObj.SetActive(false);
			}
		}
		if( dir == Character.DIRECTION.BackRight ){
			if( m_BackObj.activeInHierarchy != true ){
				m_BackObj.SetActive(true);
			}
			if( m_BackAnim.IsPlaying(m_BackAnimeName) == false ){
				m_BackAnim.Stop();
				m_BackAnim.Play( m_BackAnimeName );
			}
			if( m_FrontObj.activeInHierarchy != false ){
				m_FrontObj.SetActive(false);
			}
			scale.x = -scale.x;
		}
		m_Direction = dir;
		m_FrontAnim.transform.localScale = scale;
		m_BackAnim.transform.localScale = scale;
	}

	public Farm2Sheep.SheepActionParam GetNowSheepActionParam(){
		return m_NowActionParam;
	}
	public Farm2Sheep.SheepActionParam GetNextSheepActionParam(){
		return m_NextActionParam;
	}
	public void SetCharacter( Character chara ){
		m_Character = chara;
	}
	public Character GetCharacter(){
		return m_Character;
	}
	/// <summary>
	/// Offsets the sheep by its Lock child and adds the parent's local position. The anchor's x is
	/// mirrored when facing Right or Back, whether or not the decoration is turned; for example, an
	/// anchor of (0.2, 0.3, 0) facing Right becomes (-0.2, 0.3, 0).
	/// </summary>
	public Vector3 GetCharacterPosition(){
		Vector3 anchor = m_AnchorObj.transform.localPosition;
		if( parentObj.IsTurned() == false ){
			if( m_Direction == Character.DIRECTION.Right ){
				anchor.x = -anchor.x;
			}
			if( m_Direction == Character.DIRECTION.Back ){
				anchor.x = -anchor.x;
			}
		}else{
			if( m_Direction == Character.DIRECTION.Right ){
				anchor.x = -anchor.x;
			}
			if( m_Direction == Character.DIRECTION.Back ){
				anchor.x = -anchor.x;
			}
		}
		return this.transform.localPosition + anchor + parentObj.transform.localPosition;
	}
	public Character.DIRECTION GetDirection(){
		return m_Direction;
	}
	/// <summary>
	/// Starts a fresh rest of 10 to 20 seconds, which keeps CheckMove true until it runs out.
	/// </summary>
	public void ResetWaitTime(){
		m_WaitTime = UnityEngine.Random.Range( 10.0f, 20.0f );
	}
}
