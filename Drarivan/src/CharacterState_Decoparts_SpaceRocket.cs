/*
 * Plays a character's part in a rocket decoration, either as the pilot or as one of the customers,
 * depending on the RoutineParam type. DecopartsRoutine stores the decoration, the parameter and
 * the exit point in fields, then runs ActionOnRocket or ActionOnCustomer. The pilot starts the
 * decoration with StartDeco and rides along with the rocket's position. Customers instead wait on
 * the decoration's IsShot and IsStateEnd. OnDecopartsMoving and OnFinished later read the same
 * fields to place the pilot at the exit point and to pass the type to Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SpaceRocket : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set by DecopartsRoutine and read by both action routines and by the two end handlers.
	/// </summary>
	private DecoRocket m_deco = null;
	private DecoRocket.RoutineParam m_param = null;
	/// <summary>
	/// The entry point offset from the decoration's local position. Both roles walk here to leave,
	/// and the pilot is snapped here when the decoration is moved.
	/// </summary>
	private Vector3 m_endPos;

	//-------------------------------------
	// コンストラクタ
	public CharacterState_Decoparts_SpaceRocket(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SpaceRocket)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() ) ;
		
		this.playing = false;
		
		// Only the pilot is moved to the exit point; customers keep their current position.
		if(m_param.type == DecoRocket.ActionType.PILOT){
			SetPosition(m_endPos);
		}		
		
		// 画面外に出たらLODを落とすため、影の非表示処理はやめる
		animeManager.SetActiveShadow(true);		
		
		yield return null ;				
	}
	
	//-----------------------------------
	// 終了時処理
	public override void OnFinished()
	{
		base.OnFinished();

		if(decoparts != null)
		{
			((DecoRocket)decoparts).Finish(m_param.type);
		}
	}

	//-------------------------
	// Decopartle用ルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{		
		this.m_deco = decoparts.GetComponent<DecoRocket> ();
		this.m_param = (DecoRocket.RoutineParam)param_ ;

		Vector3 basePos = this.m_deco.transform.localPosition;
		this.m_endPos = basePos + m_param.entryPoint;

		switch(m_param.type)
		{
		case DecoRocket.ActionType.PILOT:
			this.RunAsyncAndBlockedResume(this.ActionOnRocket());
			break;
		case DecoRocket.ActionType.CUSTOMER_00:
		case DecoRocket.ActionType.CUSTOMER_01:
		case DecoRocket.ActionType.CUSTOMER_02:
		case DecoRocket.ActionType.CUSTOMER_03:
		case DecoRocket.ActionType.CUSTOMER_04:
			this.RunAsyncAndBlockedResume(this.ActionOnCustomer());
			break;
		}

		yield return null;
	}

	//
	// 船長
	//
	private IEnumerator ActionOnRocket()
	{
		Vector3 basePos = this.m_deco.transform.localPosition;
		float timer = 0f;

		// 画面奥向き
		this.character.SetBack();

		this.character.SetLeftOrRight(this.m_deco.IsTurned());

		// 歩くべき
		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		this.GotoRunningLinerNoNormalize(m_param.movePoints[0] + basePos, false, 1.0f, false);
		yield return null;

		this.GotoRunningLinerNoNormalize(m_param.movePoints[1] + basePos, false, 1.0f, false);
		yield return null;

		this.character.SetFront();

		this.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(1f);

		// カウントダウン中、交互に左右を向く
		timer = 2f;
		// Counts 2 s down and flips facing every half second. At timer 1.9, (int)3.8 = 3 is odd,
		// so SetLeftOrRight gets true; at 1.4 it is 2 (false), at 0.9 it is 1 (true), and at 0.4
		// it is 0 (false).
		while(timer > 0.0f){
			timer -= Time.deltaTime;
			this.character.SetLeftOrRight((int)(timer*2) % 2 == 1);
			yield return null;
		}
		
		// 出発のためのゲート入口 振り返らせる
		this.GotoWalkLinerNoNormalize(m_param.movePoints[2] + basePos);
		yield return null ;

		// ロケット開始
		this.m_deco.StartDeco();

		// Captured before the rocket moves. Each frame the rocket's x and y are added to this
		// fixed base while z is kept, so the pilot follows the rocket until its state ends.
		Vector3 pos = GetPosition();
		// 待機
		while(!m_deco.IsStateEnd()){
			Vector3 p = this.m_deco.GetRocketPos();
			SetPosition(new Vector3(pos.x + p.x, pos.y + p.y, pos.z));
			yield return null ;
		}

		// ゲートに入った直後
		this.GotoWalkLinerNoNormalize(m_param.movePoints[1] + basePos);
		yield return null ;

		// ガ ッ ツ ポ ー ズ !!
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;

		// ゲートから出てくる
		this.GotoWalkLinerNoNormalize(m_param.movePoints[0] + basePos);
		yield return null ;

		// 退場
		this.GotoWalkLinerNoNormalize(this.m_endPos);
		yield return null ;
	}

	//
	// 乗客
	//
	private IEnumerator ActionOnCustomer()
	{
		Vector3 basePos = this.m_deco.transform.localPosition;
		float timer = 0f;

		// The waiting-spot index is the type's integer value minus one. If it lies past the end of
		// movePoints, the error is logged and the customer does nothing.
		int no = (int)m_param.type - 1;
		if(no >= m_param.movePoints.Length){
			Debug.LogError("movePoints Length Error.");
			yield break;
		}

		// 画面奥向き
		this.character.SetBack();
		this.character.SetLeftOrRight(this.m_deco.IsTurned());

		// 歩くべき
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		
		this.GotoRunningLinerNoNormalize(m_param.movePoints[no] + basePos, false, 1.0f, false);
		yield return null;

		// 画面奥向き
		this.character.SetBack();
		this.character.SetLeftOrRight(this.m_deco.IsTurned());

		this.PlayLoop(CharaAnime.Wait);

		// Waits up to 15 s for the rocket to fire. If it never does, the routine ends here without
		// the later animations or the walk out.
		timer = 15f;
		// 噴射待ち
		while(!m_deco.IsShot() && timer > 0f){
			timer -= Time.deltaTime;
			yield return null;
		}
		if(timer <= 0f){
			// 噴射が開始されなかったら速攻で異常終了
			yield break;
		}
		// Integer Random.Range(1,5) gives 1 to 4, so the pause is 0.2, 0.4, 0.6 or 0.8 s; the same
		// holds for the pause after the rocket's state ends.
		yield return new WaitForSeconds(Random.Range(1,5)/5f);

		// 噴射中 ガ ッ ツ ポ ー ズ !!
		PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(3,5));
		yield return null;

		// 噴射中ダンタップ
		this.PlayLoop(CharaAnime.Wait);
		// While the rocket is active, every 2 s a roll of 0 to 99 picks Dance for 0 to 40 (41%),
		// Turn for 41 to 80 (40%) or nothing for the rest, then returns to Wait.
		timer = 2f;
		while(!m_deco.IsStateEnd()){
			timer -= Time.deltaTime;
			if(timer <= 0f){
				int r = Random.Range(0, 100);
				if(r <= 40){
					// ダンス
					this.PlayAnimeAsync(CharaAnime.Dance, 3);
				}else if(r <= 80){
					// くるくる
					this.PlayAnimeAsync(CharaAnime.Turn, 2);
				}
				yield return null;
				this.PlayLoop(CharaAnime.Wait);
				timer = 2f;
			}
			yield return null;
		}
		// 噴射終了後 静かなガ ッ ツ ポ ー ズ !!
		yield return new WaitForSeconds(Random.Range(1,5)/5f);
		this.character.SetFront();		
		PlayAnimeAsync(CharaAnime.GladMute, 3);
		yield return null;

		// 静かなガ ッ ツ ポ ー ズ
		this.character.SetBack();
		this.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(2f);

		// ガ ッ ツ ポ ー ズ !!
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;

		// 退場
		this.GotoWalkLinerNoNormalize(this.m_endPos, null, 1.5f);
		yield return null ;
	}
}
