using UnityEngine;

/// <summary>
/// Root of the tutorial steps (TutorialBase derives from it), so the steps name its enums
/// unqualified; from outside they are named as Tutorial.ButtonType and so on.
/// </summary>
public abstract class Tutorial : MonoBehaviour
{
	/// <summary>
	/// チュートリアルをかける、建物のタイプ
	/// </summary>
	public enum BuildingType
	{
		/// <summary>
		/// NONE is 0, so an unset BuildingType is NONE.
		/// </summary>
		NONE,
		FACILITY,
	}

	/// <summary>
	/// チュートリアルをかける、ボタンのタイプ
	/// </summary>
	public enum ButtonType
	{
		NONE,						// 無し

		FACILITY_COOK,				// 施設ウィンドウ内の　作るボタン
		FACILITY_RETURN,			// 施設ウィンドウ内の　戻るボタン
		FACILITY_CLOSE,				// 施設ウィンドウ内の　閉じるボタン
		FACILITY_USE_CLOSE,			// 施設ウィンドウ内の　使うときに出る閉じるボタン
	}

	/// <summary>
	/// チュートリアルをかける、特殊ポップアップのタイプ
	/// </summary>
	public enum PopupType
	{
		/// <summary>
		/// NONE is -1, so default(Tutorial.PopupType) is HARVEST (0), not NONE; EVENT_FACILITY is
		/// 9.
		/// </summary>
		NONE = -1,

		HARVEST,	// 収穫

		FACILITY,
		ANIMAL,
		TREE,
		AX,
		PICKAXE,
		FLOWERBED,

		EXPLORER,

		EVENT_FACILITY,
	}

	/// <summary>
	/// Values run 0 to 18 in listed order. No-image variants keep no fixed offset from their base:
	/// CUSTOMER_PATTERN006_NO_IMG follows its base, while CUSTOMER_CELEB001_NO_IMG comes before it.
	/// </summary>
	public enum SpeechCatType
	{
		/// <summary>
		/// 基本白固定
		/// ワールドに出てる白
		/// WindowSpeechで作成
		/// </summary>
		CAT,

		/// <summary>
		/// 基本白固定　BGとImgが消える版
		/// WindowTutorialVisitManagerで作成
		/// </summary>
		NOBG_CAT,

		/// <summary>
		/// 基本オレンジ固定
		/// オレンジ猫のアカウント
		/// </summary>
		AKINDO,

		/// <summary>
		/// 基本オレンジ固定　BGとImgが消える版
		/// オレンジ猫のアカウント
		/// </summary>
		VISITOR_CAT,
		
		/// <summary>
		/// 基本青固定にしているやつ
		/// BGとImg無しだから顔光ってないけど
		/// 水着猫
		/// </summary>
		SAILOR_CAT,

		/// <summary>
		/// 白ねこ追加　BGとImg有り
		/// 新規技術猫
		/// WindowSpeechで作成
		/// </summary>
		SAILOR_CAT_NO_IMG,

		/// <summary>
		/// 自分でデザインを決められるやつ
		/// </summary>
		FUNASSYI,
		/// <summary>
		/// 自分でデザインを決められるやつ
		/// Gフォースの青
		/// </summary>
		TAILOR,
		/// <summary>
		/// 自分でデザインを決められるやつ
		/// Gフォースの赤
		/// </summary>
		GACHAPIN,
		/// <summary>
		/// 自分でデザインを決められるやつ
		/// Gフォースの緑
		/// </summary>
		MUKKU,

		/// <summary>
		/// 自分でデザインを決められるやつ
		/// ネコヒルズのピンク猫
		/// WindowSpeechで作成
		/// </summary>
		CUSTOMER_PATTERN006,

		/// <summary>
		/// 自分でデザインを決められるやつ
		/// ネコヒルズのピンク猫
		/// 基本固定で、BGとImgが消える版
		/// WindowTutorialVisitManagerで作成
		/// </summary>
		CUSTOMER_PATTERN006_NO_IMG,
		
		/// <summary>
		/// 自分でデザインを決められるやつ
		/// ネコヒルズの白猫
		/// 基本固定で、BGとImgが消える版
		/// WindowTutorialVisitManagerで作成
		/// </summary>
		CUSTOMER_CELEB001_NO_IMG,
		/// <summary>
		/// 自分でデザインを決められるやつ
		/// ネコヒルズの白猫
		/// WindowSpeechで作成
		/// </summary>
		CUSTOMER_CELEB001,

		/// <summary>
		/// 赤猫固定
		/// </summary>
		RED_EPRON_CAT,

		/// <summary>
		/// 基本固定しているやつ
		/// 島守
		/// </summary>
		WORKER,			//ヒビキ猫

		GATENYAN,
		
		/// <summary>
		/// 基本固定して、AccCatに炎デザインを描画しているもの
		/// BGとImgが消える版
		/// </summary>
		TRAVELER,
		/// <summary>
		/// ナメック猫
		/// BGとImgが消える版
		/// </summary>
		NAMEKO,
	}
}
