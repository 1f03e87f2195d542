/*
 * Runs a planetarium show for characters seated at its entry points. A character is first claimed
 * through IsUsable, which sets a bit in m_used, and then reports in through Ready, which sets a
 * bit in m_ready. The first Ready starts OnWaitScreening. That coroutine waits for taps, then
 * fades in the wall and cube lights, plays BGM, blinks stars and launches shooting stars on bezier
 * paths for about 58 seconds, and finally fades out through EndScreening. IsUsable refuses
 * newcomers while a show is waiting or running. Clear, run on Awake, move and turn, stops every
 * coroutine and hides the lights.
 */
using UnityEngine;
using System.Collections;

public class ConstellationPlanetarium : DecopartsManager {
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3 sitPoint;
		public Vector3 viewPos;		// 시선. 타니카시 과 보괴
		public Vector3 endPoint;

		public int index;
	};

	[System.Serializable]
	public class Parameter
	{
		public Vector3[] movePoints;
		public Vector3 sitPos;
		public Vector3 viewPos;		// 시선. 타니카시 과 보괴
		public Vector3 endPoint;
	};

	/// <summary>
	/// obj travels from start through center to end over time seconds. The meteor showers use
	/// indices 0 to 4, so at least five elements are needed.
	/// </summary>
	[System.Serializable]
	public class ShootingStarParameter
	{
		public GameObject obj;
		public Vector3 start;
		public Vector3 end;
		public Vector3 center;
		public float time;
	};

	[SerializeField] exSprite m_wallLight;
	[SerializeField] exSprite m_cubeLight;
	[SerializeField] private Vector3[] m_entryPoints;			// 엔트리 포인트. (이동모션 도착 위치)
	[SerializeField] private Parameter[] m_actParams;
	[SerializeField] private ShootingStarParameter[] m_shootingStarParam;
	[SerializeField] private exSprite[] m_blinkStars;			// 깜빡일 스프라이트

	/// <summary>
	/// m_used marks claimed entries; m_ready marks entries whose character has called Ready.
	/// </summary>
	private int m_used;		// AllMask (option1 | option2 | option3 ...)
	private int m_ready;		// AllMask (option1 | option2 | option3 ...)

	/// <summary>
	/// During the tap wait both m_isScreening and m_isScreeningComplete are true. Once the show
	/// begins, m_isScreeningComplete is false.
	/// </summary>
	private bool m_isScreening;					// 연출중.
	private bool m_isScreeningComplete = true;	// 연출이 전부 끝났는지 아닌지
	private bool m_isNowShooting;				// 운석이 움직이는 중 아닌지
	/// <summary>
	/// Read by ShootingStar during its delay, so stars that have not started yet quit.
	/// </summary>
	private bool m_isShootingForceEnd;			// 강제 종료.

	//---------------------------------------------
	// initializer.
	//---------------------------------------------
	private void Clear()
	{
		// Stops coroutines first, so a running show cannot light the sprites again after
		// UndispScreen.
		base.StopAllCoroutines ();

		// フラグは全て初期化。
		m_used = 0;
		m_ready = 0;
		UndispScreen();

		m_isScreening = false;
		m_isScreeningComplete = true;
		m_isNowShooting = false;
	}

	//-----------------------------------------------
	// override : getter
	//-----------------------------------------------
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}
	
	//-----------------------------------------------
	// override : function.
	//-----------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// フラグクリア
		Clear();
	}

	//-----------------------------------------------
	// override : event.
	//-----------------------------------------------
	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	//-----------------------------------------------
	// public : function.
	//-----------------------------------------------
	public virtual void Finish(int index)
	{
		m_used &= ~(1 << (index & 31));
		m_ready &= ~(1 << (index & 31));

		// Once nobody is claimed or ready, the show state is reset. Coroutines are stopped only
		// while the tap wait is still running (both flags true), so a show that has begun plays on
		// to EndScreening.
		if (m_used == 0 && m_ready == 0) {
			// 이거 없으면 스턴시킨 상태로 태피스리 이동.
			if (m_isScreening && m_isScreeningComplete) {
				base.StopAllCoroutines ();
			}
			m_isScreening = false;
			m_isScreeningComplete = true;
			m_isNowShooting = false;
			// Makes any delayed ShootingStar coroutines exit before they appear.
			m_isShootingForceEnd = true;
			StopBGM();
		}
	}

	public void Ready(int index)
	{
		// Only the first Ready of a round resets the flags and starts the waiting coroutine; later
		// calls just add their bit.
		if (m_ready == 0) {
			// この動作が最初の時に開始
			m_isScreening = false;
			m_isScreeningComplete = true;
			m_isNowShooting = false;
			m_isShootingForceEnd = false;
			base.StopAllCoroutines ();
			base.StartCoroutine("OnWaitScreening");
		}
		m_ready |= (1 << (index & 31));
	}

	/// <summary>
	/// ナマケロとチータがプラネタリウムにいるかを確認 ナマケロに使用
	/// </summary>
	public bool IsScreening()
	{
		return m_isScreening;
	}


	//-----------------------------------------------
	// override : function.
	//-----------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		// No new character is accepted while a show is waiting, or after it has begun and until a
		// reset sets m_isScreeningComplete true again.
		if (IsScreening() || !m_isScreeningComplete) {
			return null;
		}

		// キャラクターの座標
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < m_entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 start = RevisionTurn(m_entryPoints[index]);

			int myFlag = (1 << index);

			// 既にキャラクターがこのデコを使用している場合
			if ((myFlag & m_used) != 0) {
				continue;
			}

			// エントリーポイントと自分自身の座標を比較
			float entryDist = (new Vector2(start.x, start.y) - new Vector2(charaPos.x, charaPos.y)).sqrMagnitude;
			// A squared limit of 0.3 on x and y means within about 0.55 units.
			if (entryDist > 0.3f) {
				continue;
			}

			// ここまで来たら使用可能
			m_used |= myFlag;

			RoutineParam param = new RoutineParam();
			param.index = index;
			param.entryPoint = TransformPoint(m_entryPoints[index]);

			Parameter actParam = m_actParams[index];
			param.movePoints = TransformPoint(actParam.movePoints);
			param.endPoint = TransformPoint(actParam.endPoint);
			param.sitPoint = TransformPoint(actParam.sitPos);
			param.viewPos = TransformPoint(actParam.viewPos);

			return CreateParam(CharacterState.Decoparts_ConstellationPlanetarium, param);
		}

		return null;
	}

	// 星を出現させるまでの待機状態（タップ催促）
	private IEnumerator OnWaitScreening()
	{
		// For example, with three entry points the loop breaks as soon as m_ready reaches 7. It
		// also ends after 15 seconds with no change in m_ready.
		float waitTime = 15.0f;
		int ready = m_ready;

		m_isScreening = true;
		
		while (waitTime > 0.0f) {
			if (ready != m_ready) {
				// 全員待機状態になったら速やかに演出開始
				if (m_ready == ((1 << m_entryPoints.Length)-1)) {

					break;
				} else {
					
					// タップ状態が変化したらタップ待機時間を戻す
					waitTime = 15.0f;
				}
				
				ready = m_ready;
			}
			yield return null;
			waitTime -= Time.deltaTime;
		}


		// 演出開始
		m_isScreeningComplete = false;
		StartCoroutine("StartScreening");
		PlayBGM(true);


		// 流れ星の出現感覚
		float shootingInterval =  Random.Range(1.0f, 5.0f);
		
		// 演出時間
		float screeningTime = 50.0f;


		m_isShootingForceEnd = false;

		// 各種星が随時点滅
		for (int i = 0; i < m_blinkStars.Length; ++i) 
			StartCoroutine (BlinkSprite(m_blinkStars [i], Random.Range (ENTRY_DISTANCE_LIMIT_SQR, 1.0f)));
		
		// m_isNowShooting stays set until the star's coroutine ends, so only one random star,
		// index 2, is in flight at a time.
		while (screeningTime > 0.0f) {
			// 流れ星発生コルーチンを立ち上げていない and
			// プレイ時間が残り3s以上ある（最後の3sは無条件で流星群）
			if (!m_isNowShooting && screeningTime >= 3.0f) {

				// 流れ星の出現インターバル計算（マイナスになったら出現フラグを立てる）
				shootingInterval -= Time.deltaTime;
				if (shootingInterval < 0.0f) {

					// 流れ星出現
					m_isNowShooting = true;
					StartCoroutine (ShootingStar(2, 0));

					// 次回星の出現感覚取得
					shootingInterval =  Random.Range(3.0f, 10.0f);
				}
			}

			yield return null;
			screeningTime -= Time.deltaTime;
		}
		
		// 流星群
		StartCoroutine (ShootingStar(0, 0.6f));
		StartCoroutine (ShootingStar(1, ENTRY_DISTANCE_LIMIT_SQR));
		StartCoroutine (ShootingStar(2, 0));
		StartCoroutine (ShootingStar(3, 0.4f));
		StartCoroutine (ShootingStar(4, 0.8f));
		
		float endTime = 4.0f;

		// 4秒経過後に再度星の出現
		while (endTime > 0.0f) {
			yield return null;
			endTime -= Time.deltaTime;
		}

		// 流星群
		StartCoroutine (ShootingStar(0, 0.6f));
		StartCoroutine (ShootingStar(1, ENTRY_DISTANCE_LIMIT_SQR));
		StartCoroutine (ShootingStar(2, 0));
		StartCoroutine (ShootingStar(3, 0.4f));
		StartCoroutine (ShootingStar(4, 0.8f));
		
		endTime = 4.0f;
		
		// 4秒経過 演出終了
		while (endTime > 0.0f) {
			yield return null;
			endTime -= Time.deltaTime;
		}

		// 演出終了
		StartCoroutine("EndScreening");
		m_isScreening = false;
	}
	
	// ウエイト後のプラネタリウム演出開始
	private IEnumerator StartScreening()
	{
		// Alpha is 1 - t / 0.5, so t = 0.25 gives 0.5; the loop ends by forcing full white.
		float t = 0.5f;
		
		m_wallLight.gameObject.SetActive(true);
		m_cubeLight.gameObject.SetActive(true);
		
		while (t > 0.0f) {
			Color col = new Color (1.0f, 1.0f, 1.0f, 1.0f - t / 0.5f);
			
			m_wallLight.color = col;
			m_cubeLight.color = col;
			
			yield return null;
			
			t -= Time.deltaTime;
		}
		
		m_wallLight.color = Color.white;
		m_cubeLight.color = Color.white;
	}
	
	private IEnumerator EndScreening()
	{
		StopBGM ();

		float t = 0.5f;
		
		while (t > 0.0f) {
			Color col = new Color (1.0f, 1.0f, 1.0f, t / 0.5f);
			
			m_wallLight.color = col;
			m_cubeLight.color = col;
			
			yield return null;
			
			t -= Time.deltaTime;
		}
		
		UndispScreen();
		m_isShootingForceEnd = true;
		
		for (int i = 0; i < m_shootingStarParam.Length; ++i) {
			m_shootingStarParam [i].obj.SetActive (false);
		}
	}
	
	// プラネタリウム演出終了後演出を消しておく
	private void UndispScreen()
	{
		Color col = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		m_wallLight.color = col;
		m_cubeLight.color = col;
		
		m_wallLight.gameObject.SetActive(false);
		m_cubeLight.gameObject.SetActive(false);
	}

	// 流れ星出現
	private IEnumerator ShootingStar(int idx, float delay = 0.0f)
	{
		// A star with a delay waits frame by frame and quits if m_isShootingForceEnd becomes set.
		if (delay > 0.0f) {

			while (delay > 0.0f) {
				yield return null;
				delay -= Time.deltaTime;

				if (m_isShootingForceEnd)
					yield break;
			}
		}

		m_shootingStarParam[idx].obj.SetActive(true);

		float shootingTime = m_shootingStarParam [idx].time;
		Bezier2 moveLine = new Bezier2 (m_shootingStarParam [idx].start, m_shootingStarParam [idx].center, m_shootingStarParam [idx].end);
		while (shootingTime > 0.0f) {
			// Progress is 1 - remaining / time. For example, with time 2 and 1.5 remaining, the
			// point is taken at 0.25.
			m_shootingStarParam [idx].obj.transform.localPosition = moveLine.GetPointAtTime(1.0f - shootingTime / m_shootingStarParam [idx].time);
			shootingTime -= Time.deltaTime;

			yield return null;
		}
	
		m_shootingStarParam[idx].obj.transform.localPosition = moveLine.GetPointAtTime(1.0f);

		// 流れ星を残す時間
		shootingTime = 2.0f;
		while (shootingTime > 0.0f) {
			shootingTime -= Time.deltaTime;
			yield return null;
		}

		m_shootingStarParam[idx].obj.SetActive(false);
		// Cleared by every star, including shower stars, once its 2-second linger ends.
		m_isNowShooting = false;
	}

	// 星とりんごが点滅
	private IEnumerator BlinkSprite(exSprite sprite, float delay)
	{
		Color dispColor = Color.white;
		Color undispColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		
		sprite.color = undispColor;
		
		while (delay > 0.0f) {
			yield return null;
			delay -= Time.deltaTime;
		}
		
		// The cycle is fade in for 2 seconds, wait 1 second, fade out for 2 seconds, wait 1
		// second, and repeat until StopAllCoroutines ends it.
		int state = 0;
		int nextState = 0;
		
		while (true) {
			switch (state) {
			// {点滅
			case 0:
				sprite.color = undispColor;
				float blinkTime = 2.0f;
				while (blinkTime > 0.0f) {
					yield return null;
					blinkTime -= Time.deltaTime;
					sprite.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - blinkTime / 2.0f);
				}
				state = 1;
				nextState = 2;
				
				break;
			case 1:
				// {ウエイト
				float weightTime = 1.0f;
				while (weightTime > 0.0f) {
					yield return null;
					weightTime -= Time.deltaTime;
				}
				
				state = nextState;
				
				break;
			case 2:
				// {表示
				sprite.color = dispColor;
				blinkTime = 2.0f;
				while (blinkTime > 0.0f) {
					yield return null;
					blinkTime -= Time.deltaTime;
					sprite.color = new Color (1.0f, 1.0f, 1.0f, blinkTime / 2.0f);
				}
				
				state = 1;
				nextState = 0;
				
				break;
			}
		}
	}
}
