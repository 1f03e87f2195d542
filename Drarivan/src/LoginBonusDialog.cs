/*
 * Runs a login-bonus dialog: it lays out a sheet of 30 daily stamps, scrolls it to today's stamp,
 * has a cat run there and open a present, then shows a popup with the item's details. StartOpen
 * builds the sheet through SetDialog and SetPresentView, using m_LoginBonusModel.mark as today's
 * 1-based stamp and itemList[mark - 1] as today's item. FinishOpen starts a chain of iTween
 * animations in which each tween's oncomplete calls the next step: MoveCat, then OpenPresent, then
 * ShowPresentDetail. ShowPresentDetail sets m_TouchFlag, and only then does the per-frame Opened
 * run touch, scroll and limit handling. FinishClose resets positions, destroys the cloned stamps,
 * releases the title material and either opens the news dialog or lets the tutorial resume. Item
 * ids of 1000 or more are resolved against the game's item list by ObjectId = id - 1000.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LoginBonusDialog : DialogBase
{
	public enum PageType
	{
		TOP,
		POPUP,
		NONE
	}

	public const string HATENAIMG = "dialog_hatena";
	public const string RUBYIMG = "Item0400";
	public const string EXPIMG = "ExpStar";
	public const string COINIMG = "Item0401";
	public const string AXIMG = "Item0403";
	public const string PICKELIMG = "Item0404";
	public const string CATIMG = "";
	public const string DECOIMG = "";
	public const string CAT_WAIT = "waitflont";
	public const string CAT_RUN = "runFlont";
	public const string CAT_GLAD = "glad";

	private const float SCROLLLIMIT = -7500.0f;
	private const float SHEET1POSITION = 4550.0f;
	private const float SHEET2POSITION = 3500.0f;
	private const float SHEET3POSITION = 2550.0f;

	/// <summary>
	/// Number of stamps on the sheet. SetDialog clones stamps 3 to 30, while SetPresentView looks
	/// up Bonus_1 to Bonus_30 by name, so Bonus_1 and Bonus_2 must already be children of
	/// m_SheetObject.
	/// </summary>
	private const int POINTCOUNT = 30;

	/// <summary>
	/// SetPresentView places the popup item icon at this x when today's count is 0 or 1, and at
	/// ITEM_DOUBLE_X_POS when the count is 2 or more.
	/// </summary>
	private const float ITEM_SINGLE_X_POS = -310.0f;
	private const float ITEM_DOUBLE_X_POS = -340.0f;

	/// <summary>
	/// These values are compared against the raw ids in itemList. Ids outside this list, including
	/// those of 1000 or more, are still cast to ItemType and handled in the default branches.
	/// </summary>
	public enum ItemType
	{
		RUBYID = 1,
		EXPID = 2,
		COINID = 3,
		AXID = 4,
		PICKELID = 5,
		CATID = 6
	}

	public PageType m_PageType = PageType.TOP;	//!< 今回のログインボーナスの種類
	public LoginBonusModel m_LoginBonusModel;	//!< ログインボーナスの情報
	public GameObject m_CatObject;	//!< 猫

	public exAtlas m_MainAtlas;	//!< 画像のアトラス
	public exAtlas m_UIAtlas;	//!< UI用の画像のアトラス
	public GameObject m_SheetObject;	//!< ゲームオブジェクト：シートページ全体
	public GameObject m_Scroller;	//!< ゲームオブジェクト：スクローラー
	public GameObject m_CloseButton;	//!< ゲームオブジェクト：閉じるボタン
	public GameObject m_Cat;	//!< ゲームオブジェクト：猫
	public GameObject m_Star;	//!< ゲームオブジェクト：星
	public Transform m_StarParticle;	//!< 星パーティクル
	public GameObject m_ItemDetailPopup;	//!< ゲームオブジェクト：ポップアップ内のアイテムマスク
	public TextMeshHelper m_StartText;	//!< はじめようのテキスト
	public TextMeshHelper m_StarComment;	//!< 星を押してくださいのテキスト
	public exSprite m_TitleSprite;	//!< タイトルスプライト

	[SerializeField]
	private Material m_TitleMat;

	private bool m_TouchFlag = false;	//!< タッチ処理するかをチェック
	/// <summary>
	/// Holds the last requested cat animation. When it is empty, SetCatAnim falls back to CAT_WAIT.
	/// </summary>
	private string m_CatAnimName = string.Empty;
	private GameObject m_TodayTarget;	//!< 今日のアイテム
	/// <summary>
	/// Holds the stamps cloned in SetDialog so that FinishClose can destroy them.
	/// </summary>
	private List<GameObject> m_InstantiateObjects = new List<GameObject>();	//!< インスタンス化したものを削除する為にリストで保持
	///----------------------------------
	/// Initialize
	///----------------------------------
	protected override void StartOpen()
	{
		// This Retain is paired with the Release in FinishClose.
		TextureManager.Retain(m_TitleMat);//!< 最前面のタイトルに指定したマテリアルをロックする
		// 常に表示されているように誤認させる
		m_TitleSprite.gameObject.SetActive(true);
		m_StartText.SetTextByKeyString("LOGINBONUS_START", true);
		m_StarComment.SetTextByKeyString("LOGINBONUS_COMMENT", true);
		m_CloseButton.SetActive(false);

		m_Scroller.SetActive(false);
		SetLimit(SCROLLLIMIT);

		// SetDialog must run here, before FinishOpen, because StartLoginAnimation reads
		// m_TodayTarget, which SetDialog assigns.
		SetDialog();
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.DailyBonus);

		if (Property.LanguageIndex != Property.LANGUAGES.JP) {
			// タイトルを差し替える
			m_TitleSprite.SetSprite( m_UIAtlas, m_UIAtlas.GetIndexByName( "bonus_logo_en" ), true );
		}
	}

	protected override void Open()
	{

	}

	protected override void FinishOpen()
	{
		StartLoginAnimation();
	}

	protected override void Opened()
	{
		// Stays false while the sheet and cat are driven by iTween. It becomes true only at the
		// end of the opening chain, in ShowPresentDetail.
		if (m_TouchFlag)
		{
			CheckTouch();
			UpdateReverb();
			OverLimitCheck();
		}
		// Called with no name, so the current cat animation restarts only after it has stopped
		// playing.
		SetCatAnim ();

		// The particle x moves at 1/16 of the sheet's speed, in the opposite direction. For
		// example, a sheet x of -3200 gives 450 + 200 = 650.
		m_StarParticle.transform.localPosition = new Vector3(450.0f - (m_SheetObject.transform.localPosition.x / 16.0f), 0, -1.5f);
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{

	}

	protected override void FinishClose()
	{
		ItemType type = (ItemType)m_LoginBonusModel.itemList[m_LoginBonusModel.mark - 1].id;
		int count = m_LoginBonusModel.itemList[m_LoginBonusModel.mark - 1].count;

		//! ログインボーナスを閉じた後、まだ新着情報を見てないならば新着情報を見させる
		if (m_LoginBonusModel.latestNewsId > PlayerController.GetLatestNewsId() && PlayerController.GetLevel() > 1)
		{
			Invoke("OpenNewsDialog", 0.1f);
		}
		else
		{
			//! チュートリアルを開始させる
			TutorialLine.StopTutorialByNews = false;
		}

		m_TouchFlag = false;

		m_CatAnimName = string.Empty;
		// Returns the sheet to x 0 so that the next StartLoginAnimation's relative move lands on
		// the right stamp. The popup is set back to scale zero, which ClosePresentDetail checks.
		m_SheetObject.transform.localPosition = Vector3.zero;
		m_ItemDetailPopup.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		
		foreach (GameObject go in m_InstantiateObjects)
		{
			UnityEngine.Object.Destroy(go);
		}

		TutorialLine.StopTutorial = false;

		WebRequest.sInstance.SendSeedCounts();

		m_TitleSprite.gameObject.SetActive(false);
		TextureManager.Release(m_TitleMat);

		gameObject.SetActive(false);
	}

	/// <summary>
	/// まだ見てない新着情報があるか
	/// </summary>
	bool HasCurrentNewsRead
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// 新着情報ダイアログを開く
	/// </summary>
	void OpenNewsDialog()
	{
		WebRequest.sInstance.OpenNewsDialogCoroutine(m_LoginBonusModel.latestNewsId);
	}
	
	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Buttons are told apart by their GameObject name.
		switch( iButton.name )
		{
		case "BackButton":
			BackButtonLogic();
			break;

		case "CloseButton":
			UIController.CloseDialog( base.name );
			break;

		// Tapping the star closes the item detail popup.
		case "Star":
			ClosePresentDetail();
			break;
		}
	}

	/// <summary>
	/// ダイアログの表示をセットする
	/// </summary>
	private void SetDialog()
	{
		GameObject sheetBase1 = m_SheetObject.transform.FindChild("Base1").gameObject;
		GameObject sheetBase2 = m_SheetObject.transform.FindChild("Base2").gameObject;

		// Odd i clones Base1 at y -120 and even i clones Base2 at y -50, with x = i * 280. For
		// example, i = 3 gives (840, -120) and i = 30 gives (8400, -50). The last stamp hides its
		// border.
		for (int i = 3; i <= POINTCOUNT; i++)
		{
			bool isChangeBase = i % 2 != 0;
			GameObject sheetBase = (!isChangeBase) ? sheetBase2 : sheetBase1 ;
			GameObject mark = Instantiate(sheetBase);
			mark.SetActive(true);
			mark.name = "Bonus_" + i;
			mark.transform.parent = m_SheetObject.transform;
			mark.transform.localPosition = new Vector3(i * 280.0f, (!isChangeBase) ? -50.0f : -120.0f, -1.0f);
			mark.transform.localScale = Vector3.one;
			mark.transform.FindChild("Number").GetComponent<TextMeshHelper>().SetText(i + "");	
			if (i == POINTCOUNT)
			{
				mark.transform.FindChild("border").gameObject.SetActive(false);
			}
			m_InstantiateObjects.Add(mark);
		}

		// Today's stamp is found by name, so mark must lie between 1 and POINTCOUNT.
		m_TodayTarget = m_SheetObject.transform.FindChild("Bonus_" + m_LoginBonusModel.mark).gameObject;

		//!< 猫をアニメーションで動かす用
		Vector3 offsetPos = m_SheetObject.transform.FindChild("Bonus_" + (m_LoginBonusModel.mark - 1)).localPosition;
		m_Cat.transform.localPosition = offsetPos + (new Vector3(0.0f, -70.0f, -4.0f));

		SetPresentView();
	}

	/// <summary>
	/// プレゼントの表示をセットする
	/// </summary>
	private void SetPresentView()
	{
		var marks = m_SheetObject.GetComponentsInChildren<Transform>().Where(c => c.name.Contains("Bonus_"));
		// Each stamp takes one of three states by comparing its index with mark. Past stamps show
		// an opened present and no item. Today's stamp hides its item at scale zero, ready to pop
		// out, and fills in the popup. Future stamps show a bobbing preview of their item.
		for (int indexMark = 1; indexMark <= POINTCOUNT; indexMark++)
		{
			Transform parentMark = m_SheetObject.transform.FindChild("Bonus_" + indexMark);

			//! 受け取ってる場合
			if (indexMark < m_LoginBonusModel.mark)
			{
				foreach (Transform child in parentMark)
				{
					switch (child.name)
					{
					case "GetItem":
						child.gameObject.SetActive(false);
						break;

					case "Present":
						//! 開けてる状態に
						child.localPosition = new Vector3(20.0f, -30.0f, -1.0f);
						Transform futa = child.FindChild("Futa");
						futa.localPosition = new Vector3(-50.0f, -50.0f, -0.1f);
						futa.localEulerAngles = new Vector3(0.0f, 0.0f, 20.0f);
						break;

					default:
						break;
					}
				}
			}
			//! これから受け取る場合
			else if (indexMark == m_LoginBonusModel.mark)
			{
				ItemType type = (ItemType)m_LoginBonusModel.itemList[indexMark - 1].id;

				//! 開封
				foreach (Transform child in parentMark)
				{
					switch (child.name)
					{
					case "GetItem":
						SetPresentSprite(child.GetComponent<ItemIconSprite>(), type);
						// Scale zero keeps the item hidden until OpenPresent scales it to one.
						child.localScale = Vector3.zero;
						child.gameObject.SetActive(true);
						int count = m_LoginBonusModel.itemList[indexMark - 1].count;
						SetItemCountText(type, count, child.FindChild("ItemCount").GetComponent<TextMeshHelper>());
						child.FindChild("BackLight").gameObject.SetActive(true);
						break;

					case "Present":
						child.localPosition = new Vector3(0.0f, -30.0f, -1.0f);
						Transform futa = child.FindChild("Futa");
						futa.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
						futa.localEulerAngles = Vector3.zero;
						break;

					default:
						break;
					}
				}

				//! 中央ポップアップ
				foreach (Transform child in m_ItemDetailPopup.transform)
				{
					switch (child.name)
					{
					case "Item":
						child.GetComponent<exSprite>().color = Color.white;

						// Any pending icon load is cancelled before the popup icon is set to
						// today's item.
						child.GetComponent<exSprite>().CancelLoad();

						child.GetComponent<ItemIconSprite>().SetSprite2(GetItemName(type));
						int count = m_LoginBonusModel.itemList[indexMark - 1].count;
						float posX = (count <= 1) ? ITEM_SINGLE_X_POS : ITEM_DOUBLE_X_POS;
						child.localPosition = new Vector3(posX, 170.0f, -1.0f);
						SetItemCountText(type, count, child.FindChild("ItemCount").GetComponent<TextMeshHelper>());
						// The ItemList value's name is used as the localisation key for the item
						// name.
						child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(GetItemName(type).ToString(), true);
						break;

					default:
						break;
					}
				}
			}
			//! 受け取ってない場合
			else
			{
				foreach (Transform child in parentMark)
				{
					switch (child.name)
					{
					case "GetItem":
						ItemType type = (ItemType)m_LoginBonusModel.itemList[indexMark - 1].id;
						ItemIconSprite sprite = child.GetComponent<ItemIconSprite>();

						if( sprite != null )
						{
							sprite.InitColor();
						}

						SetPresentSprite(sprite, type);
						int count = m_LoginBonusModel.itemList[indexMark - 1].count;
						SetItemCountText(type, count, child.FindChild("ItemCount").GetComponent<TextMeshHelper>());
						child.FindChild("BackLight").gameObject.SetActive(false);
						child.gameObject.SetActive(true);
						// A random delay of 0 to 1 second keeps the future items from bobbing in
						// step. Each item moves 10 units up and back over 2 seconds, in a loop.
						float r = UnityEngine.Random.value;
						iTween.MoveBy(child.gameObject, iTween.Hash("y", 10.0f, "time", 2.0f, "delay", r, "easetype", "easeInOutQuad", "looptype", "pingpong"));
						break;

					case "Present":
						child.localPosition = new Vector3(0.0f, -30.0f, -1.0f);
						Transform futa = child.FindChild("Futa");
						futa.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
						futa.localEulerAngles = Vector3.zero;
						break;

					default:
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// アイテムの個数設定
	/// </summary>
	private void SetItemCountText(ItemType item, int count, TextMeshHelper text)
	{
		// Coin and ruby always show their amount through Util.Number2StringComma, even when it is
		// 1. Other items show "x3" for a count of 3, and empty text for a count of 1 or less.
		if (item == ItemType.COINID || item == ItemType.RUBYID)
		{
			text.SetText(Util.Number2StringComma(count));
		}
		else if (count > 1)
		{
			text.SetText("x" + count);
		}
		else
		{
			text.SetText(string.Empty);
		}
	}
	
	
	
	/// <summary>
	/// 戻るボタンを押した時の処理
	/// </summary>
	private void BackButtonLogic()
	{		
	}

	/// <summary>
	/// プレゼントの見た目を作る
	/// </summary>
	private void SetPresentSprite(ItemIconSprite sprite, ItemType itemType)
	{
		// Each type gets its own display size. For ids of 1000 or more, for example 1025, the list
		// is searched for ObjectId 25 and each match sets the sprite at 180x180, so the last match
		// is the one shown. EXPID and CATID leave the sprite as it was.
		switch (itemType)
		{
		case ItemType.RUBYID:
			sprite.SetSprite2(ItemList.RUBY, new Vector2(90, 90));
			break;
		case ItemType.COINID:
			sprite.SetSprite2(ItemList.COIN, new Vector2(100, 100));
			break;
		case ItemType.AXID:
			sprite.SetSprite2(ItemList.AX, new Vector2(150, 150));
			break;
		case ItemType.PICKELID:
			sprite.SetSprite2(ItemList.PICKAX, new Vector2(150, 150));
			break;

		default:

			ItemListParam param = GameController.sInstance.m_ItemList;
			if((int)itemType >= 1000)
			{
				int itemId = (int)itemType - 1000;

				foreach (var r in param.Param.Where(c => c.ObjectId == itemId))
				{
					sprite.SetSprite2(r.ObjectName, new Vector2(180, 180));
				}
			}
			break;
		}
	}

	/// <summary>
	/// Returns the atlas index for the item's image, and -1 when the type matches no case. For
	/// example, id 1012 looks up "Item12".
	/// </summary>
	private int GetSpriteIndex(ItemType itemType)
	{
		switch (itemType)
		{
			case ItemType.RUBYID:
				return m_MainAtlas.GetIndexByName(RUBYIMG);

			case ItemType.COINID:
				return m_MainAtlas.GetIndexByName(COINIMG);

			case ItemType.AXID:
				return m_MainAtlas.GetIndexByName(AXIMG);

			case ItemType.PICKELID:
				return m_MainAtlas.GetIndexByName(PICKELIMG);

			default:
				if ((int)itemType >= 1000)
				{
					int itemId = (int)itemType - 1000;

					return m_MainAtlas.GetIndexByName("Item" + itemId);
				}
				break;
		}

		return -1;
	}

	/// <summary>
	/// Returns the ObjectName of the first list entry whose ObjectId equals id - 1000, and
	/// ItemList.NONE when there is no match or the type is not handled.
	/// </summary>
	private ItemList GetItemName(ItemType itemType)
	{

		switch (itemType)
		{
		case ItemType.RUBYID:
			return ItemList.RUBY;
		case ItemType.COINID:
			return ItemList.COIN;
		case ItemType.AXID:
			return ItemList.AX;
		case ItemType.PICKELID:
			return ItemList.PICKAX;

		default:
			if ((int)itemType >= 1000)
			{
				int itemId = (int)itemType - 1000;

				foreach (var c in GameController.sInstance.m_ItemList.Param.Where(c => c.ObjectId == itemId).Select(c=>c.ObjectName)){
					return c;
				}
			}
			break;
		}

		return ItemList.NONE;
	}
	
	/// <summary>
	/// 猫を生成
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="parent"></param>
	private void CreateCat(Vector3 pos, Transform parent)
	{
		// Clones m_CatObject and puts it under the given parent at the given local position.
		GameObject cat = Instantiate(m_CatObject);
		cat.transform.parent = parent;
		cat.transform.localPosition = pos;
	}
	
	
	/// <summary>
	/// スタートアニメーションを開始する
	/// </summary>
	private void StartLoginAnimation()
	{
		//! 今日のログインスタンプまで動かす
		float moveAmount = -m_TodayTarget.transform.localPosition.x + 280.0f;

		//! シートのアニメーション
		iTween.MoveBy(m_SheetObject, iTween.Hash("x", moveAmount, "time", 1.0f, "easetype", "easeInOutQuart", "oncomplete", "MoveCat", "oncompletetarget", gameObject));


		//! 他の項目のアニメーションは今日くるところについたら開始する
	}
	
	private void MoveCat()
	{
		SetCatAnim(CAT_RUN);
		//! 猫のアニメーション
		Vector3 offsetPos = m_TodayTarget.transform.position + (new Vector3(-80.0f, -70.0f, -5.0f));
		iTween.MoveTo(m_Cat, iTween.Hash("position", offsetPos, "time", 1.0f, "easetype", "linear", "oncomplete", "OpenPresent", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// プレゼント開封アニメーション
	/// </summary>
	private void OpenPresent()
	{
		SetCatAnim(CAT_WAIT);
		// Delays add up in sequence: the shake runs from 0 to 0.5 s, the squash from 0.5 to 0.8 s
		// and the restore from 0.8 to 1.0 s. The lid starts 0.1 s early, at 0.9 s, and the item
		// rises from 1.0 to 1.3 s.
		float delay = 0.0f;
		float time = 0.0f;

		//! プレゼントが震える
		time = 0.5f;
		iTween.ShakePosition(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("amount", new Vector3(10.0f, 10.0f, 0.0f), "time", time, "delay", delay));
		delay += time;

		//! プレゼントが伸縮する
		time = 0.3f;
		iTween.ScaleTo(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("x", 1.5f, "y", 0.5f, "time", time, "delay", delay));
		delay += time;

		time = 0.2f;
		iTween.ScaleTo(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", time, "delay", delay));
		delay += time;

		//! 蓋が開く
		Vector3 firstPosition = m_TodayTarget.transform.FindChild("Present/Futa").position;
		Vector3[] path = new Vector3[2];
		path[0] = new Vector3(firstPosition.x - 20.0f, firstPosition.y + 80.0f, firstPosition.z);
		path[1] = new Vector3(firstPosition.x - 40.0f, firstPosition.y - 50.0f, firstPosition.z);
		time = 0.3f;
		iTween.MoveTo(m_TodayTarget.transform.FindChild("Present/Futa").gameObject, iTween.Hash("path", path, "time", time, "delay", (delay - 0.1f), "easetype", "linear"));
		iTween.RotateTo(m_TodayTarget.transform.FindChild("Present/Futa").gameObject, iTween.Hash("z", 15.0f, "time", time, "delay", (delay - 0.1f),"easetype", "linear"));

		//! アイテムが飛び出してくる
		GameObject item = m_TodayTarget.transform.FindChild("GetItem").gameObject;
		Vector3[] path2 = new Vector3[2];
		// The item travels from 100 units below its rest point up to that point while scaling from
		// zero to one. Completing the scale calls ShowPresentDetail.
		path2[0] = item.transform.position + new Vector3(0.0f, -100.0f, 0.0f);
		path2[1] = item.transform.position;
		iTween.MoveTo(item, iTween.Hash("path", path2, "time", time, "delay", delay, "easetype", "linear"));
		iTween.ScaleTo(item, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", "linear", "oncomplete", "ShowPresentDetail", "oncompletetarget", gameObject));
		delay += time;
	}
	
	/// <summary>
	/// プレゼントの詳細表示
	/// </summary>
	private void ShowPresentDetail()
	{
		SetCatAnim(CAT_GLAD);
		//! 星の動きを有効に
		m_TouchFlag = true;
		m_Star.GetComponent<exSpriteAnimation>().Play("StarAnime");
		m_Star.GetComponent<Star>().EnabledTap = true;

		m_ItemDetailPopup.GetComponent<Animation>().Play("OpenDialog");
		m_CloseButton.SetActive(true);

		iTween.MoveBy(m_ItemDetailPopup, iTween.Hash("y", 10.0f, "time", 2.0f, "easetype", "easeInOutQuad", "looptype", "pingpong"));
	}
	
	/// <summary>
	/// プレゼント詳細を閉じる
	/// </summary>
	private void ClosePresentDetail()
	{
		// The popup closes only once it is fully open at scale exactly one. Taps during its
		// opening animation, or after the reset in FinishClose, do nothing.
		if(Vector3.Distance(m_ItemDetailPopup.transform.localScale, Vector3.one) == 0.0f)
		{
			m_ItemDetailPopup.GetComponent<Animation>().Play("CloseDialog");
		}
		
	}

	/// <summary>
	/// Passing a name stores it and plays it. Passing nothing replays the stored name only if it
	/// has stopped, and defaults to CAT_WAIT when no name is stored yet.
	/// </summary>
	private void SetCatAnim( string animName="" )
	{
		exSpriteAnimation anim = m_Cat.GetComponent<exSpriteAnimation>();
		if (animName != string.Empty)
		{
			m_CatAnimName = animName;
		}
		else
		{
			if( anim.IsPlaying( m_CatAnimName ) )
				return;
			else if( m_CatAnimName == string.Empty ) m_CatAnimName = CAT_WAIT;
		}
		anim.Play(m_CatAnimName);
	}

	/// <summary>
	/// Grants today's item, read from the same itemList[mark - 1] entry that the sheet displays.
	/// </summary>
	public void SetLoginBonusItem()
	{
		ItemType type = (ItemType)m_LoginBonusModel.itemList[m_LoginBonusModel.mark - 1].id;
		int count = m_LoginBonusModel.itemList[m_LoginBonusModel.mark - 1].count;
		
		switch (type)
		{
		case ItemType.RUBYID:
			break;

		case ItemType.COINID:
			PlayerController.AddMoney(count, false, "SetLoginBonusItem");
			break;

		case ItemType.AXID:
			PlayerController.AddItemCount(ItemList.AX, count);
			break;

		case ItemType.PICKELID:
			PlayerController.AddItemCount(ItemList.PICKAX, count);
			break;
		default:

			if((int)type >= 1000)
			{
				int itemId = (int)type - 1000;

				// Only the first matching ObjectName is granted, because the break leaves the
				// loop. It is added one at a time, count times.
				foreach (var c in GameController.sInstance.m_ItemList.Param.Where(c => c.ObjectId == itemId).Select(c=>c.ObjectName)){
					for (int i=0; i<count; i++)
						PlayerController.AddBoxItemList (c, 1);
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Reports false to the base dialog for this dialog.
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
