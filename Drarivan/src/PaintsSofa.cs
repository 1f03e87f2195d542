/*
 * Runs a sofa decoration that characters sit on. IsUsable picks the first free entry point within
 * reach, marks it in the used bitmask and returns sit parameters, and Finish clears that bit. The
 * cap and paint animate separately: PlayOpenCapAnimation swaps the closed cap for the open one and
 * starts both Animation components, and PlayPaintsParticle spawns the paint effect. Finish stops
 * both animations, snaps the parts back to the positions saved in Awake and restores the closed
 * cap. Awake must run first, since it caches the Animation components and the paint clip names.
 */
using System.Collections;
using UnityEngine;

public class PaintsSofa : DecopartsManager {
	// ソファに貼り付けする敷物がなくなったバージョン
	// キャップとペイントは独立して動くバージョン

	public enum ActionType {
		Sit
	}

	/// <summary>
	/// Sit data handed to the character through CreateParam; useFlag is the single bit this user
	/// holds and must be passed back to Finish.
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;

		// 行動時間
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	/// <summary>複数人で座れるかどうか</summary>
	[SerializeField]
	private bool simultaneousUse = false;
	/// <summary>入口</summary>
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] sitPoints;

	[SerializeField]
	private float[] sitTimes;

	// 演出タイミング
	[SerializeField]
	private float[] sitStartTimings;

	// 最低周期・最大周期
	[SerializeField]
	private float minSitTime = 5f;
	[SerializeField]
	private float maxSitTime = 10f;

	[SerializeField]
	private GameObject closeCapParent;

	[SerializeField]
	private GameObject openCapParent;

	// フタ側のアニメーションオブジェクト
	[SerializeField]
	private GameObject paintsSofaCap;

	[SerializeField]
	private GameObject paintsSofaPaint;

	// キャップが開くと共にエフェクトを出す
	[SerializeField]
	private GameObject paintsParticle;
	[SerializeField]
	private Vector3 particlePosition;

	// 変更する状態
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PaintsSofa;

	// アニーション名
	// 「アニメーション名_方向」のイメージで分岐する
	// アニメーション名 + 「___turn」で方向が逆バージョンになる
	// Actionごとに分岐する仕組みがないので、うまいことアニメーション名を命名して保持させる
	// _が3本なのは名前被り防止。

	private string PAINTS_CAP_ANIMATION = "PaintsSofa_Cap";
	// PaintsSofa_Paint1,PaintsSofa_Paint1___turn というふうに番号登録する
	private string PAINTS_PAINT_ANIMATION = "PaintsSofa_Paints";

	private Vector3 m_PaintsSofaCapDefaultPosition;
	private Vector3 m_PaintsSofaPaintDefaultPosition;
	
	// particleが出る場所
	private Vector3 m_ParticleOffsetPosition;

	// 利用者フラグ
	int used = 0;

	// ペイントのアニメーション名を管理する変数
	private System.Collections.ArrayList m_PaintAnimationNameList = new System.Collections.ArrayList();

	// キャップのアニメーションコンポーネント
	private Animation m_PaintsSofaCapAnimation;

	// ペイントのアニメーションコンポーネント
	private Animation m_PaintsSofaPaintAnimation;



	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// Without simultaneous use, any one user fills the sofa. With it, every entry bit must be
		// set, e.g. 3 entry points give the mask (1<<3)-1 = 7.
		return (simultaneousUse == false && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation() {
		if( simultaneousUse == false ) {
			return IsBusy();
		}
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake() {
		base.Awake();
		used = 0;

		// もともとのポジションを覚えておく
		m_PaintsSofaCapDefaultPosition = paintsSofaCap.transform.localPosition;
		m_PaintsSofaPaintDefaultPosition = paintsSofaPaint.transform.localPosition;

		m_ParticleOffsetPosition = particlePosition;

		// アニメーションコンポーネントの取得
		m_PaintsSofaCapAnimation = paintsSofaCap.GetComponent<Animation>();
		m_PaintsSofaPaintAnimation = paintsSofaPaint.GetComponent<Animation>();

		// ペイントのアニメーションの名前を取得しておく
		foreach(AnimationState state in m_PaintsSofaPaintAnimation) {
			m_PaintAnimationNameList.Add(state.name);
		}
	}

	public void Finish(int useFlag) {
		// Clears only the caller's bit, so other bits in used are kept.
		used &= ~useFlag;

		// キャップを戻す
		if(m_PaintsSofaCapAnimation.isPlaying) {
			m_PaintsSofaCapAnimation.Stop();
		}
		paintsSofaCap.transform.localPosition = m_PaintsSofaCapDefaultPosition;

		// ペイントを戻す
		if(m_PaintsSofaPaintAnimation.isPlaying) {
			m_PaintsSofaPaintAnimation.Stop();
		}
		paintsSofaPaint.transform.localPosition = m_PaintsSofaPaintDefaultPosition;

		// ソファお掃除演出
		openCapParent.SetActive(false);
		closeCapParent.SetActive(true);

		// particleの位置を戻す
		particlePosition = m_ParticleOffsetPosition;
	}

	// キャラクターが自分を利用できるか確認する
	// 利用できる場合はParam
	// 利用できない場合はnull
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if( simultaneousUse == false ) {
			if(used != 0) {
				return null;
			}
		}

		// Character offset in the sofa's local frame, compared against entry points that
		// RevisionTurn has adjusted for the sofa's facing.
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

		for(int i = 0;i < entryPoints.Length;i++) {
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			// Entry i owns bit 1<<i in used, e.g. entry 2 is bit 4.
			int flag = 1 << i;
			if((used & flag) != 0) {
				continue;
			}

			// 距離制限
			if((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// Entries without a matching sit point are skipped, so sitPoints bounds which entries
			// can be used; sitTimes and sitStartTimings must be at least as long.
			if(i >= sitPoints.Length) {
				continue;
			}

			// 使用フラグ設定
			used |= flag;

			// DecopartsManager.Paramを生成する.
			PaintsSofa.RoutineParam paramCh = new PaintsSofa.RoutineParam();

			// 「SITに入るか」を初期化
			bool isNextSit = true;
			// 「SITあり」なとき
			bool isSitActive = (i < sitPoints.Length) && sitPoints[i] != Vector3.zero;

			if(isSitActive) {
				isNextSit = isSitActive;
			}

			if(isNextSit) {
				paramCh.actionStartTiming = sitStartTimings[i];
				paramCh.actionTime = sitTimes[i];
				paramCh.situpTime = sitTimes[i];
				paramCh.actionPoint = RevisionTurn(sitPoints[i]);
				paramCh.entryPoint = entryPoint;
				paramCh.actionType = ActionType.Sit;
			}

			paramCh.useFlag = flag; 
			paramCh.minSitTime = minSitTime;
			paramCh.maxSitTime = maxSitTime;

			return CreateParam(changeState, paramCh);
		}

		return null;
	}


	// アニメーションを再生する
	public void _PlayCapAnimation() {
		if(!m_PaintsSofaCapAnimation.isPlaying) {
			// Clip names follow the name + "___turn" convention for the mirrored facing. Because
			// of the isPlaying guard, a call during playback is ignored rather than restarting the
			// clip.
			if(objManager.HasTurned) {
				m_PaintsSofaCapAnimation.Play(PAINTS_CAP_ANIMATION + "___turn");
			} else {
				m_PaintsSofaCapAnimation.Play(PAINTS_CAP_ANIMATION);
			}
		}
	}

	// ペイントのアニメーションを再生する
	public void _PlayPaintAnimation() {
		if(!m_PaintsSofaPaintAnimation.isPlaying) {
			if(objManager.HasTurned) {
				// When turned, the paint Animation needs at least two clips.
				m_PaintsSofaPaintAnimation.Play((string)m_PaintAnimationNameList[1]);
			} else {
				m_PaintsSofaPaintAnimation.Play((string)m_PaintAnimationNameList[0]);
			}
		}
	}

	// 開けるアニメーションの用意
	public void PlayOpenCapAnimation() {
		// カバー付きのソファを変更
		closeCapParent.SetActive(false);
		openCapParent.SetActive(true);

		// アニメーション再生
		_PlayCapAnimation();
		_PlayPaintAnimation();
	}

	// ペイントのパーティクル表示を再生する
	public void PlayPaintsParticle() {
		// Each call spawns a new effect instance, which is parented to the sofa.
		GameObject effect = GameObject.Instantiate(paintsParticle);

		// ソファ方向変えに合わせて
		if(objManager.HasTurned == true) {
			// When turned, the legacy emitter's velocities point toward negative x and the spawn
			// offset is mirrored across x to match the flipped sofa.
			effect.GetComponent<ParticleEmitter>().localVelocity = new Vector3(-1f, 0.5f, 0f);
			effect.GetComponent<ParticleEmitter>().rndVelocity = new Vector3(-1f, 0.5f, 0f);
			particlePosition.x = -particlePosition.x;
		}

		effect.SetParent(transform);
		effect.transform.localPosition = particlePosition;
		OneShot oneShot = effect.GetComponent<OneShot>();
		if(oneShot != null) {
			// Only effects carrying a OneShot get SetOneShot; 1f / 2 evaluates to 0.5.
			oneShot.SetOneShot((1f / 2));
		}
	}
}
