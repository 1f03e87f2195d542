/*
 * Runs a character's visit to the accessory shop building as a coroutine state. The constructor
 * starts loading the character's accessories. Routine places the character at the work point,
 * closes the door and loops the wait animation until the name plate and shop dialog are gone. It
 * polls the accessory manager each frame until loading finishes or fails and reveals the
 * accessories. The character then walks out through the threshold and entry points and plays a
 * special motion taken from its accessories, or a glad reaction.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// アクセサリ販売所での状態
/// </summary>
public class CharacterState_AccessoryShop : CharacterStateBase
{
	AmuseBuildingManager m_Amuse;
	Transform m_AmuseTransform;
	ObjectManager m_ObjManager;
	Vector3 m_EntryPoint;
	Vector3 m_ThreshouldPoint;
	Vector3 m_WorkPoint;
	readonly Vector3 facilityOffset = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="anime">Anime.</param>
	/// <param name="param">GameObject型のアミューズ</param>
	/// <param name="resume">If set to <c>true</c> resume.</param>
	public CharacterState_AccessoryShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.AccessoryShop, CharacterStateType.Work)
	{
		// アクセサリのロード開始
		if (chara != null)
		{
			if (chara.m_AccessoryManager != null)
			{
				// 全てのアクセサリロード
				chara.m_AccessoryManager.ReqLoad(AccessoryPart.NONE);
			}
		}
	}
	Vector3 _GetFacilityPosition()
	{
		// Amuseの位置＋調整オフセット
		return m_AmuseTransform.localPosition + facilityOffset;
	}

	Vector3 _GetWorkPosition()
	{
		// Amuseの位置＋調整オフセット
		Vector3 basePosition = m_AmuseTransform.localPosition;
		// Unlike the points in Routine, this scales the work marker's offset by the building's
		// scale; facilityOffset is zero and adds nothing.
		return basePosition + Vector3.Scale(m_AmuseTransform.localScale, m_Amuse.m_WorkPoint.localPosition) + facilityOffset;
	}

	/// <summary>
	/// Routine．
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="resumed">If set to <c>true</c> resumed.</param>
	public override IEnumerator Routine(object param, bool resumed)
	{
		// パラメータはGameObject型のアミューズ
		GameObject amuse = (GameObject)param;
		// param must be the building GameObject carrying AmuseBuildingManager and ObjectManager;
		// the cast throws for any other type.
		m_Amuse = amuse.GetComponent<AmuseBuildingManager>();

		// シセツの中に入る
		m_AmuseTransform = m_Amuse.transform;

		// BuildingのObjectManagerを取得
		m_ObjManager = amuse.GetComponent<ObjectManager>();

		// 座標計算
		Vector3 basePosition = m_Amuse.transform.localPosition;
		// Each point is the building position plus the marker's local offset, unscaled.
		m_EntryPoint = basePosition + m_Amuse.m_EntryPoint.localPosition;
		m_ThreshouldPoint = basePosition + m_Amuse.m_ThreshouldPoint.localPosition;
		m_WorkPoint = basePosition + m_Amuse.m_WorkPoint.localPosition;

		// 作業位置に配置
		SetPosition(m_WorkPoint);

		yield return null;

		// ドアを閉める
		m_Amuse.CloseDoor();

		PlayLoop(CharaAnime.Wait);

		//　NamePlateが閉じるのを待つ
		while (UIController.sInstance.NamePlate.gameObject.activeSelf)
			yield return null;

		// ダイアログが開いている間は待つ
		var dialogAccessoryShop = UIController.GetDialog<AccessoryShopDialog>("DialogAccessoryShop");
		// Waits while this dialog is open or any dialog is showing, checking once per frame.
		while (Singleton<DialogManager>.I.HasOpenedDialog(dialogAccessoryShop) || Singleton<DialogManager>.I.IsShowingDialog())
			yield return null;

		// アクセサリのロード完了しているかどうか
		while (true)
		{
			// アクセサリのコンポーネントがあるかどうか
			var accessoryManager = character.m_AccessoryManager;
			if (accessoryManager != null)
			{
				// ロード完了到達したのでビジブル表示する
				bool failed = false;
				// Leaves the loop on completion after making the accessories visible, on failure,
				// or when the character has no accessory manager.
				if (accessoryManager.IsLoadComplete(out failed, AccessoryPart.NONE))
				{
					accessoryManager.ReqVisible();
					break;
				}
				else
				{
					// ロード失敗した場合は抜ける
					if (failed)
					{
						break;
					}
				}
			}
			else
			{
				// アクセサリコンポーネントが無ければ抜ける
				break;
			}

			yield return null;
		}

		// ドアを開ける
		m_Amuse.OpenDoor();

		// シセツから出る
		GotoRunningLinerNoNormalize(m_ThreshouldPoint, false, 1.0f, false);

		yield return null;

		GotoRunningLinerNoNormalize(m_EntryPoint, false, 1.0f, false);

		yield return null;

		// ドアを閉める
		m_Amuse.CloseDoor();

		if (character.m_AccessoryManager.HasSpecialMotion())
		{
			var specialMotions = character.m_AccessoryManager.GetSpecialMotions();
			// Random.Range with ints excludes the upper bound, so the picked index is always in
			// range, and Random.Range(2, 3) below always gives 2.
			var targetMotion = specialMotions[Random.Range(0, specialMotions.Count)];

			if (targetMotion.SpecialMotion == CharaAnime.CatPlay)
			{
				PlaySleep(targetMotion.SpecialMotion, Random.Range(2, 3));
			}
			else {
				if (targetMotion.SpecialMotion == CharaAnime.RainCoat)
				{
					// Tool colors are set before the animation starts so the outfit uses the
					// accessory's chosen color.
					animeManager.SetToolColor(CharaAnime.RainCoat, "RAINCOAT0", targetMotion.SpecialMotionColor);
				}
				else if (targetMotion.SpecialMotion == CharaAnime.YukataFireWork || targetMotion.SpecialMotion == CharaAnime.YukataGoldFish)
				{
					animeManager.SetToolColor(targetMotion.SpecialMotion, "YUKATA_FAN_COLOR", targetMotion.SpecialMotionColor);
				}
				PlayAnimeAsync(targetMotion.SpecialMotion, false);
			}
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
	}

	//ターンしているかどうか
	bool _IsTurned()
	{
		return m_ObjManager.HasTurned;
	}
    
	//ターンしている場合はxをーに変換する
	Vector3 RevisionTurn(Vector3 p)
	{
		if (_IsTurned())
		{
			// Negates x when the building's ObjectManager reports it turned: (4, 1, 0) becomes
			// (-4, 1, 0).
			p.x = -p.x;
		}
		return p;
	}
}
