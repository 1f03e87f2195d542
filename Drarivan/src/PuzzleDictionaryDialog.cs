/*
 * Shows unlocked puzzles as a scrolling grid of icons and opens sub-windows over it. On open it
 * swaps the music, sets the scroll limit from the puzzle count, builds the icons after one frame,
 * and, if some puzzle has pieces owned but not yet placed, opens that puzzle's detail view.
 * Numbered buttons close the dialog, open the exchange through the ShowExchange request, or show
 * the easel or hint window. m_isBlockClose makes the close button dismiss the open sub-window
 * instead of the dialog. Touch handlers store drag positions, and UpdateScroll, called from
 * Opened, turns them into vertical moves of the easel view, followed by an eased glide after
 * release. FinishClose calls the easel controller, so Init or ChangeEaselObject must run first.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Models.Apis;
using Drarivan.Models;

public class PuzzleDictionaryDialog : DialogBase
{
	/// <summary>
	/// Number of icons placed side by side; m_rowPosTable supplies one x position for each.
	/// </summary>
	readonly int ROW_COUNT = 3;

	[SerializeField]
	PuzzleManager m_manager;

	[SerializeField]
	ShopBackground m_bg;

	[SerializeField]
	PuzzleDictionaryDetail m_detail;//詳細窓

	[SerializeField]
	GameObject m_detailBG;
	
	[SerializeField]
	EaselView m_easelDialog;//イーゼルの窓

	[SerializeField]
	GameObject m_hintDialog;//ヒントの窓

	[SerializeField]
	Object m_iconPrefab;

	[SerializeField]
	ItemIconSprite m_getCountIcon;

	[SerializeField]
	TextMeshHelper m_getCountText;

	[SerializeField]
	Transform m_detailView;

	[SerializeField]
	Transform m_subScrollCollision;

	[SerializeField]
	GameObject m_scrollCollider;

	BGMClips m_bgm = BGMClips.BGM_Puzzle_DL;

	float[] m_rowPosTable = new float[]{
		-436F,
		-56F,
		324F,
	};

	/// <summary>
	/// Vertical step between grid lines; it is negative so each new line sits lower.
	/// </summary>
	float m_columnHeight = -300F;

	List<PuzzleDictionaryIcon> m_cacheIconList = new List<PuzzleDictionaryIcon>();

	static readonly int EXCHANGE_TYPE_NUM = 1;

	EaselController m_easel;

	/// <summary>
	/// Background texture offset per unit of scroll movement.
	/// </summary>
	static readonly float BG_SCROLL_SPEED = 0.0056F;
	/// <summary>
	/// Limit on the per-call drag delta passed to the easel view.
	/// </summary>
	static readonly float SCROLL_MAX_SPEED = 200F;
	/// <summary>
	/// Seconds the glide lasts after a drag is released.
	/// </summary>
	static readonly float SCROLL_TIME = 1F;
	bool m_isTouchBegin = false;
	bool m_isTouch = false;
	Vector3 m_beginPos = Vector3.zero;
	Vector3 m_inputPos = Vector3.zero;
	Vector3 m_prevMove = Vector3.zero;
	float m_scrollTime = SCROLL_TIME;

	/// <summary>
	/// True while the easel, hint, exchange or detail window is open; ButtonReleased then uses the
	/// close button for that window.
	/// </summary>
	bool m_isBlockClose = false;
	bool m_isBlockScroll = false;
	ScrollState m_defaultState = ScrollState.NONE;


	public void Init(EaselController easel)
	{
		m_easel = easel;//イーゼルのコントローラー
		m_getCountIcon.SetSprite(ItemList.PUZZLE_EXCHANGE_PIECE);//手持ちアイテム
		m_detailView.gameObject.SetActive(false);
		m_detailBG.SetActive(false);
		m_easelDialog.Reset();
		m_easelDialog.gameObject.SetActive(false);
		m_isBlockClose = false;
		UpdateBonusPieceCount();
		m_manager.Init();
	}

	public void ChangeEaselObject(GameObject obj)
	{
		Easel easel = obj.GetComponent<Easel>();
		m_easel = easel.GetEaselController();
	}

	protected override void Awake()
	{
		base.Awake();
		// Captured before anything can disable scrolling, so SetActiveScroll(true) restores the
		// inspector's state.
		m_defaultState = m_ScrollState;
	}
	
	public void SetActiveScroll(bool isActive)
	{
		m_ScrollState = isActive ? m_defaultState : ScrollState.NONE;
	}

	public void UpdateEaselPicture(ItemList item)
	{
		m_easel.SetPicture(item);
	}
	
	//ポッポ交換用のアイテム数更新
	public void UpdateBonusPieceCount()
	{
		int count = PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE);
		m_getCountText.SetText(count.ToString());
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.ButtonNo)
		{
		case 0: //閉じるボタン
			// The easel window and the hint window are each checked, so one press closes whichever
			// of them is active.
			if(m_isBlockClose)
			{
				// 開いてたダイアログの種類によって
				if(m_easelDialog.gameObject.activeInHierarchy) //イーゼルだったら６個のアイテム表示を元に戻す
				{
					// OnClose runs only when the pressing button is named SelectButton; Reset and
					// hiding happen for any button.
					if(iButton.name == "SelectButton")
						m_easelDialog.OnClose();
					m_easelDialog.Reset();
					m_easelDialog.gameObject.SetActive(false);
					SetActiveScroll(true);
					m_isBlockClose = false;
				}
				if(m_hintDialog.gameObject.activeInHierarchy)
				{
					m_isBlockClose = false;
					SetActiveScroll(true);
					m_hintDialog.SetActive(false);//ヒントの窓閉じる
				}
			}
			else
			{
				UIController.CloseDialogNonAnimation(this.name);
			}
			break;

		case 1: //交換所ボタン
			var api = new ShowExchange(EXCHANGE_TYPE_NUM);
			api.SetWaitSignal(false); // 待機アニメを表示しない
			// Close stays blocked while the exchange is open. Its close callback either closes
			// this dialog for the shop or refreshes icons and the piece count, and then unblocks.
			// On error only the network dialog opens and the flag is left unchanged.
			api.Request((error, _data) => {

				if(!error.hasError)
				{
					m_isBlockClose = true;
					UIController.OpenExchange(_data, 
					
						(_state)=> {

							if(_state == ExchangeDialog.CloseStatus.OPEN_SHOP)
							{
								UIController.CloseDialog(this.name);
							}
							else {
								// 交換で特別報酬をもらったらINFOが変わるので更新する
								UpdateIcons();
								UpdateBonusPieceCount();
							}

							m_isBlockClose = false;
						}, false, 0f);
				}
				else{
					UIController.OpenNetworkErrorDialog();
				}
			});
			break;
		case 2: // イーゼルボタン
			SetActiveScroll(false);
			m_isBlockClose = true;
			m_easelDialog.SetTapAction((icon) => {
			});
			m_easelDialog.Initialize();
			m_easelDialog.gameObject.SetActive(true);
			break;

		case 3: // ヒント1ボタン
			SetActiveScroll(false);
			m_isBlockClose = true;
			m_hintDialog.SetActive(true); // ヒントの窓
			break;
		}
	}

	public void CloseDetailView()
	{
		StartCoroutine(OnViewDetail(0.2F, false));
	}

	/// <summary>
	/// Scales the detail view linearly over timer seconds: with 0.2 and t = 0.1, v is 0.5. After
	/// the loop the final scale is set exactly; opening then places the pieces, and closing resets
	/// the detail and unblocks close.
	/// </summary>
	IEnumerator OnViewDetail(float timer, bool _isOpen)
	{
		m_detail.gameObject.SetActive(true);
		if(_isOpen)
			m_detail.Initialize();

		m_detailView.localScale = Vector3.one * (_isOpen ? 0F : 1F);
		m_detailBG.SetActive(_isOpen);

		float t = 0F;
		while(t < timer)
		{
			float v = t / timer;
			m_detailView.localScale = Vector3.one * (_isOpen ? v : 1F-v);
			t += Time.deltaTime;
			yield return null;
		}
		m_detailView.localScale = Vector3.one * (_isOpen ? 1F : 0F);
		m_detailView.gameObject.SetActive(_isOpen);
		if(_isOpen)
			m_detail.PutPiece();
		else
		{
			m_detail.Reset();
			m_isBlockClose = false;
		}
	}

	protected override void StartOpen()
	{
		m_detailView.gameObject.SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1F,
			delegate() {
				EL_Singleton<SoundManager>.GetInstance().StopAllSE();
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1F, m_bgm, null);
			});

		StartCoroutine(CreateDictionary());

		// 新着があるならチェックする
		int id = CheckNewPiece();
		if(id >= 0)
			StartCoroutine(ForceOpenView(id));
	}

	IEnumerator ForceOpenView(int id)
	{
		yield return new WaitForSeconds(0.5F);
		OnTappedIcon(id);
	}

	/// <summary>
	/// Checks puzzles in parameter order and counts set bits in the saved pieces. It returns the
	/// first id whose owned piece count exceeds that number while the number is still below divCnt:
	/// owning 5 with 3 placed out of 9 qualifies. It returns -1 when save data is missing.
	/// </summary>
	int CheckNewPiece()
	{
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if(saveData != null && saveData.m_commonData != null && saveData.m_commonData.puzzleData != null)
		{
			PuzzleParam _data = GameController.sInstance.GetPuzzleParam();
			foreach(PuzzleParam.Param q in _data.Params)
			{
				int pieceCount = 0;
				pieceCount = PlayerController.GetItemCount(q.pieceID);
				int getCount = 0;
				foreach(PuzzleDataModel.Data w in saveData.m_commonData.puzzleData.puzzleList)
				{
					if(w.id == q.id)
					{
						Bits pieceBits = new Bits(w.pieces);
						for(int i=0;i<pieceBits.Length;i++)
						{
							getCount += pieceBits[i] == true ? 1 : 0;
						}
					}
				}
				if(getCount < pieceCount && getCount < q.divCnt)
				{
					return q.id;
				}
			}
		}
		return -1;
	}


	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		// Turned back on in StartClose.
		GameController.CameraFarOff();
	}

	protected override void Opened()
	{
		Vector3 scrollObjPos = m_ScrollObj.transform.localPosition;
		float beforePosY = scrollObjPos.y;
		m_isTouch = false;
		m_isTouchBegin = false;
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
		UpdateScroll();
		// The scroll delta moves the background the other way: 100 units up shifts the texture by
		// -0.56.
		float move = m_ScrollObj.transform.localPosition.y - beforePosY;
		m_bg.AddTextureOffset(new Vector2(0F, move * -BG_SCROLL_SPEED));
	}

	protected override void StartClose()
	{
		GameController.CameraFarOn();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1F,
			delegate() {
				EL_Singleton<SoundManager>.GetInstance().StopAllSE();
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1F, SoundManager.GetMainBGM(), null);
			});
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		m_easel.CheckNewPiece();
		this.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	IEnumerator CreateDictionary()
	{
		// Rounded up: 7 puzzles give 3 columns. At least one column, so the scroll limit is
		// never negative.
		int maxColumn = Mathf.Max(1, (m_manager.GetUnlockedPuzzle().Count + ROW_COUNT - 1) / ROW_COUNT);
		// Limit is (maxColumn - 1) × 300, so three lines give 600.
		float scroll = -( ( maxColumn - 1 ) * m_columnHeight );
		SetLimit(scroll);

		yield return null;

		UpdateIcons();
	}

	public void UpdateIcons()
	{
		int columnIndex = 0;
		int rowIndex = 0;


		List<int> currentEvent = m_manager.GetCurrentEventIDs();
		foreach(int id in m_manager.GetUnlockedPuzzle())
		{
			PuzzleParam.Param tempData = m_manager.GetPuzzleData(id);
			if(tempData == null)
				continue;

			GameObject iconObject;
			PuzzleDictionaryIcon icon = m_cacheIconList.FirstOrDefault(c => c.GetID() == tempData.id);
			if(icon == null)
			{
				iconObject = (GameObject)GameObject.Instantiate(m_iconPrefab);
				iconObject.transform.parent = m_ScrollObj.transform;
				iconObject.transform.localPosition = new Vector3(
					m_rowPosTable[columnIndex % ROW_COUNT],
					rowIndex * m_columnHeight + 60F, // アイコンのサイズの誤差をごまかす
					-1F
				);
				iconObject.transform.localScale = Vector3.one;
				icon = iconObject.GetComponent<PuzzleDictionaryIcon>();
				m_cacheIconList.Add(icon);
			}
			else
				iconObject = icon.gameObject;

			// Counts unset bits for this puzzle; isRemainNull is true only when a save entry
			// exists and has none unset.
			bool isRemainNull = false;
			int getCount = 0;
			SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
			if(saveData.m_commonData != null && saveData.m_commonData.puzzleData != null)
			{
				foreach(PuzzleDataModel.Data w in saveData.m_commonData.puzzleData.puzzleList)
				{
					if(w.id == tempData.id)
					{
						Bits pieceBits = new Bits(w.pieces);
						for(int i=0;i<pieceBits.Length;i++)
						{
							if(pieceBits[i] == false)
								getCount++;
						}
						isRemainNull = getCount <= 0;
						break;
					}
				}
			}
			bool isCurrent = currentEvent != null && currentEvent.Contains(tempData.id);
			icon.Initialize(
				tempData.id,
				tempData.thumbnailID,
				tempData.pieceID,
				GameString.GetString(tempData.titleTag),
				isRemainNull,
				isCurrent,
				OnTappedIcon
			);
			icon.SetPieceCount(
				PlayerController.GetItemCount(tempData.pieceID),
				tempData.divCnt,
				isCurrent);

			columnIndex ++;
			if(columnIndex >= ROW_COUNT)
			{
				columnIndex -= ROW_COUNT;
				rowIndex ++;
			}
		}
	}

	public void OnTappedIcon(int id)
	{
		m_isBlockClose = true;
		OpenDetailView(id);
	}

	void OpenDetailView(int id)
	{
		PuzzleParam.Param param = m_manager.GetPuzzleData(id);
		if(param != null)
		{
			m_detail.Setup(this, param);
			StartCoroutine(OnViewDetail(0.2F, true));
		}
	}

	/// <summary>
	/// Movement is applied only while m_isTouchBegin, set by OnTouchBegin, is false, so a touch
	/// that has just begun records only its start. During a drag the delta since the last call,
	/// clamped to ±200, moves the easel view.
	/// </summary>
	void UpdateScroll()
	{
		if(m_isTouchBegin == false)
		{
			if(m_isTouch)
			{
				m_prevMove = m_inputPos - m_beginPos;
				m_beginPos = m_inputPos;
				if(m_easelDialog.gameObject.activeInHierarchy)
				{
					m_easelDialog.AddPosY(Mathf.Min(SCROLL_MAX_SPEED,Mathf.Max(-SCROLL_MAX_SPEED, m_prevMove.y)));
				}
				m_scrollTime = SCROLL_TIME;
			}
			else if(Mathf.Abs(m_prevMove.y) > Util.Epsilon)
			{
				m_scrollTime -= Time.deltaTime;
				if(m_scrollTime <= 0F)
				{
					m_prevMove = Vector3.zero;
				}
				else
				{
					// Division binds first, but with SCROLL_TIME at 1 the value is 1 -
					// m_scrollTime, the elapsed share of the glide: 0.25 when 0.75 s remain.
					float moveDelta = Util.EasingCubicIn(SCROLL_TIME - m_scrollTime / SCROLL_TIME, m_prevMove.y, 0);
					if(m_easelDialog.gameObject.activeInHierarchy)
					{
						m_easelDialog.AddPosY(moveDelta);
					}
				}
			}
		}
	}

	/// <summary>
	/// Touches count only on the sub-scroll collider or on objects tagged ScrollerButton; all other
	/// touches leave the drag state unchanged.
	/// </summary>
	protected override void OnTouchBegin(Vector3 pos, RaycastHit obj) {
		if(obj.transform != m_subScrollCollision && obj.transform.tag != "ScrollerButton") return;
		m_isTouch = true;
		m_isTouchBegin = true;
		m_beginPos = pos;
		m_inputPos = pos;
	}
	protected override void OnTouchMove(Vector3 pos, RaycastHit obj) {
		if(obj.transform != m_subScrollCollision && obj.transform.tag != "ScrollerButton") return;
		m_isTouch = true;
		m_inputPos = pos;
	}

	protected override void OnTouchEnd(Vector3 pos, RaycastHit obj) {
		if(obj.transform != m_subScrollCollision && obj.transform.tag != "ScrollerButton") return;
		m_isTouch = false;
	}
}
