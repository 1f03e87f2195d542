/// <summary>
/// Most values are implicit and sequential. Inserting an entry shifts every later value up to the
/// next explicit anchor (148, 95000, 100000, 200000), so add new entries only right before an
/// anchor.
/// </summary>
public enum CharaAnime
{
	None = 0,
	Wait,
	Walk,
	Run,
	Tumble,
	Tumble1,
	Tumble2,
	SleepBegin,
	SleepEnd,
	SleepChairBegin,
	SleepChairEnd,
	Sleeping,
	FarmCare,
	Watering,
	WateringLong,
	WateringRepeat,
	Pickaxe,
	Kuwa,
	Hammer,
	Food,
	Chop,
	Glad,
	GladMute,
	Angry,
	Surprise,
	Jump1,
	Jump2,
	Jump3,
	Sitdown,
	Situp,
	Sit,
	Dive,
	Smoked,
	FishingStart,
	FishingWait,
	Fishing,
	Crouch,
	SleepingOpenEye,
	FishingFailed,
	FishingSuccess,
	FishingSuccessWait,
	FishingCatch,
	FishingCatch2,
	FishingCatching,
	Drum,
	DrumNoTool,
	RepairRod,
	FishWait,
	Heartbroken,
	HalfSitting,
	Turn,
	Sitdown2,
	Situp2,
	Sit2,
	GladMute2,
	Gathering,
	GatheringFast,
	HammerNoTool,
	HeartbrokenWalk,
	Kine,
	Kone,
	FastDrumNoTool,
	FastTurn,
	Touch, //　ふれあい動作
	Dance,
	FastDance,
	Sing,
	Piano,
	Heartbroken2,
	DrumSet_HH,
	DrumSet_HHSN,
	DrumSet_Move,
	DrumSet_Fill,
	DrumSet_Flam,
	SurpriseMute,
	DrumSet_Pause,
	SitFront,
	SitBack,
	SitSide,
	Sit3,
	HalloweenPan,
	PickaxeNoSE,
	SitSide_ShakeHand,
	SitSide_WithoutTail,
	SitSide_ShakeHandWithoutTail,
	Tamaire,
	GladPose,
	SwingDownArms,
	KeepSwingUpArms,
	ShortAngry,
	TeaPourBegin,
	TeaPourMiddle,
	TeaPourEnd,
	SigPose,
	SigPoseReserve,
	SitShake,
	Paint,
	EatBegin,
	EatMiddle,
	EatEnd,
	EatWait,	//　【NEW】halloween時に食べている最中の表示
	BackFlip,
	EatFood,
	EatFoodWait,
	Ride,
	RingBell,
	Lay,
	SwingWoodenHammerBegin,
	SwingWoodenHammer,
	SwingWoodenHammerAct,
	Rickshaw,
	Standby_Rickshaw,
	LieProne,
	Pickup,
	Put,
	SkiTurnLeft,
	SkiTurnRight,
	SkiJump,
	CrawlFront,
	CrawlBack,
	TumbleNow,
	SkiLeft,
	SkiRight,
	RopeClimbing,
	TruckThrow,
	TruckBegin,
	TruckEnd,
	JumpWithScoop1,
	JumpWithScoop2,
	JumpWithScoop3,
	ReflectionWaitFront, //リフレクション関連
	ReflectionWaitBack,
	ReflectionWalkFront,
	ReflectionWalkBack,
	ReflectionGlad,
	ReflectionCrouch,
	ReflectionSleepBegin,
	ReflectionSleepEnd,
	ReflectionSleeping,
	ReflectionSigPose,
	ReflectionSigPoseReserve,
	ReflectionJumpFront1,
	ReflectionJumpBack1,
	ReflectionJumpFront2,
	ReflectionJumpBack2,
	ReflectionJumpFront3,
	ReflectionJumpBack3,
	/// <summary>
	/// ReflectionHalfSittingBack evaluates to 147, so the explicit 148 below follows on without a
	/// gap or overlap.
	/// </summary>
	ReflectionHalfSittingBack,
	/// <summary>
	/// Fixed at 148. Entries before this must not grow past 147 or values would collide.
	/// </summary>
	FunassyiJumpNyanko = 148, // ふなっしー
	FunassyiPoseNyanko,
	FunassyiHeadBangingNyanko,
	FunassyiJumpNyankoSequence, // ジャンプ→ポーズのSequenceアニメ

	/// <summary>
	/// BrideBow is 152 and each following entry counts up from there. This run must stay below
	/// 95000.
	/// </summary>
	BrideBow,
	CatPlay,
	RainCoat,

	Orihiko,

	ShopStop,

	GachaMukPose,
	GachaMukCossack,
	GachaMukHandclap,

	Balloon, // 風船を膨らませる動作

	HipDance,

	SwimStart,
	SwimLoop, // ループ
	SwimEnd,

	LegSwing, // 足ぶらぶら

	Splash,
	SplashScared, // ビビリ
	SplashEnd,

	SplashBegin,
	SplashMiddle,
	SplashScaredBegin,
	SplashScaredMiddle,

	Hula, // フラダンス

	RollerCoasterBegin,
	RollerCoasterMiddle,
	RollerCoasterEnd,
	RollerCoasterScaredBegin, // ビビリ
	RollerCoasterScaredMiddle,
	RollerCoasterScaredEnd,

	YukataGoldFish,
	YukataFireWork,

	Lottery, // 福引動作

	Mikoshi, // 神輿動作

	Scooping, // スッコープ動作
	
	MikoshiBegin, // 神輿移動動作
	MikoshiEnd,

	DestroyNoTool,

	Witch,	//ハロウィン動作
	BBQPotate,	//じゃがバター動作

	CycleBegin, // 自転車
	CycleMove,

	JumpThrough, // 傘ジャンプ

	EatBackBegin, // じゃがバター→焼きマシュマロ
	EatBackMiddle,
	EatBackEnd,

	CustomerEatMiddle, // マラソン参加者のバターを食べる動作

	PaintNonBlush, // 絵画増築、頬紅なしバージョン

	Battledore, // 羽根突き

	StrikeWithHammer,

	PairDance,

	SitShakeBack, // 椅子座り握手

	GiveBamboo, // 竹を持ってくる
	GiveBambooWait,

	HalfSittingStrokeBack, //  背中撫でで安らぎモード

	RopeHangOnFront,	// 窓、ロープを持ってカメラの方を向く
	RopeHangOnBack,	// 窓、ロープを持ってエリアの方を向く

	StarCake_Front_00,		// スペ２　ケーキ生成中：正面
	StarCake_Front_01,		// スペ２　ケーキ生成後僅か：正面
	StarCake_Front_02,		// スペ２　ケーキ火の輪くぐり：正面
	StarCake_Front_03,		// スペ２　ケーキ完成：正面
	StarCake_Front_05,		// スペ２　ケーキ完成時の咀嚼：正面
	StarCake_Back_00,		// スペ２　ケーキ生成中：背面
	StarCake_Back_01,		// スペ２　ケーキ生成後僅か：背面
	StarCake_Back_02,		// スペ２　ケーキ火の輪くぐり：背面
	StarCake_Back_03,		// スペ２　ケーキ完成：背面
	StarCake_Low_Front_00,	// スペ２　低　生成中：正面
	StarCake_Low_Front_01,	// スペ２　低　生成後僅かwait：正面
	StarCake_Low_Front_02,	// スペ２　低・中　成功演出：正面
	StarCake_Low_Back_00,	// スペ２　低　生成中：背面
	StarCake_Low_Back_01,	// スペ２　低　生成後僅かwait：背面
	StarCake_Low_Back_02,	// スペ２　低・中　成功演出：背面
	
	SitWithFloat,			// 柿と座る (浮き輪)
	SitWithBall,			// 柿と座る (水球)
	
	HandFireWork_PrePare,	// 花火持ち事前準備
	HandFireWork_Active,	// 花火持ち

	HammerThrow_Front_Turn, // ハンマー投げ回転動作   正面   => 見せつけ(イベント)
	Torch,					// 松明持ち動作
	HammerThrow_Back_Turn,  // ハンマー投げ回転動作   背面   => 動作のみ
	HammerThrow_Front_Turn_Fast, // ハンマー投げ回転動作  正面 高速 => 投げ(イベント)
	HammerThrow_Back_Turn_Fast,  // ハンマー投げ回転動作  背面 高速 => 動作のみ

	TontonFront,			// とんとん相撲 正面
	TontonBack,				// とんとん相撲 背面
	Trumpet,				// トランペット　吹く動作
	SumouReferee,			// 相撲審判　講演中待機
	SumouRefereeFast,		// 相撲審判　相撲終了
	HotWaterItaFront,	// 銭湯　板を乗せる
	HotWaterItaBack,
	ToyWorkShopFront,	// どこでもおもちゃ屋 釘打ち

	BambooBack_NoTool,	// 竹持ち　工具無し
	BellHammer,		// 鐘ハンマー
	SuiteStick,		// スイカ棒

	Jyareru,	// ジャレつく (むん撫で後
	PastelBubble,	// びっくりシャボン 目をつぶってふうっと吹く  NORMAL
	JyareruLoop,	// ジャレつく ループ
	JyareruLoopWait,	// ジャレつく ループ

	StackFront, // 積み重ねよう(ぼく積み木)

	PauseSuccess,	// ドラムセットのミスしないゲームの最速成功

	DrumsetPauseNoTool,	// スペシャルイベント29 ぶっつけドラム工具無し
	PianoPause,	// スペシャルイベント30 ドレミファソラして

	PutTop, // もぎたて商店 収穫したゴルプランを上に向けて持っている。

	PetalFront, // 花びら埋めランド お花を飾る動作

	EatFoodFast,
	EatFoodFastWait,

	CinderellaDance, // マジック☆ドレスッ

	AquaStage_RingStart, // 水上ショー：輪っか持つ
	AquaStage_RingWait, // 水上ショー：輪っか持ち待機
	
	BBQGrill_NoSpit,	// じゃがバター：棒無しver.
	BBQGrill_NoSpitWait,	// じゃがバター：棒無しver. 結果待ち
	
	Hungry,		// 花びらアトラクション用バッドモーション  NYANKO以外は突進表達無し

	SlideFront,	// スライダー　正面
	SlideBack,	// スライダー　背面

	Worship,	// おとりけんグラン合格時
	// 飾りが使う動作
	FrontWait, Back_Wait, ScaleLadder_Wait, ScaleLadder_Wait_Back, GladMess, GladMess4, FarmIdle,
	Climbing, Descending, Jumping4, Cycle_00, Cycle, Eat2, Eat2_back, Treeup, Treedown, TryingToSealEnd, Sit_L, Idarm,
	SwingHammockSitting_Start, SwingHammockSitting_Wait, SwingHammockSitting_End,
	SwingHammockSleepSitting_Start, SwingHammockSleepSitting_Wait, SwingHammockSleepSitting_End, ChairSleep_Wait,

	/// <summary>
	/// A new anchor at 95000 keeps these IDs apart from the sequential block above.
	/// </summary>
	FunassyiWaitFront = 95000,
	FunassyiWaitFront_Turn,
	FunassyiWaitBack,
	FunassyiWaitBack_Turn,
	FunassyiWalkFront,
	FunassyiWalkFront_Turn,
	FunassyiWalkBack,
	FunassyiWalkBack_Turn,
	FunassyiRunFront,
	FunassyiRunFront_Turn,
	FunassyiRunBack,
	FunassyiRunBack_Turn,
	FunassyiHeadBanging,
	FunassyiHeadBanging_Turn,
	FunassyiJump,
	FunassyiJump_Turn,
	FunassyiPose,
	FunassyiPose_Turn,

	/// <summary>
	/// Continues after the 18 Funassyi entries, so Rascal_Wait = 95018.
	/// </summary>
	Rascal_Wait,
	Rascal_Walk,
	Rascal_Glad,
	Rascal_Sitdown,
	Rascal_Situp,
	Rascal_Jump,

	//Facility用
	//ここから
	Facility_BAKERY		= 100000,
	Facility_DAIRY,
	Facility_FRYER,
	Facility_FRYERStart,
	Facility_SMOKING,
	Facility_GRILL,
	Facility_BLENDER,
	Facility_POT,
	Facility_ICECREAMMAKER,
	Facility_ICECREAMMAKERStart,
	Facility_KITCHEN,
	Facility_CAKEOVEN,
	Facility_CAKEOVENStart,
	Facility_TOFUFACTORY,
	Facility_STEAMER,
	Facility_HAMBURGERSHOP,
	Facility_PANCAKESHOP,
	Facility_SMOOTHIE,
	Facility_FISHBAITFACTORY,	//【74】
	Facility_BREADFACTORY,
	Facility_BBQGRILL,			//【76】
	Facility_SUSHISHOP,			//【77】
	Facility_SANDWICHFACTORY,	//【78】
	Facility_ODENSTAND,			//【79】
	Facility_CHOCOLATEFACTORY,	//【80】
	Facility_FLORIST,			//【81】
	Facility_SCOOPFACTORY,		//【82】
	Facility_JEWELRYSTUDIO,		//【83】
	Facility_RYOTEI,			//【84】 →1次リリース用の料亭
	Facility_FLOURSHOP,			//【85】 →粉
	Facility_CANDYMAKER,		//【86】
	Facility_DONUTSHOP,			//【87】
	Facility_SOUPSHOP,			//【88】
	Facility_CREPESHOP,			//【89】
	Facility_RAMENSHOP,			//【90】
	Facility_DRESSMAKER,		//【91】
	Facility_DRESSMAKER_PRE,		//【92】わんわんゾーントラブル中
	Facility_BENTO,				//【93】
	Facility_PASTASHOP,			//【94】
	Facility_GELATOSHOP,		//【95】
	/// <summary>
	/// Last facility entry = 100040. Facility entries must stay below EyeWalk at 200000.
	/// </summary>
	Facility_MUSHROOMSHOP,		//【96】
	//ここまで

	EyeWalk = 200000,
}
