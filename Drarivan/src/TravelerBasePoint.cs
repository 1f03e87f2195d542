/*
 * Runs the island base for the player's own traveler. On Awake it registers with the
 * TravelerController singleton. Initialize then loads saved repair and travel progress into two
 * timers and shows the base's props to match. The timers call back OnRepairComplete and
 * OnTravelComplete, and both bring the traveler out through ShowMyTraveler. m_inIsland records
 * whether the traveler is home: DepartMyTraveler clears it and stores the trip length that
 * SetTravelSignBoard later passes to the travel timer. The base also hands out numbered queue
 * tickets to visitors and switches the mailbox, dictionary and cannon effects on request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TravelerBasePoint : MonoBehaviour {
	[SerializeField]
	ExtendBuildingObject		m_builder;
	[SerializeField]
	CommonTimer					m_travelTimerObj;
	[SerializeField]
	TravelerTravelTimer			m_travelTimeMetor;
	[SerializeField]
	GameObject					m_extendSignBoard;
	[SerializeField]
	GameObject					m_floor;
	[SerializeField]
	GameObject					m_cannon;
	[SerializeField]
	GameObject					m_mailBox;
	[SerializeField]
	GameObject					m_mailFlag;
	[SerializeField]
	GameObject					m_mailParticle;
	[SerializeField]
	GameObject					m_house;
	[SerializeField]
	GameObject					m_present;
	[SerializeField]
	GameObject					m_travelSignBoard;
	[SerializeField]
	GameObject					m_travelLandPoint;
	[SerializeField]
	GameObject					m_dictionary;
	[SerializeField]
	GameObject					m_dictionaryParticle;
	[SerializeField]
	Animation					m_dictionaryAnime;
	[SerializeField]
	GameObject					m_cannonWait;
	[SerializeField]
	GameObject					m_cannonReady;
	[SerializeField]
	ParticleSystem[]			m_cannonParticles;
	[SerializeField]
	List<TransNode>				m_movePath;
	[SerializeField]
	Vector3						m_waitPoint;
	[SerializeField]
	Vector3						m_sitPoint;
	[SerializeField]
	Vector3						m_benchPoint;
	[SerializeField]
	Vector3						m_benchSitPoint;

	/// <summary>
	/// Tickets in arrival order. Entries leave only from the front through DequeueLine, so index 0
	/// is the ticket being served.
	/// </summary>
	List<int> m_queueLine = new List<int>();
	/// <summary>
	/// True while the traveler is at home; IsDeparture returns the inverse.
	/// </summary>
	bool	m_inIsland = false;
	/// <summary>
	/// Trip length stored by DepartMyTraveler and passed to the travel timer in SetTravelSignBoard.
	/// It stays 0 until the first departure.
	/// </summary>
	int		m_departTime = 0;
	/// <summary>
	/// Set by Initialize on the second map, where ShowMyTraveler, ArriveMyTraveler and OnTapped
	/// then return at once.
	/// </summary>
	bool	m_isSecondMap = false;
	Character	m_myTraveler;
	/// <summary>
	/// Next ticket number to hand out. It only increments, so tickets issued in one session never
	/// repeat.
	/// </summary>
	int		m_queueLineNo = 0;

	/// <summary>
	/// Set when the traveler is due home while its character object still exists elsewhere.
	/// RestartMyTraveler clears it and plays the arrival.
	/// </summary>
	public bool MyTravelerWait { get; private set; }

	void Awake() {
		// Each island load (a friend's island, home, island 2) drops the old island's travelers.
		EL_Singleton<TravelerController>.GetInstance().ResetValues();
		EL_Singleton<TravelerController>.GetInstance().SetBasePoint(this);
	}

	//--------------------------------------------------------------
	public	Character	GetMyTraveler()		{ return m_myTraveler; }
	public	bool		IsDeparture()		{ return !m_inIsland; }

	public List<TransNode> GetPath() {
		return m_movePath;
	}

	public Vector3 GetWaitPoint() {
		return m_waitPoint;
	}

	public Vector3 GetSitPoint() {
		return m_sitPoint;
	}

	public Vector3 GetBenchPoint() {
		return m_benchPoint;
	}

	public Vector3 GetBenchSitPoint() {
		return m_benchSitPoint;
	}

	//--------------------------------------------------------------
	public void ShowPresentBox(bool isShow) {
		m_present.SetActive(isShow);
	}

	/// <summary>
	/// Exactly one of the two cannon models is active at a time.
	/// </summary>
	public void SetCannonState(bool isReady) {
		m_cannonWait.SetActive(!isReady);
		m_cannonReady.SetActive(isReady);
	}

	public void ShootCannon() {
		if (m_cannonParticles != null) {
			// Particle system 0 fires after a 0.1 second delay while the others each emit 30
			// particles at once, so the first burst trails the rest.
			StartCoroutine(WaitParticle(m_cannonParticles[0], 0.1f));
			for (int i = 1; i < m_cannonParticles.Length; ++i) {
				m_cannonParticles[i].Emit(30);
			}
		}

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RYUGUBOOK_BOX, -1);
		StartCoroutine(QuakeCannon());
	}

	/// <summary>
	/// Counts the delay down by frame time and then emits 30 particles. A time of 0 or less emits
	/// on the first step.
	/// </summary>
	IEnumerator WaitParticle(ParticleSystem part, float time) {
		while (time > 0.0f) {
			time -= Time.deltaTime;
			yield return null;
		}
		part.Emit(30);
	}

	// 大砲震の表現
	IEnumerator QuakeCannon() {
		Vector3 basePos = m_cannon.transform.localPosition;
		float time = 0.25f;
		float t = 0;
		while (t < time) {
			// Two full sine cycles over 0.25 seconds with amplitude 0.1 on local x. At t = 0.03125
			// (an eighth of the span) the angle is pi/2, so x peaks at 0.1.
			float x = Mathf.Sin((t / time) * Mathf.PI * 4) * 0.1f;
			m_cannon.transform.localPosition = basePos + new Vector3(x, 0, 0);
			t += Time.deltaTime;
			yield return null;
		}
		// Puts the cannon back exactly at its start, because the last frame usually leaves a
		// nonzero offset.
		m_cannon.transform.localPosition = basePos;
	}

	// 辞典ロック解除
	public void UnlockDictionary() {
		m_dictionary.SetActive(true);
	}

	public void SetNewDictionaryItem(bool isEnable) {
		m_dictionaryParticle.SetActive(isEnable);
		if (isEnable) {
			m_dictionaryAnime.Play();
		} else {
			m_dictionaryAnime.Stop();

			// When the bounce stops, the animated transform is returned to its rest pose.
			m_dictionaryAnime.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
			m_dictionaryAnime.transform.localRotation = Quaternion.identity;
		}
	}

	public void SetNewLetter(bool isEnable) {
		m_mailFlag.SetActive(isEnable);
		m_mailParticle.SetActive(isEnable);

		if (isEnable) {
			m_mailBox.GetComponent<Animation>().Play();
		} else {
			m_mailBox.GetComponent<Animation>().Stop();

			// Same reset for the mailbox, whose rest position sits 1.9 up on y.
			m_mailBox.transform.localPosition = new Vector3(0.0f, 1.9f, -0.01f);
			m_mailBox.transform.localRotation = Quaternion.identity;
		}
	}

	// 列の番号取得
	public int GetNewQueueNo() {
		// Post-increment, so the first ticket is 0, then 1, 2 and so on. Each ticket joins the
		// back of the line.
		int retNo = m_queueLineNo++;
		m_queueLine.Add(retNo);
		return retNo;
	}

	public int GetCurQueueLine() {
		// Returns -1 when no one is waiting.
		if (m_queueLine.Count <= 0) {
			return -1;
		}
		return m_queueLine[0];
	}

	// 列を空ける
	public void DequeueLine() {
		// Guarded, so dequeuing an empty line does nothing.
		if (m_queueLine.Count > 0) {
			m_queueLine.RemoveAt(0);
		}
	}

	/// <summary>
	/// Returns the ticket's distance from the front, or -1 if it is not in line. For line [3, 4,
	/// 5], ticket 5 gives 2.
	/// </summary>
	public int GetQueueIndex(int no) {
		for (int i = 0; i < m_queueLine.Count; ++i) {
			if (m_queueLine[i] == no) {
				return i;
			}
		}
		return -1;
	}

	// 初期化
	public void Initialize(TravelerSaveData _saveData) {
		// 第２マップで拠点がない場合、非表示にする
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
			// On the second map the base is hidden unless repaired, and neither timer is set up.
			if (!_saveData.process.isRepair) {
				gameObject.SetActive(false);
			}
			m_isSecondMap = true;
			return;
		}

		m_builder.SetExtendComplete(OnRepairComplete);
		// The third argument marks a repair in progress: not yet repaired but with a saved start
		// time above 0.
		m_builder.SetSaveData(_saveData.process.repairTime, _saveData.process.isRepair, !_saveData.process.isRepair && _saveData.process.repairTime > 0);
		m_travelTimerObj.SetComplete(OnTravelComplete);
		// Restores the trip from its saved start time and duration, so a trip survives reloading.
		m_travelTimerObj.SetSaveData(_saveData.process.startTime, _saveData.process.needTime);

		SetActiveObj(_saveData.process.isRepair);
		SetCannonState(false);

		if (_saveData.process.isRepair) {
			// The traveler counts as home only when no trip timer is running; hasPresent decides
			// whether it flies in carrying a gift.
			ShowMyTraveler(!m_travelTimerObj.IsRunning(), _saveData.chara.hasPresent);
			m_dictionary.SetActive(_saveData.process.isUnlockDictionary);

			TravelerController trav = EL_Singleton<TravelerController>.GetInstance();
			trav.UpdateDictionary();
			trav.UpdateMailBox();
		}
	}

	//--------------------------------------------------------------
	// マイ旅人を表示
	void ShowMyTraveler(bool isShow, bool hasPresent) {
		if (m_isSecondMap) {
			return;
		}

		// The arrival sign board shows exactly while the traveler is not shown.
		m_travelSignBoard.SetActive(!isShow);

		// A return home while the character still exists is deferred through MyTravelerWait
		// instead of creating a second character.
		if (!m_inIsland && isShow) {
			if (m_myTraveler != null) {
				// 来訪中だったら待たせてからやる
				MyTravelerWait = true;
				return;
			}

			TravelerCharaModel	model = new TravelerCharaModel();
			model.headID	= EL_Singleton<TravelerController>.GetInstance().GetAccessoryHeadID();
			model.bodyID	= EL_Singleton<TravelerController>.GetInstance().GetAccessoryBodyID();
			model.bodyColor	= EL_Singleton<TravelerController>.GetInstance().GetCharaColor();
			m_myTraveler = CatController.CreateTraveler(Vector3.zero, model, true, 0);
			m_myTraveler.transform.parent = transform;
			m_myTraveler.transform.localPosition = Vector3.zero;

			// プレゼントを持っていないときは見えるところまで歩く
			if (hasPresent) {
				// With a present, the traveler flies in at once. Without one, it is marked home
				// and starts in the MyTraveler state.
				ArriveMyTraveler(true);
			} else {
				Tutorial_Traveler.SetComeMyTraveler();
				SetMyTraveler(true);

				m_myTraveler.SetStartState(CharacterState.MyTraveler, null);
			}

		} else {
			// In every other case the character is created only if missing, parked 500 units up
			// and left of the base in the absence state, and m_inIsland then simply follows
			// isShow.
			if (m_myTraveler == null) {
				TravelerCharaModel	model = new TravelerCharaModel();
				model.headID	= EL_Singleton<TravelerController>.GetInstance().GetAccessoryHeadID();
				model.bodyID	= EL_Singleton<TravelerController>.GetInstance().GetAccessoryBodyID();
				model.bodyColor	= EL_Singleton<TravelerController>.GetInstance().GetCharaColor();
				m_myTraveler = CatController.CreateTraveler(Vector3.zero, model, true, 0);
				m_myTraveler.transform.parent = transform;
				m_myTraveler.transform.localPosition = Vector3.zero;

				CharacterState_MyTravelerAbsence.Parameter param1 = new CharacterState_MyTravelerAbsence.Parameter();
				param1.waitPos = transform.position + new Vector3(-500.0f, 500.0f, 0.0f);

				m_myTraveler.SetStartState(CharacterState.MyTravelerAbsence, param1);
			}

			SetMyTraveler(isShow);
		}
	}

	//--------------------------------------------------------------
	// 到着予定看板を立てる
	public void SetTravelSignBoard(bool isShow) {
		m_travelSignBoard.SetActive(isShow);
		if (isShow) {
			// Starts the travel timer with the stored trip length and reports the timer's start
			// time to the controller. Before any DepartMyTraveler call the length is 0.
			m_travelTimerObj.SetNeedTime(m_departTime);
			m_travelTimerObj.RequestStart();

			EL_Singleton<TravelerController>.GetInstance().UpdateDepartureTime(m_travelTimerObj.GetStartTime(), m_departTime);
		}
	}

	/// <summary>
	/// Resumes a return that ShowMyTraveler deferred. The existing character is switched with
	/// ChangeState rather than given a start state.
	/// </summary>
	public void RestartMyTraveler() {
		MyTravelerWait = false;
		SetTravelSignBoard(false);
		ArriveMyTraveler(false);
	}

	// 到着
	void ArriveMyTraveler(bool isNew = false) {
		if (m_isSecondMap) {
			return;
		}

		SetMyTraveler(true);

		CharacterState_TravelerGotoIsland.Parameter param = new CharacterState_TravelerGotoIsland.Parameter();
		// landPos is a fixed map spot made relative by subtracting the base's local position, and
		// the flight starts 24 left of and 32 above it. With the base at the origin, the start is
		// (-55, 51.86, 0).
		param.landPos = new Vector3(-31.0f, 19.86f, 0.0f) - transform.localPosition;
		param.startPos = param.landPos + new Vector3(-24.0f, 32.0f, 0.0f);
		param.waitTime = 0.0f;			// すぐ出す
		param.hasPresent = true;

		m_myTraveler.transform.localPosition = param.startPos;
		// A newly created character needs SetStartState; an existing one changes state instead.
		if(isNew)
		{
			m_myTraveler.SetStartState(CharacterState.TravelerGotoIsland, param);
		}
		else
		{
			m_myTraveler.ChangeState(CharacterState.TravelerGotoIsland, param);
		}
	}

	/// <summary>
	/// Only records the trip. The sign board and timer start later through SetTravelSignBoard.
	/// </summary>
	public void DepartMyTraveler(int time) {
		m_departTime = time;
		m_inIsland = false;
	}

	//--------------------------------------------------------------
	void SetMyTraveler(bool _isSet) {
		m_inIsland = _isSet;
	}

	//--------------------------------------------------------------
	void OnTappedMailBox(object value) {
		UIController.OpenTravelerMailBoxDialog(null);
	}

	//--------------------------------------------------------------
	// 拡張
	public long GetRepairTime() {
		return m_builder.GetExtendStartTime();
	}

	public int GetRepairTotalTime() {
		return m_builder.GetExtendTime();
	}

	public int GetRepairRestTime() {
		return m_builder.GetDiffTime();
	}

	public void RequestRepair() {
		// Finishes the repair now through the builder's SkipTime.
		m_builder.SkipTime();
	}

	void OnRepairComplete() {
		Vector3 p = transform.position;
		GameObject pre = m_builder.GetExtendPrefab();

		// Four smoke puffs, placed below, above, right and left of the base and pushed to -20.1 on
		// z. Each one that has a OneShot is set to 1.8 seconds.
		Vector3[] offsets = { new Vector3(0.0f, -2.0f, -20.1f), new Vector3(0.0f, 2.0f, -20.1f), new Vector3(3.0f, 0.0f, -20.1f), new Vector3(-3.0f, 0.0f, -20.1f), };
		for (int i = 0; i < 4; ++i) {
			GameObject smoke = GameObject.Instantiate(pre);
			smoke.transform.position = p + offsets[i];
			OneShot shot = smoke.GetComponent<OneShot>();
			if (shot != null) {
				shot.SetOneShot(1.8f);
			}
		}

		SetActiveObj(true);

		// マイ旅人を表示する
		ShowMyTraveler(true, false);

		// 拡張報告
		TravelerController trav = EL_Singleton<TravelerController>.GetInstance();
		if (trav != null) {
			trav.OnRepairComplete();
		}
	}

	//--------------------------------------------------------------
	// 出発
	public long GetTravelDiffTime() {
		return m_travelTimerObj.GetDiffTime();
	}

	public int GetTravelTotalTime() {
		return m_travelTimerObj.GetNeedTime();
	}

	public void OnTravelUseRuby() {
		m_travelTimerObj.SkipTime();
	}

	void OnTravelComplete() {
		// 情報リセット
		EL_Singleton<TravelerController>.GetInstance().UpdateDepartureTime(0, 0);
		EL_Singleton<TravelerController>.GetInstance().SetPresent(true);

		// マイ旅人を表示する
		ShowMyTraveler(true, true);
	}

	//--------------------------------------------------------------
	public void OnTapped(Vector3 _pos) {
		if (m_isSecondMap) {
			return;
		}

		// Before repair, a tap shows the repair meter while building. Otherwise it opens the
		// repair dialog once area 2 is extended, or else shows a hint text.
		if(!m_builder.HasExtended())
		{
			if(m_builder.IsExtending())
			{
				TravelerAreaTimer timer = GetComponent<TravelerAreaTimer>();
				UIController.GrowMeterActiveOn(timer, _pos, timer.GetImageName());
			}
			else
			{
				if (MapController.sInstance.HasExtendedArea(2))
				{
					UIController.OpenRepairTravelerDialog(m_builder, () => {
							Tutorial_Traveler.SetTapSignBoard();
						});
				}else{
					TouchController.sInstance.CreateFieldCaution(transform, GameString.GetString("HINT17"), Color.black, -1);
				}

			}
			return;
		}
		// After repair, a tap shows the travel meter only while a trip is running.
		if(m_travelTimerObj.IsRunning())
		{
			UIController.GrowMeterActiveOn(m_travelTimeMetor, _pos, m_travelTimeMetor.GetImageName());
		}
	}

	//--------------------------------------------------------------
	void SetActiveObj(bool isRepair) {
		// The repaired props and the extend sign board are never shown together.
		m_floor.SetActive(isRepair);
		m_cannon.SetActive(isRepair);
		m_mailBox.SetActive(isRepair);
		m_house.SetActive(isRepair);
		m_travelLandPoint.SetActive(isRepair);

		m_extendSignBoard.SetActive(!isRepair);
	}

}
