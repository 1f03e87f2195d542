/*
 * Switches a decoration between a withered state and a bloomed state, each shown by its own
 * object. While withered and not busy, IsUsable admits one nearby character and hands it the entry
 * and action points that share an index. The tree stays busy until Finish is called, and
 * RecoverTree switches it to bloom. While blooming, Update counts toward a random wither time,
 * then withers the tree and sometimes calls CatController.GotoFreeCatToDecoparts. A tap withers a
 * blooming tree at once, and _RequestEffect spawns a one-shot effect that is mirrored when the
 * object manager reports a turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HanasakaCherryTree : DecopartsManager
{
	//出現・退出地点
	[SerializeField]
	public Vector3[] entryPoints = null;
	//腰掛ける地点
	[SerializeField]
	public Vector3[] actionPoints = null;

	//変化後に表示するGameObject
	[SerializeField]
	public GameObject afterGameObject = null;
	//変化後花びらエフェクト
	[SerializeField]
	public GameObject afterGameObjectEffect = null;
	//変化前に表示するGameObject
	[SerializeField]
	public GameObject beforeGameObject = null;

	[SerializeField]
	public int minActionCount = 2;
	[SerializeField]
	public int maxActionCount = 2;

	[SerializeField]
	public float m_ActionWaitTime = 2.0f;
	[SerializeField]
	public float m_RecoverWaitTime = 2.0f;

	//枯れるまでの時間
	[SerializeField]
	public float minWitherTime = 120.0f;
	[SerializeField]
	public float maxWitherTime = 600.0f;

	//枯れたら召喚する確率
	[SerializeField]
	public float callWhenWither = 0.3f;

	/// <summary>
	/// Seconds accumulated while blooming; Update compares it with m_WitherTime and resets it to
	/// zero only when that limit is passed.
	/// </summary>
	[SerializeField]
	public float m_DeltaTime;
	/// <summary>
	/// Starts true, so the tree is usable from the start; RecoverTree sets it false and WitherTree
	/// sets it true.
	/// </summary>
	[SerializeField]
	public bool m_IsWither = true;
	[SerializeField]
	public OneShot m_OneShotEffetct;
	[SerializeField]
	public OneShot m_OneShotEffetctTurn;
	[SerializeField]
	public Vector3 m_OneShotPos;
	[SerializeField]
	public float m_OnShotTime;
	[SerializeField]
	public float m_EffectWaitTime;

	/// <summary>
	/// Current limit in seconds, drawn in Awake and again after each wither, between minWitherTime
	/// and maxWitherTime (by default 120 to 600).
	/// </summary>
	float m_WitherTime = 0.0f;
	/// <summary>
	/// Set by IsUsable when a character is admitted and cleared only by Finish; every busy query
	/// reports this one flag, so at most one character uses the tree.
	/// </summary>
	bool m_IsBusy = false;

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
	}


	//-----------------

	// ? 到達判定地点
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(this.entryPoints);
	}

	// ? 全体が埋まっているか
	public override bool IsBusy()
	{
		return this.m_IsBusy;
	}

	// ? 全体が埋まっているか
	public override bool IsAllBusy()
	{
		return this.IsBusy();
	}

	// ? アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		// Reports animating while a character uses the tree and for the whole time the tree
		// blooms.
		if (this.IsBusy() || !m_IsWither) return true;

		return false;
	}

	// ? 指定した到達ポイントが使用中かどうか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return this.IsBusy();
	}

	// MonoBehaviour.Awkake()メソッド相当
	protected override void Awake()
	{
		base.Awake();
		this.m_WitherTime = Random.Range(minWitherTime, maxWitherTime);
	}

	//アップデート
	protected override void Update()
	{
		base.Update();
		// A withered tree does not count down; m_DeltaTime keeps its value until the tree blooms
		// again.
		if (m_IsWither) { return; }
		m_DeltaTime += Time.deltaTime;
		// Example: if m_WitherTime is drawn as 300, the tree withers on the first frame where the
		// running total passes 300 seconds, and then a new limit is drawn.
		if (m_DeltaTime > m_WitherTime)
		{
			m_DeltaTime = 0.0f;
			WitherTree();
			m_WitherTime = Random.Range(minWitherTime, maxWitherTime);
			// Random.value lies in [0, 1], so with callWhenWither at 0.3 about three withers in
			// ten make this call.
			if (Random.value < callWhenWither)
			{
				CatController.GotoFreeCatToDecoparts(objManager, false, 1);
			}
		}
	}

	//-----------------

	//桜ギミック完了時に呼ぶ
	public void Finish()
	{
		this.m_IsBusy = false;
	}

	//利用開始判定
	protected override Param IsUsable(Character chara)
	{
		// The character's offset from the tree goes through RevisionTurn so that it can be
		// compared with the unadjusted entryPoints below.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);

		for(int i = 0; i < this.entryPoints.Length; ++i)
		{
			Vector3 entryPoint = this.entryPoints[i];
			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// The busy and withered checks do not depend on i, so if either fails, every entry
			// point is skipped and null is returned.
			if(this.m_IsBusy)
				continue;

			if(!this.m_IsWither)
			{
				continue;
			}

			this.m_IsBusy = true;

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = this.TransformPoint(entryPoint);
			routineParam.actionPoint = this.TransformPoint(this.actionPoints[i]);
			return CreateParam(CharacterState.Decoparts_HanasakaCherryTree, routineParam);
		}

		return null;
	}

	//桜を枯らす
	void WitherTree()
	{
		// Both objects are left active so the two clips can cross-fade; the effect object is
		// switched off with the bloom.
		beforeGameObject.SetActive(true);
		afterGameObject.SetActive(true);
		afterGameObjectEffect.SetActive(false);
		beforeGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeIn");
		afterGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeOut");
		m_IsWither = true;
	}

	//桜を咲かせる
	public void RecoverTree()
	{
		beforeGameObject.SetActive(true);
		afterGameObject.SetActive(true);
		afterGameObjectEffect.SetActive(true);
		beforeGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeOut");
		afterGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeIn");
		m_IsWither = false;
	}

	public void RequestEffect()
	{
		StartCoroutine(_RequestEffect());
	}

	//花びらエフェクト再生
	public IEnumerator _RequestEffect()
	{
		yield return new WaitForSeconds(m_EffectWaitTime);
		OneShot particle = null;
		if (objManager.HasTurned)
		{
			particle = Instantiate(m_OneShotEffetctTurn);
			particle.transform.parent = this.transform;
			particle.transform.localScale = Vector3.one;
			// When turned, the x of m_OneShotPos is negated, so (0.2, 0.5, 0) becomes (-0.2, 0.5,
			// 0).
			particle.transform.localPosition = new Vector3(m_OneShotPos.x * -1.0f, m_OneShotPos.y, m_OneShotPos.z);
		}
		else
		{
			particle = Instantiate(m_OneShotEffetct);
			particle.transform.parent = this.transform;
			particle.transform.localScale = Vector3.one;
			particle.transform.localPosition = new Vector3(m_OneShotPos.x, m_OneShotPos.y, m_OneShotPos.z);
		}
		OneShot oneshot = particle.GetComponent<OneShot>();
		if (oneshot != null) oneshot.SetOneShot(m_OnShotTime);
	}

	//咲いている木をタップされたとき
	public override void TapAction()
	{
		// Only a blooming tree reacts; m_DeltaTime is not reset here, so after the next
		// RecoverTree the count resumes from its current value.
		if (!m_IsWither)
		{
			WitherTree();
		}
	}

}
