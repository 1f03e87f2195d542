/*
 * Plays a character being lifted by a UFO decoration and set back down in a random tint.
 * DecopartsRoutine walks to a spot indexed by the param type and starts the decoration. It then
 * waits on the decoration's IsFlyEnd, IsCatleReady and IsStateRelease signals, and moves the
 * character up and down by interpolating over CATLE_TIME seconds from that spot. The original
 * color is kept in m_prevCharaColor, so OnDecopartsMoving, OnFinished and the routine itself can
 * restore it through SetColor.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SpaceUFO : CharacterState_DecopartsBase
{
	private DecoUFO m_deco = null;
	private DecoUFO.RoutineParam m_param = null;
	private Vector3 m_endPos;
	/// <summary>
	/// Duration in seconds of both the rise and the descent.
	/// </summary>
	readonly float CATLE_TIME = 3.5f;

	private Color[] m_changeColorTable = new Color[]{
		new Color(143f/255f, 85f/255f, 193f/255f, 1f),
		new Color(75f/255f, 255f/255f, 84f/255f, 1f),
		new Color(255f/255f, 39f/255f, 249f/255f, 1f),
		};
	/// <summary>
	/// The color to restore. It is taken at the start of the routine and again just before the tint
	/// is applied.
	/// </summary>
	private Color m_prevCharaColor = Color.white;

	//-------------------------------------
	// コンストラクタ
	public CharacterState_Decoparts_SpaceUFO(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SpaceUFO)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() ) ;
		
		this.playing = false;

		// 強制的に戻しておく
		SetColor(m_prevCharaColor);

		// 画面外に出たらLODを落とすため、影の非表示処理はやめる
		animeManager.SetActiveShadow(true);

		yield return null ;				
	}
	
	//-----------------------------------
	// 終了時処理
	public override void OnFinished()
	{
		base.OnFinished();

		// 色元に戻しておく
		SetColor(m_prevCharaColor);

		if(decoparts != null)
		{
			((DecoUFO)decoparts).Finish(m_param.type);
		}
	}

	private void SetColor(Color color)
	{
		// Sets both the animation color and charaColor, so later reads of charaColor see the tint.
		animeManager.SetColor(color, true);
		character.charaColor = color;
	}

	//-------------------------
	// Decopartle用ルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Picked before the decoration and param are read; GetChangeColor depends only on the
		// fixed table.
		Color col = GetChangeColor();

		this.m_deco = decoparts.GetComponent<DecoUFO> ();
		this.m_param = (DecoUFO.RoutineParam)param_ ;

		m_prevCharaColor = character.charaColor;

		Vector3 basePos = this.m_deco.transform.localPosition;
		this.m_endPos = basePos + m_param.entryPoint;

		int no = (int)this.m_param.type;
		if(no >= m_param.movePoints.Length){
			Debug.LogError("Move Points Length Error.");
			yield break;
		}

		// 歩くべき
		this.GotoRunningLinerNoNormalize(m_param.entryPoint + basePos, false, 1.0f, false);
		yield return null;

		this.character.SetBack();
		this.character.SetLeftOrRight(this.m_deco.IsTurned());

		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		// roket居ない時用対策
		this.m_deco.StartDeco();

		// ロケット出現待ち ( もし飛んでなかったら 2s以内に何とかできなければ脱走する)
		float timer = 2f;
		// Waits at most 2 s for the UFO's flight to end, then carries on either way.
		while(timer > 0f && !m_deco.IsFlyEnd()){
			timer -= Time.deltaTime;
			yield return null;
		}

		// 歩くべき
		this.GotoRunningLinerNoNormalize(m_param.movePoints[no] + basePos, false, 1.0f, false);
		yield return null;
	
		this.PlayLoop(CharaAnime.Wait);

		// 捕獲準備開始
		this.m_deco.SetReady(this.m_param.type);

		// 捕獲準備終わるまで待つ
		while(!m_deco.IsCatleReady()){
			yield return null;
		}

		yield return new WaitForSeconds(1.5f);
		
		// 捕獲する
		Vector3 targetPos = new Vector3(0f, 4.8f, 0f);
		timer = CATLE_TIME;

		this.character.SetFront();		
		PlayLoop(CharaAnime.Turn);

		// The fraction grows from 0 to about 1 as the timer drops. For example, after 1.75 s of
		// 3.5 the character is 2.4 units above its spot, reaching the full 4.8 at the end.
		while(timer >= 0f){
			timer -= Time.deltaTime;
			SetPosition(m_param.movePoints[no] + basePos + targetPos * ((CATLE_TIME - timer)/CATLE_TIME));
			yield return null;
		}

		// きゅーって高速に上昇する前
		while(!m_deco.IsStateRelease()){
			yield return null;
		}

		// きゅーって上昇する (入る直前)
		if(no < 2){
			// Staggers the descent by slot: index 0 waits 1 s, index 1 waits 0.5 s, and higher
			// indices do not wait.
			yield return new WaitForSeconds(1f*(2-no)/2f);
		}

		m_prevCharaColor = character.charaColor;

		timer = CATLE_TIME;

		PlayLoop(CharaAnime.Turn);

		SetColor(col);
		
		while(timer >= 0f){
			timer -= Time.deltaTime;
			// Mirrors the rise: the offset shrinks from 4.8 to about 0, bringing the character
			// back to its spot in the new color.
			SetPosition(m_param.movePoints[no] + basePos + targetPos * (timer/CATLE_TIME));
			yield return null;
		}

		// 捕獲
		this.PlayLoop(CharaAnime.Wait);

		// ハシャギダシタ ( たのしい )
		yield return new WaitForSeconds(2f);	

		PlayAnimeAsync(CharaAnime.Dance, 3);
		yield return null;
		this.character.FlipLR();		

		PlayAnimeAsync(CharaAnime.Dance, 3);
		yield return null;

		 // おびえだす
		this.PlayLoop(CharaAnime.Wait);						
		yield return new WaitForSeconds(2f);	
		
		PlayAnimeAsync(CharaAnime.SurpriseMute);	
		yield return null;

		// 無理やり元に戻す
		SetColor(m_prevCharaColor);
		// 戻ったのに驚いている
		this.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(.5f);

	
		this.GotoRunningLinerNoNormalize(m_endPos, false, 1.0f, false);
		yield return null;

		// 不快
		this.PlayLoop(CharaAnime.Wait);

		// 不快 ( いや な予感 )
		yield return new WaitForSeconds(2f);
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;
	}

	private Color GetChangeColor()
	{
		// Integer Random.Range excludes its maximum, so the index runs from 0 to 2 and can pick
		// each of the table's three entries.
		int r = Random.Range(0, m_changeColorTable.Length);
		return m_changeColorTable[r];
	}
}
