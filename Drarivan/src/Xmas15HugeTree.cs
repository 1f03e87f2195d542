/*
 * Runs a large decorative tree that characters enter through numbered entry points, each tracked
 * as a bit in used. simultaneousUse decides whether one character locks the whole tree or each
 * entry point is locked separately. Every enabled tree registers in a static list, which serves
 * random tree selection and a shared looping sound. That sound starts with the first playing tree,
 * and once none is playing it stops and the main BGM returns. Taps, and a timer in FixedUpdate,
 * play the tree's ball animations, the small ornament animations and particle bursts. An ornament
 * that has an Actor also turns that character through the Move coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Xmas15HugeTree : DecopartsManager
{
    public Vector3 BaseOffset = new Vector3(0, 0, 0.012f);//ひとまず

    /// <summary>ルート定義</summary>
    [System.Serializable]
    public class RoutineParam
    {
        public Xmas15Tips Tips;//ちっちゃいツリー、アクションタイプ:SIT_ADDTIPS以外の場合はnull
        public ActionType CType;//アクションタイプ
        //ツリーの挙動
        public Vector3 entryPoint;//入り口pos
        public Vector3 middlePoint;//踊るひとが通る場所のpos
        public Vector3 actionPoint;//動く場所pos
        public Vector3 endPoint;//出てくる場所pos
        
        /// <summary>
        /// index is the entry point used; useFlag is its bit, 1 &lt;&lt; index, which is handed
        /// back to Finish.
        /// </summary>
        public int index;
        public int useFlag;
    }
    [SerializeField]
    private System.Collections.Generic.List<RoutineParam> m_HasRoute = null;

    //アクションタイプ
    public enum ActionType
    {
        SIT_NORMAL = 0,//なんもなし
        SIT_ADDTIPS,//飾りをつける（おひしさま、ブーツ）挿入後を始める
        SING,//どがーんと出てくる（おひしさま、ブーツのイベント時、セリフイベント時　挿入前を始める）
    }

    /// <summary>おまけのツリーのパーツタイプ</summary>
    public enum HugeTreeTipsType
    {
        PRESENT = 0,//プレゼント
        BOOT//長靴
    }
    /// <summary>アニメの動き方</summary>
    public enum AnimeType
    {
        ROTATE = 0,//ぐるぐる
        SCALE//でかくなったりちっちゃくなったり
    }

    /// <summary>おまけのツリーのパーツの制御クラス</summary>
    [System.Serializable]
    public class Xmas15Tips
    {
        /// <summary>
        /// Base clip names; a BOOT ornament plays the same name with "Boot" appended.
        /// </summary>
        public string RotateAnimeName = "XMAS2015HUGETREE_MiniTipsRot";//くるくる
        public string ScaleAnimeName = "XMAS2015HUGETREE_MiniTipsScale";//モコモコ
        //外部アセットを取り込んだプレハブで他のボーンと統合されてしまっているので自力更新
        public Transform[] Tr;
        public Vector3 Position;//設置pos
        public HugeTreeTipsType PType = HugeTreeTipsType.PRESENT;//パーツの形（プレゼントか長靴か）
        public AnimeType AType = AnimeType.ROTATE;//アニメの形式
        public Character Actor = null;//キャラに取り付く場合のキャラ

        public bool IsTangle//キャラ連携のフラグ
        {
            get { return Actor != null; }
        }

        public float RotateZ = 0;//取り付いているキャラと同様のZ挙動　0なら通常のくるくる（今回は使わない）
		public float MoveRotateZ = 0;//キャラを回転する場所のZ角度
		public bool IgnoreRotate = false;	// キャラの回転を滑らかにしない

		public float MoveEndTime = 0.4f;//キャラの回転を終わらせる時間

		public float RotatePercent = 0.98f;//キャラにおもちゃを振らせる率

		public void TargetRotateClear()
		{
            for (int i = 0; i < Tr.Length; i++)
            {
                Tr[i].transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// おもちゃを踊らせながらキャラの角度を制御
        /// </summary>
        /// <param name="pTr">おもちゃのtr</param>
        /// <param name="pTime">キャラを制御する時間（おもちゃの踊っている時間）</param>
        /// <param name="pTurn">キャラを左右逆に制御するか</param>
        /// <returns></returns>
        public IEnumerator Move(Transform pTr,float pTime,bool pTurn)
        {
            float t = 0f;
            Quaternion que = Quaternion.Euler(new Vector3(0f, 0f, pTurn ? -MoveRotateZ :MoveRotateZ));
            Quaternion endQue = Quaternion.Euler(new Vector3(0f, 0f, pTurn ? -RotateZ : RotateZ));

            while(t < pTime)
            {
                t += Time.deltaTime;
                //おもちゃの回転率をキャラに反映
                if (IsTangle)
                {
                    Actor.transform.rotation = Quaternion.Lerp(que, pTr.rotation, RotatePercent);
                }
                yield return null;
            }
            //最終調整
            if (RotateZ != 0f)
            {
                for (float _t = 0f; _t < MoveEndTime; _t += Time.deltaTime)
                {
                    //おもちゃの回転率をキャラに反映
                    if (IsTangle)
                    {
                        // The start of each lerp is the current rotation, so the gap closes faster
                        // than linearly. With MoveEndTime 0.4 and _t at 0.2, a frame moves half of
                        // what remains.
                        Actor.transform.rotation = Quaternion.Lerp(Actor.transform.rotation, endQue, _t / MoveEndTime);
                    }
                    yield return null;
                }
            }
            else
            {
                if (IsTangle)
                {
                    Actor.transform.rotation = endQue;
                }
            }
            yield return null;
        }
    }
    [SerializeField]
    private Vector3[] m_EntryPoints;
    [SerializeField]
    private Vector3[] m_MiddlePoints;
    [SerializeField]
    private Vector3[] m_ActionPoints;
    [SerializeField]
    private Vector3[] m_EndPoints;
    [SerializeField]
    private ActionType[] m_ActionTypes;
    [SerializeField]
    private Xmas15Tips[] m_Tips;
    [SerializeField]
    private SoundManager.SE m_BellSE;
    
    [SerializeField]
    private bool simultaneousUse;
    /// <summary>
    /// Bitmask of taken entry points, bit i for m_EntryPoints[i]; set in IsUsable and cleared in
    /// Finish.
    /// </summary>
    private int used;
    [SerializeField]
    private UnityEngine.Animation[] tapAnimations;
    [SerializeField]
    private Animation m_DecoAnimation = null;

    public float waitTimeOnTop = 0.5f;
    public float minPlayTime = 10.0f;
    public float maxPlayTime = 20.0f;

    /// <summary>
    /// Registry of enabled trees: OnEnable adds and OnDestroy removes. The static selection and the
    /// shared sound checks read it across all trees.
    /// </summary>
    private static List<Xmas15HugeTree> Xmas15HugeTrees = new List<Xmas15HugeTree>();

    public CharacterState changeState = CharacterState.Decoparts_Xmas15HugeTree;
    public float SitTime = 0.4f;
    public Vector3 SitdownOffset;
    [SerializeField]
    private float m_SwingTime = 1.4f;
    [SerializeField]
    private float m_Speed = 0.6f;

    public System.Collections.Generic.List<RoutineParam> HasRoute
    {
        get
        {
            return m_HasRoute;
        }
    }
    public bool Playing
    {
        get;
        set;
    }
    [SerializeField]
    private ParticleEmitter[] tapParticleLists;
    [SerializeField]
    private ParticleEmitter[] effectLists;
    /// <summary>
    /// Counts up in FixedUpdate while this tree is not playing. Passing m_AnimationTime triggers
    /// DecoMove and restarts the count.
    /// </summary>
    [SerializeField]
    private float m_IntervalTimer;
    [SerializeField]
    private float m_AnimationTime = 20.0f;
    public float RotateTime = 10.0f;
    [SerializeField]
    private bool enableBaseRoute = false;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return this.used != 0;
    }

    public override bool IsAllBusy()
    {
        // Exclusive mode counts as full once any bit is taken. Shared mode is full only when every
        // bit is set; with three entry points that means used == (1 << 3) - 1 = 7.
        return (!this.simultaneousUse && this.used != 0) || (this.simultaneousUse && this.used == (1 << m_EntryPoints.Length) - 1);
    }

    public override bool IsPlayingAnimation()
    {
        return !this.simultaneousUse ? this.IsBusy() : this.IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (this.simultaneousUse)
        {
            // Shared mode answers per entry point, while exclusive mode reports every entry point
            // busy as soon as one is taken.
            return (1 << entryPointIndex & this.used) != 0;
        }
        return this.used != 0;
    }

    public void Finish(int pFlag, int pIndex)
    {
        // The sound stops only when this leaves no entry point taken; otherwise HugeTreeStopBGM
        // receives false and does nothing.
        this.used &= ~pFlag;
        //遊んでるよフラグ制御
        HugeTreeStopBGM(!IsBusy());
    }
    private void OnDestroy()
    {
        Xmas15HugeTrees.Remove(this);
    }
    private void OnEnable()
    {
        Xmas15HugeTrees.Add(this);
    }

    protected override void Awake()
    {
        base.Awake();
        this.used = 0;
        Playing = false;
        m_DecoAnimation = GetComponent<Animation>();
    }

    public void KillPlay()
    {
        // Detaches every ornament from its character and zeroes its bones' rotation, then stops
        // the particles and the sound.
        if (m_Tips != null && m_Tips.Length > 0)
        {
            for (int i = 0; i < m_Tips.Length; i++)
            {
                m_Tips[i].Actor = null;
                foreach (Transform tr in m_Tips[i].Tr)
                {
                    tr.rotation = Quaternion.Euler(0f, 0f, 0f);
                }
            }
        }

        Playing = false;
        ParticleReset();
        HugeTreeStopBGM(true);
    }
    // このデコパーツのオブジェクトがない場合、null
    public static Xmas15HugeTree GetRandomDecoHouse()
    {
        if (Xmas15HugeTrees.Count == 0)
        {
        return null;
        }
        // A candidate must still exist, be placed (IsFixed) and have room. One is picked uniformly
        // at random, or null is returned when none qualifies.
        Xmas15HugeTree[] tmp = Xmas15HugeTrees.Where(tree => tree != null && tree.objManager != null && tree.objManager.IsFixed() && !tree.IsAllBusy()).ToArray();
        return tmp.Length > 0 ? tmp[UnityEngine.Random.Range(0, tmp.Length)] : null;
    }


    /// <summary>
    /// 挙動制御
    /// </summary>
    public void DecoMove()
    {
        // The same ball and ornament animations as a tap, but without the bell, particles or the
        // deco animation toggle.
        _TapHandler(false);
        _FindTipsHandler();
    }

    private void FixedUpdate()
    {
        // While this tree is playing, the timer is frozen, so DecoMove runs every m_AnimationTime
        // seconds only on an idle tree.
        if (Playing) { return; }
        m_IntervalTimer += Time.deltaTime;
        if (m_IntervalTimer > m_AnimationTime) 
        {
            m_IntervalTimer = 0;
            DecoMove();
        }
    }

    /// <summary>
    /// 親クラス継承
    /// </summary>
    public override void TapAction(){
		base.TapAction();
        _TapHandler(true);
        _FindTipsHandler();
        _TapParticle();
        _DecoTapHandler();
    }

    /// <summary>ツリー触った時のボールの挙動</summary>
    private void _TapHandler(bool pSound)
    {
        if (tapAnimations != null && tapAnimations.Length > 0)
        {
            for (int i = 0; i < tapAnimations.Length; i++)
            {
                // Only idle animations restart, so repeated taps never cut a running one short.
                // With sound on, each restarted animation also rings the bell.
                if (!tapAnimations[i].isPlaying)
                {
                    tapAnimations[i].Play();
                    if (pSound)
                    {
                        _PlayBell();
                    }
                }
            }
        }
    }
    /// <summary>おまけのツリーの挙動</summary>
    private void _FindTipsHandler()
    {
        if (m_Tips != null && m_Tips.Length > 0)
        {
            for (int i = 0; i < m_Tips.Length; i++)
            {
                if (m_Tips[i].AType == AnimeType.ROTATE)
                {
                    var AnimeName = m_Tips[i].PType == HugeTreeTipsType.BOOT ?
                                          m_Tips[i].RotateAnimeName + "Boot" :
                                          m_Tips[i].RotateAnimeName;
                    foreach(Transform tr in m_Tips[i].Tr){
                        //Resourceの場合Componentが倍になるので、厳密な取得
                        Animation removeAnim = tr.GetComponent<Animation>();
                        if (removeAnim != null && !removeAnim.isPlaying)
                        {
                            removeAnim.Play(AnimeName);
                            if (m_Tips[i].IsTangle)
                            {
                                // The character is driven for the length of that Animation
                                // component's clip, with the turn state mirroring its angles.
                                StartCoroutine(m_Tips[i].Move(tr, removeAnim.clip.length, IsTurned()));
                            }
                        }
                    }
                }
                else if (m_Tips[i].AType == AnimeType.SCALE)
                {
                    //スケール制御はしてないので、消す場合ここから作る
                    foreach (Transform tr in m_Tips[i].Tr)
                    {
                        //Resourceの場合Componentが倍になるので、厳密な取得
                        Animation scaleAnim = tr.GetComponent<Animation>();

                        if (scaleAnim != null && !scaleAnim.isPlaying)
                        {
                        }
                    }
                }
                
            }
        }
    }
    /// <summary>パーティクル</summary>
    private void _TapParticle()
    {
        if(tapParticleLists != null && tapParticleLists.Length > 0)
        {
            // Picks one emitter at random and does nothing if it is already emitting. Integer
            // Random.Range excludes the upper bound, so the burst lasts 1, 2 or 3 seconds.
            int index = UnityEngine.Random.Range(0, tapParticleLists.Length);
            ParticleEmitter emitter = tapParticleLists.ElementAt<ParticleEmitter>(index);
            if (!emitter.emit)
            {
                emitter.emit = true;
                StartCoroutine(ParticleWait(emitter,UnityEngine.Random.Range(1,4)));
            }
        }
    }
    /// <summary>タップした時の見た目の挙動</summary>
    private void _DecoTapHandler()
    {
        // The tree's own animation stays enabled only while no character is using it.
        m_DecoAnimation.enabled = !IsBusy();
    }

    private IEnumerator ParticleWait(ParticleEmitter particle,float time)
    {
        yield return new WaitForSeconds(time);
        particle.emit = false;
    }
    /// <summary>アニメ、パーティクルstop</summary>
    public void ParticleReset()
    {
        if (tapParticleLists != null && tapParticleLists.Length > 0)
        {
            foreach (ParticleEmitter tmp in tapParticleLists)
            {
                tmp.emit = false;
            }
        }
        if (effectLists != null && effectLists.Length > 0)
        {
            foreach (ParticleEmitter tmp in effectLists)
            {
                tmp.emit = false;
            }
        }
    }

    /// <summary>ツリーのエフェクト制御作成</summary>
    public void CreateEffect()
    {
        if (effectLists != null && effectLists.Length > 0)
        {
            int index = UnityEngine.Random.Range(0, effectLists.Length);
            ParticleEmitter emitter = effectLists.ElementAt<ParticleEmitter>(index);
            if (!emitter.emit)
            {
                emitter.emit = true;
                StartCoroutine(ParticleWait(emitter, UnityEngine.Random.Range(1, 4)));
            }
        }
        DecoMove();
    }

    /// <summary>ベルの音</summary>
    private void _PlayBell()
    {
        // Stopping first makes the bell start again from the beginning when taps come quickly.
        SoundManager.GetInstance().StopSE(m_BellSE);
        SoundManager.GetInstance().Play(m_BellSE);

    }
    /// <summary>音消す程かどうか</summary>
    private bool CanStopBgm()
    {
        // True when no registered tree is playing. It decides both whether to start the shared
        // loop and whether to stop it.
        return Xmas15HugeTrees.Where(arg => arg.Playing).Count() == 0;
    }
    /// <summary>音制御(再生)</summary>
    public void HugeTreePlayBGM()
    {
        if (Playing) { return; }
        // Only the first tree to play starts the loop, keyed to this object's sub index, and fades
        // out the main BGM. Later trees just mark themselves as playing.
        if (CanStopBgm())
        {
            SoundManager.GetInstance().PlayLoop(this.bgm, SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
            SoundManager.GetInstance().FadeoutBGM(1.0f,null);
        }
        Playing = true;
    }
    /// <summary>音制御(停止）</summary>
    public void HugeTreeStopBGM(bool busy)
    {
        if (busy) {
            Playing = false;
            //流れるのが早すぎるので屁理屈だけどオブジェクトのパターン分けで削除してみた。
            AudioSource[] soundAll = SoundManager.GetInstance().GetComponentsInChildren<AudioSource>();
            foreach(AudioSource sound_1 in soundAll)
            {
                // Only children named "SE(Clone)_" followed by this tree's coordinate are
                // destroyed, so sounds tied to other coordinates stay.
                if(sound_1.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord)
                {
                    Destroy(sound_1.gameObject);
                }
            }
            // The shared loop stops only when no tree is still playing. If no BGM is current after
            // that, the main BGM fades back in.
            if (CanStopBgm()) {
                SoundManager.GetInstance().StopSE(this.bgm);
                if (SoundManager.GetInstance().getCurrentBGM() == null)
                {
                    SoundManager.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(), null);

                }
            }
        }
    }
    /// <summary>ツリーが踊る時間</summary>
    public float GetPlayTime()
    {
        // The float overload includes both ends, so a play lasts between minPlayTime and
        // maxPlayTime seconds, 10 to 20 by default.
        return UnityEngine.Random.Range(minPlayTime, maxPlayTime); ;
    }

    //キャラクターが入ってくるかチェック
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        var relativePos = chara.transform.localPosition - this.transform.localPosition;
        
        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
			{
                var entryPoint = this.RevisionTurn(m_EntryPoints[i]);

				var flag = 1 << i;
				if ((flag & this.used) != 0)
				{
					continue;
				}

				// An entry point out of range is skipped and the next one is tried, so a character
				// can be given any free entry point close enough.
				if ((entryPoint - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}
				{
					// The bit is claimed before returning, so later checks see this entry point as
					// taken until Finish clears it.
					this.used |= flag;
                    var param = new RoutineParam();
                    param.entryPoint = this.RevisionTurn(m_EntryPoints[i]);
                    // The middle, action and end arrays and m_ActionTypes are all indexed with i,
                    // so each needs as many entries as m_EntryPoints.
                    param.middlePoint = this.RevisionTurn(m_MiddlePoints[i]);
                    param.actionPoint = this.RevisionTurn(m_ActionPoints[i]);
                    param.endPoint = this.RevisionTurn(m_EndPoints[i]);
                    param.CType = m_ActionTypes[i];
                    param.useFlag = flag;
                    param.index = i;
                    // Only SIT_ADDTIPS routes carry an ornament; every other route leaves Tips
                    // null.
                    if (param.CType == ActionType.SIT_ADDTIPS && m_Tips[i]!= null)
                    {
                        param.Tips = m_Tips[i];
                    }
                    return CreateParam(changeState, param);
                }
            }
        }
        return null;
    }
}
