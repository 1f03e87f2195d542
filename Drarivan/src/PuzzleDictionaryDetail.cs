/*
 * Shows the detail view of one picture puzzle, whose picture is covered by a 6-by-4 grid of 24
 * cover pieces that are removed as the player gathers that puzzle's piece items. Setup stores the
 * parent dialog and the puzzle parameters; Initialize then reads which pieces are already set from
 * save data, checks whether the puzzle is in a running event and builds the covers and UI.
 * PutPiece reveals one slot for each owned piece not yet placed, then saves, and plays the unlock
 * animation once no slot is locked. While these coroutines run, m_isBlockClose makes the close
 * button do nothing. Exchange pieces can be traded for puzzle pieces at three per piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleDictionaryDetail : MonoBehaviour
{
	/// <summary>
	/// Shape of each grid slot: corners, two alternating shapes per edge and two centre shapes. The
	/// value indexes s_pieceData, so the enum order must match that table, which has no MAX entry.
	/// </summary>
	private enum PieceType
	{
		LUP,
		LDOWN,
		RUP,
		RDOWN,
		UP1,
		UP2,
		L1,
		L2,
		R1,
		R2,
		DOWN1,
		DOWN2,
		C1,
		C2,
		MAX
	}

	private class PieceData
	{
		public int no;

		public float rot;

		public Vector2 scale;

		public PieceData(int _no, float _rot, Vector2 _scale)
		{
			no = _no;
			rot = _rot;
			scale = _scale;
		}
	}

	/// <summary>
	/// 6 columns by 4 rows gives the 24 slots that s_puzzleData24 and the default Bits(24) in
	/// Initialize rely on.
	/// </summary>
	private const int PIECE_COL = 6;

	private const int PIECE_ROW = 4;

	private readonly Color UNLOCK_COLOR = new Color(1f, 1f, 1f);

	private readonly Color LOCKED_COLOR = new Color(2f / 15f, 2f / 15f, 2f / 15f);

	private readonly Vector2 DEFAULT_PICTURE_SCALE = new Vector2(552f, 552f);

	private readonly Vector2 FRAME_SCALE = new Vector2(3f, 3f);

	private readonly Vector2 FRAME_DEFAULT_SCALE = new Vector2(2f, 2f);

	private readonly int BONUS_PIECE_USE_COUNT = 3;

	/// <summary>
	/// One entry per PieceType in enum order: the sprite number appended to "puzzle_piece_", the Z
	/// rotation in degrees and the sprite scale. The 1.185 stretch sits on X at 0 or 180 degrees
	/// and on Y at plus or minus 90 degrees.
	/// </summary>
	private static readonly PieceData[] s_pieceData = new PieceData[14]
	{
		new PieceData(1, -90f, new Vector2(1f, 1.185f)),
		new PieceData(1, 0f, new Vector2(1.185f, 1f)),
		new PieceData(1, 180f, new Vector2(1.185f, 1f)),
		new PieceData(1, 90f, new Vector2(1f, 1.185f)),
		new PieceData(2, -90f, new Vector2(1f, 1.185f)),
		new PieceData(3, 180f, new Vector2(1.185f, 1f)),
		new PieceData(2, 0f, new Vector2(1.185f, 1f)),
		new PieceData(3, -90f, new Vector2(1f, 1.185f)),
		new PieceData(2, 180f, new Vector2(1.185f, 1f)),
		new PieceData(3, 90f, new Vector2(1f, 1.185f)),
		new PieceData(2, 90f, new Vector2(1f, 1.185f)),
		new PieceData(3, 0f, new Vector2(1.185f, 1f)),
		new PieceData(4, 0f, new Vector2(1.185f, 1f)),
		new PieceData(4, 90f, new Vector2(1f, 1.185f))
	};

	/// <summary>
	/// Row-major layout with row 0 at the top, where index = row * 6 + column; for example, index 7
	/// is row 1, column 1, a C2 centre piece.
	/// </summary>
	private static readonly PieceType[] s_puzzleData24 = new PieceType[24]
	{
		PieceType.LUP,
		PieceType.UP1,
		PieceType.UP2,
		PieceType.UP1,
		PieceType.UP2,
		PieceType.RUP,
		PieceType.L2,
		PieceType.C2,
		PieceType.C1,
		PieceType.C2,
		PieceType.C1,
		PieceType.R1,
		PieceType.L1,
		PieceType.C1,
		PieceType.C2,
		PieceType.C1,
		PieceType.C2,
		PieceType.R2,
		PieceType.LDOWN,
		PieceType.DOWN2,
		PieceType.DOWN1,
		PieceType.DOWN2,
		PieceType.DOWN1,
		PieceType.RDOWN
	};

	[SerializeField]
	private ItemIconSprite m_icon;

	[SerializeField]
	private Transform m_photoRoot;

	[SerializeField]
	private BoxCollider m_photoCollider;

	[SerializeField]
	private GameObject m_hintFrameRoot;

	[SerializeField]
	private GameObject m_eventUI;

	[SerializeField]
	private GameObject m_incompleteUI;

	[SerializeField]
	private GameObject m_completeUI;

	[SerializeField]
	private GameObject m_incompleteComment;

	[SerializeField]
	private GameObject m_completeComment;

	[SerializeField]
	private exSpriteBorder m_incompleteFrame;

	[SerializeField]
	private exSpriteBorder m_completeFrame;

	[SerializeField]
	private GameObject m_completeIcon;

	[SerializeField]
	private TextMeshHelper m_titleText;

	[SerializeField]
	private ItemIconSprite m_pieceIconSprite;

	[SerializeField]
	private TextMeshHelper m_pieceCountText;

	[SerializeField]
	private TextMeshHelper m_pieceMaxCountText;

	[SerializeField]
	private TextMeshHelper m_commentText;

	[SerializeField]
	private TextMeshHelper m_helpGetText;

	[SerializeField]
	private TextMeshHelper m_useBonusPieceText;

	[SerializeField]
	private TextMeshHelper m_useBonusPieceAllText;

	[SerializeField]
	private ItemIconSprite[] m_useBonusPieceIcons;

	[SerializeField]
	private ItemIconSprite m_bonusPieceIcon;

	[SerializeField]
	private TextMeshHelper m_bonusPieceCount;

	[SerializeField]
	private Transform m_pieceRoot;

	[SerializeField]
	private UnityEngine.Object m_piecePrefab;

	[SerializeField]
	private UnityEngine.Object m_particlePrefab;

	[SerializeField]
	private UnityEngine.Object m_unlockParticlePrefab;

	/// <summary>
	/// Cover objects keyed by grid index, holding only slots that are still locked; entries are
	/// removed as their pieces are revealed.
	/// </summary>
	private Dictionary<int, GameObject> m_pieceList = new Dictionary<int, GameObject>();

	private Vector3 m_photoDefaultScale = new Vector3(0.8f, 0.8f, 1f);

	private PuzzleDictionaryDialog m_parent;

	private PuzzleParam.Param m_param;

	/// <summary>
	/// True while the photo is zoomed in; buttons 1 and 20 toggle it.
	/// </summary>
	private bool m_isScaling;

	/// <summary>
	/// One bit per grid slot, set once that slot's piece has been placed.
	/// </summary>
	private Bits m_setPieces;

	private bool m_isComplete;

	private bool m_isNowEvent;

	private Vector3 m_photoDefaultPos;

	/// <summary>
	/// Exchange-piece cost of filling every missing piece, computed in SetUseBonusPieceText and
	/// charged by button 11.
	/// </summary>
	private int m_useBonusPieceAllCount;

	/// <summary>
	/// True while a piece or unlock animation runs; OnPressed ignores the close button then.
	/// </summary>
	private bool m_isBlockClose;

	public bool IsBlocking()
	{
		return m_isBlockClose;
	}

	/// <summary>
	/// Captures the photo position laid out in the scene, so Initialize and zoom-out can restore
	/// it.
	/// </summary>
	private void Awake()
	{
		m_photoDefaultPos = m_photoRoot.localPosition;
	}

	/// <summary>
	/// Must run before Initialize, which reads m_param throughout.
	/// </summary>
	public void Setup(PuzzleDictionaryDialog _parent, PuzzleParam.Param _data)
	{
		m_parent = _parent;
		m_param = _data;
	}

	public void Initialize()
	{
		m_icon.SetSprite(m_param.pictID);
		m_photoRoot.localPosition = m_photoDefaultPos;
		m_photoRoot.localScale = m_photoDefaultScale;
		m_completeFrame.scale = FRAME_DEFAULT_SCALE;
		m_titleText.SetText(GameString.GetString(m_param.titleTag));
		m_isScaling = false;
		bool found = false;
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		// If save data has no entry for this puzzle id, the fallback below gives 24 cleared bits,
		// so every slot starts locked.
		if (saveData.m_commonData != null && saveData.m_commonData.puzzleData != null)
		{
			foreach (PuzzleDataModel.Data puzzle in saveData.m_commonData.puzzleData.puzzleList)
			{
				if (puzzle.id == m_param.id)
				{
					found = true;
					m_setPieces = new Bits(puzzle.pieces);
					break;
				}
			}
		}
		if (!found)
		{
			m_setPieces = new Bits(24);
		}
		m_isNowEvent = false;
		PuzzleEventModel puzzleEvent = EL_Singleton<EventController>.I.GetPuzzleEvent();
		if (puzzleEvent != null && puzzleEvent.nowEventIDs != null)
		{
			foreach (int nowEventID in puzzleEvent.nowEventIDs)
			{
				if (nowEventID == m_param.id)
				{
					m_isNowEvent = true;
					break;
				}
			}
		}
		int lockedCount = 0;
		for (int i = 0; i < m_setPieces.Length; i++)
		{
			if (m_setPieces[i] == false)
			{
				lockedCount++;
			}
		}
		// Complete only when every bit is set; a zero-length Bits would also count as complete.
		m_isComplete = lockedCount <= 0;
		m_photoCollider.enabled = m_isComplete;
		// Covers and the piece count are built only for an unfinished puzzle. A finished one shows
		// the bare picture, and its enabled collider lets a tap zoom it.
		if (!m_isComplete)
		{
			SetupPiece24();
			SetPieceCount();
		}
		SetUI(m_isComplete);
	}

	/// <summary>
	/// Destroys the covers still present and empties the map; this must run before Initialize is
	/// called again, because SetupPiece24 would otherwise add duplicate keys and throw.
	/// </summary>
	public void Reset()
	{
		foreach (KeyValuePair<int, GameObject> piece in m_pieceList)
		{
			UnityEngine.Object.Destroy(piece.Value);
		}
		m_pieceList.Clear();
	}

	/// <summary>
	/// Owned pieces are not consumed: the pieces already set count toward the owned total. For
	/// example, owning 10 pieces with 7 set and divCnt 24 starts a reveal of 3 slots.
	/// </summary>
	public void PutPiece()
	{
		int itemCount = PlayerController.GetItemCount(m_param.pieceID);
		int setCount = 0;
		for (int i = 0; i < m_setPieces.Length; i++)
		{
			if (m_setPieces[i])
			{
				setCount++;
			}
		}
		if (itemCount > setCount && setCount < m_param.divCnt)
		{
			StartCoroutine(OnPutPiece(itemCount - setCount, PutPieceComplete));
		}
	}

	/// <summary>
	/// isSave is false when no free slot was found, so nothing is saved then. The lock count is
	/// taken again because OnPutPiece has just changed the bits.
	/// </summary>
	private void PutPieceComplete(bool isSave)
	{
		if (isSave)
		{
			SaveDataManager.UpdatePuzzleData(m_param.id, m_setPieces);
			SaveDataManager.Save();
		}
		int lockedCount = 0;
		for (int i = 0; i < m_setPieces.Length; i++)
		{
			if (m_setPieces[i] == false)
			{
				lockedCount++;
			}
		}
		bool isComplete = lockedCount <= 0;
		SetUseBonusPieceText();
		if (isComplete)
		{
			m_isBlockClose = true;
			StartCoroutine(UnlockAnimation(isComplete));
		}
	}

	/// <summary>
	/// Switches to the finished layout and adds an unlock particle under each of the three roots.
	/// It waits 1.5 s, then shows the icon and waits for its Animation to end. Only then does it
	/// refresh the parent's icons, enable the zoom collider and release the close block.
	/// </summary>
	private IEnumerator UnlockAnimation(bool isComplete)
	{
		Transform[] unlockRoot = new Transform[3]
		{
			m_completeComment.transform,
			m_completeFrame.transform,
			m_completeUI.transform
		};
		SetUI(isComplete);
		Animation iconAnime = m_completeIcon.GetComponent<Animation>();
		m_completeIcon.transform.localScale = Vector3.zero;
		foreach (Transform t in unlockRoot)
		{
			GameObject gobj = (GameObject)UnityEngine.Object.Instantiate(m_unlockParticlePrefab);
			gobj.transform.parent = t;
			gobj.transform.localPosition = new Vector3(0f, 0f, -20f);
			gobj.transform.localScale = Vector3.one;
		}
		yield return new WaitForSeconds(1.5f);
		m_completeIcon.transform.localScale = Vector3.one;
		iconAnime.Play();
		while (iconAnime.isPlaying)
		{
			yield return null;
		}
		iconAnime.Stop();
		m_parent.UpdateIcons();
		m_photoCollider.enabled = isComplete;
		m_isBlockClose = false;
		yield return null;
	}

	/// <summary>
	/// Each chosen slot gets its own fade coroutine and is marked set at once, with 0.7 s between
	/// slots. The final 2 s wait plus the last 0.7 s gives 2.7 s, which outlasts BlendPiece's 0.2 +
	/// 0.4 + 2 = 2.6 s, so every fade has ended before the callback.
	/// </summary>
	private IEnumerator OnPutPiece(int cnt, Action<bool> _onComplete)
	{
		List<int> placeList = GetPiecePlace(cnt);
		if (placeList == null || placeList.Count <= 0)
		{
			if (_onComplete != null)
			{
				_onComplete(false);
			}
		}
		else
		{
			m_isBlockClose = true;
			foreach (int place in placeList)
			{
				// Relies on SetupPiece24 having made a cover for every unset slot; a missing key
				// would throw here.
				GameObject pieceObject = m_pieceList[place];
				StartCoroutine(BlendPiece(pieceObject.GetComponent<exSprite>(), delegate(GameObject o)
				{
					UnityEngine.Object.Destroy(o);
				}));
				m_setPieces[place] = true;
				m_pieceList.Remove(place);
				yield return new WaitForSeconds(0.7f);
			}
			yield return new WaitForSeconds(2f);
			m_isBlockClose = false;
			if (_onComplete != null)
			{
				_onComplete(true);
			}
		}
	}

	/// <summary>
	/// Tints the sprite toward yellow over 0.2 s by lowering blue from 1 to about 0.28; at 0.1 s,
	/// blue is about 0.64. It then holds for 0.4 s, attaches a particle as a child and fades alpha
	/// from 1 to 0 over 2 s. Finally it hands the object to the callback, which destroys it
	/// together with the particle.
	/// </summary>
	private IEnumerator BlendPiece(exSprite sprite, Action<GameObject> _onComplete)
	{
		float sec = 0f;
		Color blinkColor = new Color(1f, 1f, 0.28235295f, 1f);
		while (sec < 0.2f)
		{
			float blue = Mathf.Lerp(1f, blinkColor.b, sec / 0.2f);
			sprite.color = new Color(blinkColor.r, blinkColor.g, blue, blinkColor.a);
			yield return null;
			sec += Time.deltaTime;
		}
		sprite.color = blinkColor;
		sec = 0f;
		while (sec < 0.4f)
		{
			yield return null;
			sec += Time.deltaTime;
		}
		GameObject particle = (GameObject)UnityEngine.Object.Instantiate(m_particlePrefab);
		particle.transform.parent = sprite.transform;
		particle.transform.localPosition = new Vector3(0f, 0f, -30f);
		particle.transform.localScale = Vector3.one;
		sec = 0f;
		while (sec < 2f)
		{
			sprite.color = new Color(blinkColor.r, blinkColor.g, blinkColor.b, 1f - sec / 2f);
			yield return null;
			sec += Time.deltaTime;
		}
		sprite.color = new Color(blinkColor.r, blinkColor.g, blinkColor.b, 0f);
		_onComplete(sprite.gameObject);
	}

	/// <summary>
	/// Shows owned pieces clamped to divCnt, so 30 owned of 24 shows "24" "/24". The count is
	/// red-pink during an event and light blue otherwise, the same colours PuzzleDictionaryIcon
	/// uses.
	/// </summary>
	private void SetPieceCount()
	{
		int pieceCount = PlayerController.GetItemCount(m_param.pieceID);
		pieceCount = Mathf.Min(pieceCount, m_param.divCnt);
		m_pieceMaxCountText.SetText("/" + m_param.divCnt);
		m_pieceCountText.SetText(pieceCount.ToString());
		if (m_isNowEvent)
		{
			m_pieceCountText.SetColor(new Color(1f, 83f / 255f, 101f / 255f));
		}
		else
		{
			m_pieceCountText.SetColor(new Color(85f / 255f, 222f / 255f, 1f));
		}
		m_pieceIconSprite.SetSprite(m_param.pieceID);
	}

	/// <summary>
	/// The hint frame is only switched on here, in the unfinished branch. The exchange-piece
	/// controls are filled in only when the puzzle is not in an event.
	/// </summary>
	private void SetUI(bool isComplete)
	{
		m_incompleteComment.SetActive(!isComplete);
		m_incompleteFrame.gameObject.SetActive(!isComplete);
		m_completeUI.SetActive(isComplete);
		m_completeComment.SetActive(isComplete);
		m_completeFrame.gameObject.SetActive(isComplete);
		if (isComplete)
		{
			m_eventUI.SetActive(false);
			m_incompleteUI.SetActive(false);
			m_commentText.SetText(GameString.GetString(m_param.commentTag));
		}
		else
		{
			m_hintFrameRoot.SetActive(true);
			m_eventUI.SetActive(m_isNowEvent);
			m_incompleteUI.SetActive(!m_isNowEvent);
			m_helpGetText.SetText(GameString.GetString(m_param.hintTag));
			if (!m_isNowEvent)
			{
				m_bonusPieceIcon.SetSprite(ItemList.PUZZLE_EXCHANGE_PIECE);
				m_bonusPieceCount.SetText(PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE).ToString());
				foreach (ItemIconSprite itemIconSprite in m_useBonusPieceIcons)
				{
					itemIconSprite.SetSprite(ItemList.PUZZLE_EXCHANGE_PIECE);
				}
				SetUseBonusPieceText();
			}
		}
	}

	/// <summary>
	/// The full cost is three exchange pieces per missing piece, with a floor of three. For
	/// example, divCnt 24 with 20 owned gives 4 missing and a cost of 12; owning 24 or more still
	/// gives 3.
	/// </summary>
	private void SetUseBonusPieceText()
	{
		int missingCount = m_param.divCnt - PlayerController.GetItemCount(m_param.pieceID);
		m_useBonusPieceAllCount = Mathf.Max(BONUS_PIECE_USE_COUNT, missingCount * BONUS_PIECE_USE_COUNT);
		m_useBonusPieceText.SetText(BONUS_PIECE_USE_COUNT.ToString());
		m_useBonusPieceAllText.SetText(m_useBonusPieceAllCount.ToString());
	}

	/// <summary>
	/// Places a cover for each unset slot, 94 units right per column and 79.5 units down per row
	/// from m_pieceRoot, at z -1. For example, index 13 is row 2, column 1, placed at (94, -159) as
	/// a C1 piece using sprite 4 with no rotation.
	/// </summary>
	private void SetupPiece24()
	{
		float pieceWidth = 94f;
		float pieceHeight = 79.5f;
		for (int i = 0; i < PIECE_ROW; i++)
		{
			for (int j = 0; j < PIECE_COL; j++)
			{
				int index = i * PIECE_COL + j;
				if (!m_setPieces[index])
				{
					PieceType pieceType = s_puzzleData24[index];
					PieceData pieceData = s_pieceData[(int)pieceType];
					GameObject gobj = (GameObject)UnityEngine.Object.Instantiate(m_piecePrefab);
					gobj.transform.parent = m_pieceRoot;
					gobj.transform.localPosition = new Vector3((float)j * pieceWidth, (float)i * (0f - pieceHeight), -1f);
					gobj.transform.localScale = Vector3.one;
					gobj.transform.localRotation = Quaternion.Euler(0f, 0f, pieceData.rot);
					exSprite pieceSprite = gobj.GetComponent<exSprite>();
					pieceSprite.scale = pieceData.scale;
					pieceSprite.SetSprite(pieceSprite.atlas, pieceSprite.atlas.GetIndexByName("puzzle_piece_" + pieceData.no));
					m_pieceList.Add(index, gobj);
				}
			}
		}
	}

	/// <summary>
	/// Picks up to num distinct unset indices at random without repeats, because each pick is
	/// removed from the candidates. Random.Range with ints excludes the upper bound. The result is
	/// empty when every slot is set.
	/// </summary>
	private List<int> GetPiecePlace(int num)
	{
		List<int> result = new List<int>();
		List<int> candidates = new List<int>();
		for (int i = 0; i < m_setPieces.Length; i++)
		{
			if (!m_setPieces[i])
			{
				candidates.Add(i);
			}
		}
		num = Mathf.Min(num, candidates.Count);
		for (int j = 0; j < num; j++)
		{
			int index = UnityEngine.Random.Range(0, candidates.Count);
			result.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return result;
	}

	/// <summary>
	/// Button 0 closes unless blocked, 1 and 20 toggle zoom, 10 and 11 trade exchange pieces, and
	/// 21 puts this picture on the easel, closes the view and saves its thumbnail id.
	/// </summary>
	private void OnPressed(ButtonManager btn)
	{
		switch (btn.ButtonNo)
		{
		case 0:
			if (!m_isBlockClose)
			{
				m_parent.CloseDetailView();
			}
			break;
		case 1:
		case 20:
			if (!m_isScaling)
			{
				m_photoRoot.localPosition = new Vector3(0f, -39f, -10f);
				m_photoRoot.localScale = new Vector3(2.4f, 2.4f, 1f);
				m_completeFrame.scale = FRAME_SCALE;
				m_isScaling = true;
			}
			else
			{
				m_photoRoot.localPosition = m_photoDefaultPos;
				m_photoRoot.localScale = m_photoDefaultScale;
				m_completeFrame.scale = FRAME_DEFAULT_SCALE;
				m_isScaling = false;
			}
			break;
		case 10:
			UseBonusPiece(BONUS_PIECE_USE_COUNT, GameString.GetString("PUZZLE_USE_EXCHANGE_FOR_ONE"));
			break;
		case 11:
			UseBonusPiece(m_useBonusPieceAllCount, GameString.GetString("PUZZLE_USE_EXCHANGE_FOR_ALL"));
			break;
		case 21:
			m_parent.UpdateEaselPicture(m_param.thumbnailID);
			m_parent.CloseDetailView();
			SaveDataManager.UpdatePuzzleID(m_param.thumbnailID);
			SaveDataManager.Save();
			break;
		}
	}

	/// <summary>
	/// Acts only while owned pieces are below divCnt. With enough exchange pieces it asks for
	/// confirmation, then removes the cost and adds cost / 3 puzzle pieces by integer division (12
	/// gives 4), refreshes the counts and calls PutPiece to reveal them. Otherwise it opens the
	/// item-shortage caution dialog.
	/// </summary>
	private void UseBonusPiece(int useBonusPieceCnt, string text)
	{
		if (PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE) >= useBonusPieceCnt && PlayerController.GetItemCount(m_param.pieceID) < m_param.divCnt)
		{
			UIController.OpenYesNoDialog2(text, "つかう", "やめる", delegate
			{
				PlayerController.AddItemCount(ItemList.PUZZLE_EXCHANGE_PIECE, -useBonusPieceCnt);
				PlayerController.AddItemCount(m_param.pieceID, useBonusPieceCnt / BONUS_PIECE_USE_COUNT);
				UpdateBonusPieceCountText();
				SetPieceCount();
				PutPiece();
			}, delegate
			{
			});
		}
		else if (PlayerController.GetItemCount(m_param.pieceID) < m_param.divCnt)
		{
			Dictionary<string, int> param = new Dictionary<string, int>
			{
				{
					"ItemId",
					3248
				},
				{
					"NeedCount",
					PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE) - useBonusPieceCnt
				}
			};
			UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, param, null, delegate
			{
				return default(GameObject);
			});
		}
	}

	/// <summary>
	/// Refreshes both the parent dialog's count and this view's own exchange-piece count.
	/// </summary>
	private void UpdateBonusPieceCountText()
	{
		m_parent.UpdateBonusPieceCount();
		m_bonusPieceCount.SetText(PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE).ToString());
	}
}
