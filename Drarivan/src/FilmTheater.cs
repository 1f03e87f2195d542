/*
 * Runs a theater decoration that characters claim seats in and then watch a randomly picked movie
 * in. IsUsable hands out seats, with one bit of m_UseMask for each entry point, and characters
 * join m_RegistedCharacter through RegisterCharacter. Each frame, Update waits
 * m_ReceivableCharacterTimeMax seconds after the first registration. Once every registered
 * character is in WAITMOVIE, it picks a genre, plays that genre's screen with the curtain and BGM,
 * and stops taking characters. Callbacks from the ScreenChanger turn screen indexes into
 * m_ScreenScene values, and the finish callback tells each character, closes the curtain and stops
 * the BGM. While the object is not fixed, everything is reset every frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 映画館デコ
/// </summary>
public class FilmTheater : DecopartsManager
{
	/// <summary>
	/// Awake copies these into m_CachedSeanAction keyed by their scene.
	/// </summary>
	[SerializeField]
	//侵入時のアニメ
	public List<SeanAction> m_SeanActionList;
	//侵入時のアニメ
	public Dictionary<ScreenScene, SeanAction> m_CachedSeanAction;
	//煙
	[SerializeField]
	public List<ParticleEmitter> m_AllWhiteSmoke;
	//煙
	[SerializeField]
	public List<ParticleEmitter> m_AllPurpleSmoke;
	//紙吹雪
	[SerializeField]
	public List<ParticleSystem> m_AllFlush;
	//紙吹雪
	[SerializeField]
	public List<ParticleSystem> m_AllFewFlush;
	//紙吹雪
	[SerializeField]
	public List<ParticleSystem> m_AllPinFlush;
	//カーテン動かす用のアニメ
	[SerializeField]
	public List<exSpriteAnimation> m_CurtainAnime;
	//エンドロール流れた時に使う拍手吹雪様のオプション
	[Serializable]
	public class ConfettiOption
	{
		public bool isTurn;
		public GameObject Prefab;
		public Vector3 Position;
		public Vector3 Rotation;
	}
	[SerializeField]
	private List<ConfettiOption> m_ConfettiOptions;
	[SerializeField]
	private Transform m_ConfettiParent;

	/// <summary>
	/// ムービーのスクリーン情報ジャンル
	/// </summary>
	public enum ScreenGenre
	{
		NONE = -1,
		ACTION,
		ROMANCE,
		MAX
	}
	/// <summary>
	/// ムービーのスクリーン情報名称
	/// </summary>
	public enum ScreenScene
	{
		NONE = -1,

		SNOWWHITE,
		CINDERELLA,
		TITANIC,
		HARRYPOTTER,
		MUMMY,
		ET,

		MAX
	}

	/// <summary>
	/// Offset added to an action-genre screen index in OnMovieScreenChange, so action scenes land
	/// after the first three ScreenScene values.
	/// </summary>
	private static int SCREEN_GENRE1_SCENE_COUNT = 3;
	private static int SCREEN_GENRE2_SCENE_COUNT = 3;
	/// <summary>
	/// 入口取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// The points go through RevisionTurn, the same step IsUsable applies before its distance
		// test.
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	/// <summary>
	/// 使用中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	/// <summary>
	/// 全部埋まってるか
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		// Mask with one bit for each entry point; with 3 points, (1 << 3) - 1 = 7 (0b111), so
		// every seat is taken only when bits 0 to 2 are all set.
		int fullbit = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & fullbit) == fullbit;
	}

	/// <summary>
	/// 入口別使用状態
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Bit i is set by IsUsable when it hands out entry i and cleared by Finish.
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		// Counts as animating only when every seat is taken, not while just one is in use.
		return IsAllBusy();
	}

	/// <summary>
	/// 終了
	/// </summary>
	/// <returns></returns>
	public void Finish(int useMask)
	{
		// Clears only the given bits, such as a RoutineParam.useMask; for example 0b101 & ~0b001
		// leaves 0b100, so the other seats stay claimed.
		m_UseMask = m_UseMask & ~useMask;
	}

	private ScreenGenre m_ScreenGenre = ScreenGenre.NONE;
	private ScreenScene m_ScreenScene = ScreenScene.NONE;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	protected override void Awake()
	{
		base.Awake();
		// Dictionary.Add throws an ArgumentException if two SeanAction entries share the same
		// scene.
		m_CachedSeanAction = new Dictionary<ScreenScene, SeanAction>();
		foreach (SeanAction scene in m_SeanActionList)
		{
			m_CachedSeanAction.Add(scene.scene, scene);
		}
		InitParams();
		SoundDelayLoad(SoundManager.SE.FILMTHEATER_ACTION);
		SoundDelayLoad(SoundManager.SE.FILMTHEATER_ROMANCE);
	}

	private void InitParams()
	{
		// Frees every seat and clears the genre; m_ScreenScene is cleared in Update instead, once
		// no character is registered.
		m_UseMask = 0;
		m_ScreenGenre = ScreenGenre.NONE;
		m_IsReceivableCharacter = true;
		ResetEffects();
		m_MainScreen.ForEach(
			o => {
				o.StopScreen();
			});
	}

	private void InitSeats()
	{
		m_SeatParent.ForEach(
			o => {
				o.ResetEffects();
			});
	}
	/// <summary>
	/// 更新
	/// </summary>
	protected void Update()
	{
		base.Update();
		// While IsFixed returns false, seats, screens, effects and seat effects are reset every
		// frame and nothing else runs.
		if (!objManager.IsFixed())
		{
			InitParams();
			InitSeats();
			return;
		}
		// With nobody registered, the theater reopens, the wait timer restarts and any leftover
		// confetti is destroyed.
		if (m_RegistedCharacter.Count == 0)
		{
			m_IsReceivableCharacter = true;
			m_ReceivableCharacterTimeNow = 0;
			m_ScreenScene = ScreenScene.NONE;
			DeleteConfettiParticle();
			return;
		}
		// The timer counts only while someone is registered; with the default 10.0f, a movie can
		// start no sooner than about ten seconds after the first arrival.
		if (m_ReceivableCharacterTimeNow < m_ReceivableCharacterTimeMax)
		{
			m_ReceivableCharacterTimeNow += Time.deltaTime;
			return;
		}
		if (m_RegistedCharacter.All(i => i.m_NowState == CharacterState_Decoparts_FilmTheater.TheaterState.WAITMOVIE))
		{
			// ToList is needed here because HashSet has no ForEach; characters are told before
			// StartMovie picks and starts the screen.
			m_RegistedCharacter.ToList().ForEach(i => i.OnMovieStart());
			StartMovie(LotNextScreenGenre());
			PlayTheaterBGM();
			m_IsReceivableCharacter = false;
		}
		else if (m_RegistedCharacter.Any(i => i.m_NowState == CharacterState_Decoparts_FilmTheater.TheaterState.STANDINGOVATION))
		{
			// A 10% chance is rolled every frame, so the rate depends on frame rate; at 60 fps
			// that is about six confetti bursts a second.
			if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
			{
				PlayConfettiParticles();
			}
		}
	}

	/// <summary>
	/// 使用可能か確認してIDを返す
	/// </summary>
	/// <param name="chara"></param>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// Distance is measured in local space, between the character and the theater.
		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Count; i++)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}
			// Only the turned point is compared with the character; the positions stored in the
			// param come from TransformPoint on the unturned lists.
			Vector3 point = RevisionTurn(m_EntryPoints[i]);
			if ((point - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam newParam = new RoutineParam();
			newParam.index = i;
			newParam.entryPoint = TransformPoint(m_EntryPoints[i]);
			newParam.seatFrontPoint = TransformPoint(m_SeatFrontPoints[i]);
			newParam.seatSitPoint = TransformPoint(m_SeatSitPoints[i]);
			newParam.seatLookPoint = TransformPoint(m_SeatLookPoint);
			// The seat's bit is claimed at once, so a later call in the same frame skips this
			// entry; it stays claimed until Finish clears it.
			newParam.useMask = 1 << i;
			m_UseMask |= newParam.useMask;
			return CreateParam(CharacterState.Decoparts_FilmTheater, newParam);
		}
		return null;
	}

	/// <summary>
	/// 上映中の画面のジャンルを抽選でランダムに決める
	/// </summary>
	/// <returns></returns>
	private int LotNextScreenGenre()
	{
		//抽選
		m_ScreenGenre = (ScreenGenre)(UnityEngine.Random.Range(0, 2));
		return (int)m_ScreenGenre;
	}

	public ScreenGenre GetScreenGenre()
	{
		return m_ScreenGenre;
	}

	public ScreenScene GetScreenScene()
	{
		return m_ScreenScene;
	}

	public void GeneratePinFlush()
	{
		m_AllPinFlush.ForEach(
			o => {
				o.Play();
			});
	}

	public void GenerateFewFlush()
	{
		m_AllFewFlush.ForEach(
			o => {
				o.Play();
			});
	}

	public void GenerateManyFlush()
	{
		m_AllFlush.ForEach(
			o => {
				o.Play();
			});
	}

	public void GeneratePurpleSmoke()
	{
		m_AllPurpleSmoke.ForEach(
			o => {
				// Legacy ParticleEmitter keeps emitting until ResetEffects sets emit back to
				// false.
				o.emit = true;
			});
	}

	public void GenerateWhiteSmoke()
	{
		m_AllWhiteSmoke.ForEach(
			o => {
				o.emit = true;
			});
	}

	/// <summary>
	/// Stops every theater-wide smoke and confetti effect; per-seat effects are reset separately by
	/// FilmTheaterSeat.ResetEffects.
	/// </summary>
	public void ResetEffects()
	{
		m_AllPurpleSmoke.ForEach(
			o => {
				o.emit = false;
			});
		m_AllWhiteSmoke.ForEach(
			o => {
				o.emit = false;
			});
		m_AllFlush.ForEach(
			o => {
				o.Stop();
			});
		m_AllFewFlush.ForEach(
			o => {
				o.Stop();
			});
		m_AllPinFlush.ForEach(
			o => {
				o.Stop();
			});
	}

	private void PlayConfettiParticles()
	{
		//向きに合致するパーティクルをコピー
		var targets = new List<ConfettiOption>();
		// Only options made for the current facing are kept; after the shuffle, the first one is
		// taken as a random pick.
		for (int i = 0; i < m_ConfettiOptions.Count; i++)
		{
			if (m_ConfettiOptions[i].isTurn == IsTurned())
			{
				targets.Add(m_ConfettiOptions[i]);
			}

		}
		//ランダムにとろう
		ArrayUtility_.Shuffle(targets);
		var particle = GameObject.Instantiate(targets[0].Prefab);
		particle.SetParent(m_ConfettiParent);
		// The position is mirrored through RevisionTurn, while the rotation is used as stored.
		particle.transform.localPosition = RevisionTurn(targets[0].Position);
		particle.transform.localRotation = Quaternion.Euler(targets[0].Rotation);
		particle.SetActive(true);
	}

	private void DeleteConfettiParticle()
	{
		// Unity defers Destroy to the end of the frame, so removing children while iterating the
		// transform does not disturb the loop.
		foreach (Transform child in m_ConfettiParent.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// 視聴中のジャンルのBGM再生
	/// </summary>
	private void PlayTheaterBGM()
	{
		// With NONE or any other genre value, no BGM is set or played.
		switch (m_ScreenGenre)
		{
			case ScreenGenre.ACTION:
			{
				bgm = SoundManager.SE.FILMTHEATER_ACTION;
				PlayBGM(true);
				break;
			}
			case ScreenGenre.ROMANCE:
			{
				bgm = SoundManager.SE.FILMTHEATER_ROMANCE;
				PlayBGM(true);
				break;
			}
		}
	}

	/// <summary>
	/// 映画館関連の音全停止
	/// </summary>
	private void StopTheaterBGM()
	{
		StopBGM();
	}

	[SerializeField]
	public float m_ReceivableCharacterTimeMax = 10.0f;
	private float m_ReceivableCharacterTimeNow = 0.0f;
	[HideInInspector]
	public bool m_IsReceivableCharacter = true;
	private int m_UseMask = 0;
	/// <summary>
	/// A HashSet, so registering the same character twice has no effect.
	/// </summary>
	private HashSet<CharacterState_Decoparts_FilmTheater> m_RegistedCharacter = new HashSet<CharacterState_Decoparts_FilmTheater>();
	//エントリーポイント
	[SerializeField]
	public List<Vector3> m_EntryPoints;
	[SerializeField]
	public List<Vector3> m_SeatFrontPoints;
	[SerializeField]
	public List<Vector3> m_SeatSitPoints;
	[SerializeField]
	private Vector3 m_SeatLookPoint;

	//スクリーン
	[SerializeField]
	public List<ScreenChanger> m_MainScreen;

	//座席
	[SerializeField]
	public List<FilmTheaterSeat> m_SeatParent;

	//キャラ登録
	public void RegisterCharacter(CharacterState_Decoparts_FilmTheater chara)
	{
		if(m_RegistedCharacter.Contains(chara) == true)
		{
			return;
		}
		m_RegistedCharacter.Add(chara);
	}

	public FilmTheaterSeat GetMySeat(int index)
	{
		return m_SeatParent[index];
	}
	//キャラ登録解除
	public void UnregisterCharacter(CharacterState_Decoparts_FilmTheater chara)
	{
		if(m_RegistedCharacter.Contains(chara) == true)
		{
			m_RegistedCharacter.Remove(chara);
		}
	}

	/// <summary>
	/// 幕開け
	/// </summary>
	private void OpenCurtain()
	{
		foreach (var o in m_CurtainAnime)
		{
			// The clip name is built from each curtain object's name; an object named "L" plays
			// "3306_FILMTHEATER_L_open_anim".
			o.Play("3306_FILMTHEATER_" + o.name + "_open_anim");
		}
	}

	/// <summary>
	/// 幕閉じ
	/// </summary>
	private void CloseCurtain()
	{
		foreach (var o in m_CurtainAnime)
		{
			o.Play("3306_FILMTHEATER_" + o.name + "_close_anim");
		}
	}

	/// <summary>
	/// 幕初期化
	/// </summary>
	private void ResetCurtain()
	{
		foreach (var o in m_CurtainAnime)
		{
			o.Play("3306_FILMTHEATER_" + o.name + "_reset_anim");
		}
	}

	/// <summary>
	/// ムービー視聴開始アクション
	/// </summary>
	public void StartMovie(int index)
	{
		// The index is the genre value from LotNextScreenGenre. The screen is stopped before it
		// starts so that it always plays from the beginning.
		OpenCurtain();
		m_MainScreen[index].StopScreen();
		m_MainScreen[index].StartScreen(OnMovieFinish, OnMovieScreenChange);
	}

	/// <summary>
	/// ムービー終了
	/// </summary>
	public void OnMovieFinish()
	{
		// Every registered character hears that the movie ended before the curtain closes and the
		// BGM stops.
		foreach (CharacterState_Decoparts_FilmTheater i in m_RegistedCharacter)
		{
			i.OnMovieFinish();
		}
		CloseCurtain();
		StopTheaterBGM();
	}

	/// <summary>
	/// 画面切り替え
	/// </summary>
	/// <param name="index"></param>
	public void OnMovieScreenChange(int index)
	{
		//ロマンスのシーン
		if (m_ScreenGenre == ScreenGenre.ROMANCE)
		{
			// Romance indexes map directly: 0 becomes SNOWWHITE and 2 becomes TITANIC.
			m_ScreenScene = (ScreenScene)index;
		}
		//アクションのシーン
		else if (m_ScreenGenre == ScreenGenre.ACTION)
		{
			// Action indexes are shifted by 3: 0 becomes HARRYPOTTER and 2 becomes ET.
			m_ScreenScene = (ScreenScene)(SCREEN_GENRE1_SCENE_COUNT + index);
		}
	}

	//制御用のリソース
	[Serializable]
	public class SeanAction
	{
		/// <summary>
		/// Key used for m_CachedSeanAction; each scene may appear only once in m_SeanActionList.
		/// </summary>
		public ScreenScene scene;
		public List<SeatAction> seatActionList;
	}

	//制御用のリソースの動きタイプ
	public enum SeatActionType
	{
		SHAKE,
		ROLL,
		ROLLHEART,
		SHAKEBOUND,
		WAIT,
		SHAKEFLUSH,
		DEP_ROLLALLSMOKE,
		SHAKESTAR,
		DEP_SHAKEFLUSHWITHALL,
		SHAKEWITHHAND,
		ST_WHITESMOKE,
		ST_PURPLESMOKE,
		ST_MANYFLUSH,
		ST_FEWFLUSH,
		SHAKEBOUNDSTAR,
		ST_PINFLUSH,
	}
	//制御用のリソースの動き
	[Serializable]
	public class SeatAction : ICloneable
	{
		public SeatActionType anime;
		public float time;
		public float power;


		public object Clone()
		{
			// A shallow copy is enough, since every field is a value type.
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// 座席利用時のパラメータ
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// Index of the seat; its bit, 1 &lt;&lt; index, is stored in useMask and is what Finish
		/// expects back.
		/// </summary>
		public int index;
		public Vector3 entryPoint;
		public Vector3 seatFrontPoint;
		public Vector3 seatSitPoint;
		public Vector3 seatLookPoint;
		public int useMask;
	}
}
