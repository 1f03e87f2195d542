/*
 * Runs a castle decoration that several characters can enter through one entry point, up to a
 * capacity, and drives its doors, tap particles and idle gimmick animations. IsUsable admits a
 * character that is in range while catCount is below capacity, and gives it the lowest free slot
 * in isUsingIndex. Assign and Release move catCount, which the busy queries read, and
 * SetNotUsingIndex frees a slot. OpenDoor and CloseDoor share a counter so the doors show open
 * while any holder remains. Each frame, Update resets the doors when the object is not fixed, and
 * otherwise counts down to a random idle gimmick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Castle : DecopartsManager
{
    #region データ構造

    /// <summary>
    /// Each value is a distinct bit.
    /// </summary>
    public enum ActionType : Int32
    {
        Walk = 0x01,
        Run = 0x02,
        Jump = 0x04,
        LookAround = 0x08,
        LookAt = 0x10,
        OpenDoor = 0x20,
        CloseDoor = 0x40,
        Wait = 0x80,
        Escape = 0x100,
        Sleep = 0x200,
        Sit = 0x400,
        Pose = 0x800,
        Slide = 0x1000,
    };

    [Serializable]
    public class Action
    {
        public Vector3 point;
        public ActionType type;
        public Vector3 paramPoint;
        public float paramFloat1;
        public float paramFloat2;
        public float randomPosition;
        public GimikType gimik;
    };

    [Serializable]
    public class Route
    {
        public string routeName;
        public Action[] actions;
        public int nextRoutes;
        public bool returnRoute;
        public bool disableHistory;	// ルートの履歴に保存しない
        public bool usableSingle;
        public bool isUsing;
        public int relationalRoute;
        public float charaRotate = 0.0f;
        /// <summary>
        /// Not serialized, so it starts at 0 after every load.
        /// </summary>
        [NonSerialized] public long lastUseTime;
    };

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public int index;
    };

    /// <summary>
    /// None is 0 and the rest count up from 1. PlayGimik subtracts 1, so Cat uses gimikObject[0]
    /// and Pumpkin uses gimikObject[1].
    /// </summary>
    public enum GimikType : Int32
    {
        None = 0,
        Cat,
        Pumpkin,
    };
    #endregion



    /// <summary>
    /// キャラの入り口
    /// </summary>
    [SerializeField] public Vector3 entryPoint;

    /// <summary>
    /// 中継地点
    /// </summary>
    [SerializeField] public Vector3 relayPoint;

    /// <summary>
    /// 中継点ルート(マスク)
    /// </summary>
    [SerializeField] public Int32 relayRouteMask;

    #region #ルート
    /// <summary>
    /// ルート
    /// </summary>
    [SerializeField] public Route[] routes;
	#endregion

	/// <summary>
	/// 0ならドアを閉める
	/// </summary>
	private int	doorCount;

	/// <summary>
	/// 外れる割合( 1 ~ 100 )
	/// </summary>
	[SerializeField] public int exitParsent = 20;

    /// <summary>
    /// EffectStart clones only the elements whose names match one of its four checked names.
    /// </summary>
    [SerializeField] public GameObject[] TapParticle;
    [SerializeField] public Transform[] TapParticlePosition;

    [SerializeField] public Vector3 sitdownOffset;

    #region 自動ギミック

    [SerializeField] private GameObject[] openDoorObjects;
    [SerializeField] private GameObject[] openDoorParticle;
    [SerializeField] private GameObject[] closeDoorObjects;
    [SerializeField] private GameObject[] gimikObject;
    [SerializeField] private AnimationClip[] astonishAnime;
    [SerializeField] private AnimationClip[] defaultAnime;
    [SerializeField] private float minAutoGimikAnimeInterval = 3.0f;
    [SerializeField] private float maxAutoGimikAnimeInterval = 8.0f;
    /// <summary>
    /// Seconds until the next idle gimmick. It starts at 0, so the first fixed frame plays one at
    /// once.
    /// </summary>
    private float autoGimikAnimeInterval;

    #endregion

    /// <summary>
    /// Number of characters inside, changed only by Assign and Release.
    /// </summary>
    private int		catCount	    = 0;

    public Vector3 baseOffset = new Vector3(0f, 0f, 0.012f);

    // 使用中表示 true=使用中 
    private List<bool> isUsingIndex = new List<bool>();

    /// <summary>
    /// IsAllBusy becomes true once catCount reaches this value.
    /// </summary>
    [SerializeField] private int capacity = 4;

    public override Vector3[] GetEntryPoints()
    {
        return new Vector3[] { RevisionTurn(entryPoint) };
    }

    public override bool IsBusy()
	{
		return catCount != 0;
	}

	public override bool IsAllBusy()
	{
		// Fullness depends only on the count, because IsBusyByEntryPoint always returns false.
		return capacity <= catCount;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	public override bool IsAnimationEnable()
	{
		return catCount == 0;
	}

	public void SetResetIsUsingIndex()
	{
		// After clearing, the next IsUsable calls hand out slots starting again from 0.
		isUsingIndex.Clear();
	}
	public void SetNotUsingIndex(int index)
	{
		// Indexes past the end of the list are ignored.
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}
    /// <summary>
    /// プレイヤーが対象に対して入場する時プレイヤー座標に基づき入場座標と行動シーケンスを返す。
    /// </summary>
    /// <param name="chara">入場するキャラ</param>
    /// <returns>入場座標</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 charaPos    = chara.transform.localPosition;
		// The entry point goes through TransformPoint and is compared with the character's local
		// position directly, without subtracting this object's position.
		Vector3 entryLocalPos  = TransformPoint(entryPoint);
		Vector3 deleteLocal = entryLocalPos - charaPos;
		float   sqrDistance = deleteLocal.sqrMagnitude;

		// 距離チェック
		if (sqrDistance > ENTRY_DISTANCE_LIMIT_SQR) 
		{
			return null;
		}

		int useIndex = -1;
		// Reuses the lowest freed slot: slots [true, false, true] give index 1. If no slot is
		// free, a new one is appended.
		for (int i = 0, max = isUsingIndex.Count; i < max; i++)
		{
			if (isUsingIndex[i] == false)
			{
				isUsingIndex[i] = true;
				useIndex = i;
				break;
			}
		}		

		if (useIndex < 0) 
		{
			isUsingIndex.Add (true);
			useIndex = isUsingIndex.Count - 1;
		}

		var param         = new RoutineParam();
        param.entryPoint  = entryLocalPos;
		param.index       = useIndex;

		// Admission leaves catCount unchanged, so IsAllBusy counts a character only after Assign
		// has been called.
		return CreateParam(CharacterState.Decoparts_Castle, param);
	}

	#region # モンスター演出

	private void Start()
	{
		_ResetDoorState();
	}

	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, the doors are forced shut, the counter is reset, and no
		// gimmick plays.
		if (!objManager.IsFixed())
		{
            _ResetDoorState();
            return;
        }

        _UpdateGimik();
    }

    public override void TapAction()
    {
        EffectStart();
    }

    // エフェクト再生
    public void EffectStart()
    {
        // Clones only the two particles named for the current facing and parents them here at
        // fixed local offsets.
        if(TapParticle.Length > 0)
        {
            // 複製
            foreach (var particle in TapParticle)
            {
                if (particle != null)
                {
                    // 左振り向きアニメーションか？
                    if (IsTurned() == false)
                    {
                        if (particle.name == ("TapParticle2_L"))
                        {
                            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                            instance.transform.parent = transform;
                            instance.transform.localPosition = new Vector3(0,3.5f,1);
                        }
                        if (particle.name == ("TapParticle2_R"))
                        {
                            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                            instance.transform.parent = transform;
                            instance.transform.localPosition = new Vector3(0, 3.5f, -1.0f);
                        }
                    }
                    // 右振り向き
                    else
                    {
                        if (particle.name == ("TapParticle2_L___turn"))
                        {
                            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                            instance.transform.parent = transform;
                            instance.transform.localPosition = new Vector3(0, 3.5f, 1.0f);
                        }
                        if (particle.name == ("TapParticle2_R___turn"))
                        {
                            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                            instance.transform.parent = transform;
                            instance.transform.localPosition = new Vector3(0, 3.5f, -1);
                        }
                    }
                }
            }

            // This loop works on the source objects in TapParticle, not the clones. Each one that
            // has a ParticleEmitter starts emitting, and ParticleWait stops it three seconds
            // later.
            foreach (var particle in TapParticle)
            {
                ParticleEmitter emitter = particle.GetComponent<ParticleEmitter>();
                if (emitter != null)
                {
                    emitter.emit = true;
                    StartCoroutine(ParticleWait(emitter));
                }
            }
        }
    }

    // パーティクルの再生が終了する3秒後に
    // パーティクルの放出を止める。
    IEnumerator ParticleWait(ParticleEmitter particle)
    {
        yield return new WaitForSeconds(3.0f);
        particle.emit = false;
    }

    /// <summary>
    /// ドアを開けていた場合は開く、からの場合は閉じるオブジェクトを切り替える
    /// </summary>
    /// <param name="open">開いているかの状態</param>
    private void _SetDoorObjects(bool open)
	{
		foreach (var openDoorObject in openDoorObjects)
		{
			openDoorObject.SetActive(open);
		}

		foreach (var closeDoorObject in closeDoorObjects)
		{
			closeDoorObject.SetActive(!open);
		}
    }

	/// <summary>
	/// ドアの状態をリセット
	/// </summary>
	private void _ResetDoorState()
	{
		doorCount = 0;
		_SetDoorObjects(false);
	}

	public void OpenDoor()
	{
		// Post-increment means only the first opener, the 0→1 transition, swaps the objects and
		// spawns the open-door particle. Later calls only count.
		if (doorCount++ == 0)
		{
			_SetDoorObjects(true);

			// パーティクル演出
			if (openDoorParticle.Length > 0)
			{
				// 複製
				foreach (var particle in openDoorParticle)
				{
					if (particle != null)
					{
                        // 左振り向きアニメーションか？
                        if (IsTurned() == false)
                        {
                            if (particle.name == ("OpenDoorParticle"))
                            {
                                GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                                instance.SetParent(transform);
                                instance.transform.localPosition = new Vector3(-3.0f, 3.5f, -0.1f);
                            }

                        }
                        // 右振り向き
                        else
                        {
                            if (particle.name == ("OpenDoorParticle___turn"))
                            {
                                GameObject instance = UnityEngine.Object.Instantiate<GameObject>(particle);
                                instance.SetParent(transform);
                                instance.transform.localPosition = new Vector3(3.0f, 3.5f, -0.1f);
                            }
                        }
                    }
				}
			}
		}
	}

	public void CloseDoor()
	{
		// ドア止め
		if (--doorCount == 0)
		{
			_SetDoorObjects(false);
		}
	}

	public void PlayGimik(GimikType type)
	{
		int typeIndex = (int)type - 1;	// GimikType の None の分を減らしている
		gimikObject[typeIndex].GetComponent<Animation>().Play(astonishAnime[typeIndex].name);
	}

	private void _UpdateGimik()
	{
		autoGimikAnimeInterval -= Time.deltaTime;
		if (autoGimikAnimeInterval > 0.0f)
		{
			return;
		}
		// A new random wait is drawn before trying to play, so the wait resets even when nothing
		// plays.
		autoGimikAnimeInterval = UnityEngine.Random.Range(minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval);

		// 再生する
		if (gimikObject.Length > 0)
		{
			// Picks one object at random and starts its default clip only if it is not already
			// animating. defaultAnime is read at the same index as gimikObject.
			int changeIndex = UnityEngine.Random.Range(0, gimikObject.Length);
			var anim = gimikObject[changeIndex].GetComponent<Animation>();
			if(anim != null && !gimikObject[changeIndex].GetComponent<Animation>().isPlaying)
			{
				anim.Play(defaultAnime[changeIndex].name);
			}
		}
	}
	#endregion

	/// <summary>
	/// 使っているキャラを増やす
	/// </summary>
	public void Assign()
	{
		catCount++;
	}

	/// <summary>
	/// 使っているキャラを減らす
	/// </summary>
	public void Release()
	{
		catCount--;
	}


	public void ResetUsingFlag()
	{
		// Clears every route's isUsing flag and leaves lastUseTime unchanged.
		foreach (var route in routes)
		{
			route.isUsing = false;
		}
	}
}
