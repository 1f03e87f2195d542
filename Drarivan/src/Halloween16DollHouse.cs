/*
 * Drives a doll-house decoration that characters use through numbered entry points, one per
 * ACTION_TYPE value. IsUsable claims a free entry point near the character by setting its bit in
 * m_UsedMask and returns a RoutineParam. Finish clears that bit, and the busy queries all read the
 * same mask. The Start/Stop methods play or reset room props, with the table props shared through
 * a request counter. Awake also starts the smoke and three ghost coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Halloween16DollHouse : DecopartsManager
{
	/// <summary>
	/// Per-use data handed to the character state; index and actionType are the same entry-point
	/// number, and useMask is its single bit for Finish.
	/// </summary>
	public class RoutineParam
	{
		public ACTION_TYPE actionType;
		public int index;
		public int useMask;
	}
	
	/// <summary>
	/// IsUsable casts its loop index straight to this enum, so m_EntryPointList[i] must be the
	/// entry point for value i.
	/// </summary>
	public enum ACTION_TYPE
	{
		ROCKINGCHAIR = 0,
		SLEEPBED,
		TABLE1,
		TABLE2,
		TABLE3,
	}
	
	[SerializeField]
	public List<Vector3> m_EntryPointList = new List<Vector3>();
	
	[SerializeField]
	public List<Vector3> m_ExitPointList = new List<Vector3>();
	
	public List<Vector3> EntryPointList
	{
		get
		{
			return TransformPointList(m_EntryPointList);
		}
	}
	
	public List<Vector3> ExitPointList
	{
		get
		{
			return TransformPointList(m_ExitPointList);
		}
	}
	
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPointList).ToArray();
	}
	
	[SerializeField]
	private Transform m_SmokePos;
	
	private ParticleEmitter	 m_SmokeParticle;
	
	[SerializeField]
	private List<GameObject> m_Window;
	
	[SerializeField]
	public exSpriteAnimation m_RockingChairFront;
	
	[SerializeField]
	public exSpriteAnimation m_RockingChairBack;

	[SerializeField]
	public List<Animation> m_Books;

	[SerializeField]
	private Animation m_Futon;
	
	[SerializeField]
	private Animation m_Cushion;
	
	[SerializeField]
	private List<GameObject> m_Lamp;
	
	[SerializeField]
	private List<Animation> m_Ghost;
	
	[SerializeField]
	private Animation m_Chandelier;
	
	[SerializeField]
	private Animation m_Bucket;
	
	[SerializeField]
	private Animation m_CandlestickBack;
	
	[SerializeField]
	private Animation m_Soup;
	
	[SerializeField]
	private Animation m_CandlestickFront;
	
	[SerializeField]
	private Animation m_ClocheFront;
	
	[SerializeField]
	private Animation m_Picture1;
	
	[SerializeField]
	private Animation m_Picture2;
	
	[SerializeField]
	private Transform m_GhostBox;
	
	[SerializeField]
	private GameObject m_GhostPrefab;
	
	/// <summary>
	/// Bit i is set while entry point i is taken; slots 0 and 2 in use give 0b101 = 5.
	/// </summary>
	private int m_UsedMask;

	protected override void Awake()
	{
		base.Awake();

		m_UsedMask = 0;

		EnableSmoke();
		
		// Each coroutine owns its own ghost instance, so three ghosts float independently.
		for (int i = 0;i < 3;++i) {
			StartCoroutine(_Ghost());
		}
	}
	
	/// <summary>
	/// Spawns one ghost under m_GhostBox and loops forever. Once its sprite alpha reaches zero, it
	/// moves the ghost to a random spot (x -5..5, y 3..15), waits 1 to 10 seconds and replays a
	/// ghost clip.
	/// </summary>
	private IEnumerator _Ghost()
	{
		yield return new WaitForSeconds(Random.Range(0.0f,2.0f));
		
		GameObject game = Instantiate(m_GhostPrefab);
		exSprite sprite = game.transform.FindChild("Sprite").GetComponent<exSprite>();
		exSpriteAnimation spriteAnimation = game.transform.FindChild("Sprite").GetComponent<exSpriteAnimation>();
		Animation animation = game.transform.FindChild("Sprite").GetComponent<Animation>();
		
		game.transform.parent = m_GhostBox;
		game.SetActive(true);
		game.transform.localScale = Vector3.one;
		game.transform.localPosition = new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(3.0f, 15.0f), -1.0f);
		// Integer Random.Range excludes the upper bound, so the clip suffix is 1, 2 or 3.
		int animeIndex = Random.Range(1,4);

		spriteAnimation.Play("HALLOWEEN16DOLLHOUSE_Ghost" + animeIndex);
		animation.Play("HALLOWEEN16DOLLHOUSE_Ghost" + animeIndex);
		
		while(true)
		{
			// Exact zero is the trigger, so the ghost moves only after its clip has faded it fully
			// out.
			if(sprite.color.a != 0.0f)
			{
				yield return null;
				continue;
			}
			
			game.transform.localPosition = new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(3.0f, 15.0f), -1.0f);
			
			yield return new WaitForSeconds(Random.Range(1.0f,10.0f));
			animeIndex = Random.Range(1,4);

			spriteAnimation.Play("HALLOWEEN16DOLLHOUSE_Ghost" + animeIndex);
			animation.Play("HALLOWEEN16DOLLHOUSE_Ghost" + animeIndex + (!IsTurned() ? string.Empty : "___turn"));
			// The two frame waits come before the alpha check resumes, giving the new clip time to
			// raise alpha above zero.
			yield return null;
			yield return null;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Releases the slots whose bits are set in useMask, normally the RoutineParam.useMask from
	/// IsUsable; clearing a free bit changes nothing.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UsedMask &= ~useMask;
	}

	/// <summary>
	/// Returns null when every slot is taken or no free entry point lies within
	/// ENTRY_DISTANCE_LIMIT_SQR; otherwise it claims the first match in enum order. Example: slots
	/// 0 and 1 busy, character near entry 2 gives TABLE1, index 2, useMask 4.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(IsAllBusy()) {
			return null;
		}

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		for(int i = 0;i < System.Enum.GetNames(typeof(ACTION_TYPE)).Length;++i) {
			if(IsBusyByEntryPoint(i)) {
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPointList[i]);
			if((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.actionType = (ACTION_TYPE)i;
			param.index = i;
			param.useMask = 1 << i;

			// The slot is claimed here, before the character arrives, so a second character cannot
			// pick it.
			m_UsedMask |= param.useMask;

			return CreateParam(CharacterState.Decoparts_Halloween16DollHouse,param);
		}

		return null;
	}
	
	public void EnableSmoke()
	{
		if(m_SmokeParticle == null) {
			m_SmokeParticle = (GameObject.Instantiate(Resources.Load("Smoke/Smoke")) as GameObject).GetComponent<ParticleEmitter>();
			m_SmokeParticle.transform.parent = m_SmokePos;
			m_SmokeParticle.transform.localPosition = Vector3.zero;
			m_SmokeParticle.transform.localScale = Vector3.one;
			m_SmokeParticle.emit = true;
		}
	}
	
	public void DisableSmoke()
	{
		if(m_SmokeParticle != null) {
			m_SmokeParticle.emit = false;
		}
	}
	
	public void EnableLamp()
	{
		m_Lamp[0].SetActive(true);
		m_Lamp[1].SetActive(true);
	}
	
	public void DisableLamp()
	{
		m_Lamp[0].SetActive(false);
		m_Lamp[1].SetActive(true);
	}
	
	public void EnableWindow()
	{
		m_Window[0].SetActive(true);
		m_Window[1].SetActive(false);
	}
	
	public void DisableWindow()
	{
		m_Window[0].SetActive(false);
		m_Window[1].SetActive(true);
	}

	public void StartAnimeRockingChair()
	{
		m_RockingChairFront.Play("HALLOWEEN16DOLLHOUSE_2F_RockingChairFront");
		m_RockingChairBack.Play("HALLOWEEN16DOLLHOUSE_2F_RockingChairBack");
	}

	public bool IsAnimatingRockingChair()
	{
        // Unity's overloaded == treats a destroyed component as null; then this reports true
        // without touching m_RockingChairFront. Only the front sprite is checked.
        if (this == null) return true;
		return m_RockingChairFront.IsPlaying();
	}

	/// <summary>
	/// Stopping alone would freeze the pose mid-swing; the _Reset clips return both sprites to
	/// rest.
	/// </summary>
	public void StopAnimeRockingChair()
	{
		m_RockingChairFront.Stop();
		m_RockingChairFront.Play("HALLOWEEN16DOLLHOUSE_2F_RockingChairFront_Reset");
		m_RockingChairBack.Stop();
		m_RockingChairBack.Play("HALLOWEEN16DOLLHOUSE_2F_RockingChairBack_Reset");
	}
	public void StartAnimeBooks()
	{
		foreach(Animation a in m_Books){
			a.Play("HALLOWEEN16DOLLHOUSE_2F_Book"+ (!objManager.HasTurned ? string.Empty : "___turn"));
		}
	}
	
	public void StartAnimeBed()
	{
		m_Futon.Play("HALLOWEEN16DOLLHOUSE_2F_Futon");
		m_Cushion.Play("HALLOWEEN16DOLLHOUSE_2F_Cushion");
		
		m_Ghost[0].Play("HALLOWEEN16DOLLHOUSE_2F_Ghost");
		m_Ghost[1].Play("HALLOWEEN16DOLLHOUSE_2F_Ghost");
	}
	
	public void StopAnimeBed()
	{
		m_Futon.Stop();
		m_Futon.Play("HALLOWEEN16DOLLHOUSE_2F_Futon_Reset");
		
		m_Cushion.Stop();
		m_Cushion.Play("HALLOWEEN16DOLLHOUSE_2F_Cushion_Reset");
		
		m_Ghost[0].Stop();
		m_Ghost[0].Play("HALLOWEEN16DOLLHOUSE_2F_Ghost_Reset");
		
		m_Ghost[1].Stop();
		m_Ghost[1].Play("HALLOWEEN16DOLLHOUSE_2F_Ghost_Reset");
	}
	
	[SerializeField]
	public RockingChairParam m_RockingChairParam;
	
	/// <summary>
	/// Inspector-set data for the rocking-chair routine. Each property converts its local list
	/// through m_Decoparts, which must be assigned or the getter throws.
	/// </summary>
	[System.Serializable]
	public class RockingChairParam
	{
		public List<float> m_AnimationTimes;
		public List<float> m_AnimationAngles;
		public Halloween16DollHouse m_Decoparts;
		public List<Vector3> m_RoutePointList;
		public List<Vector3> m_SitPointList;
		public List<Vector3> m_ExitRoutePointList;
		public List<Vector3> RoutePointList	{ get { return m_Decoparts.TransformPointList(m_RoutePointList); } }
		public List<Vector3> SitPointList	{ get { return m_Decoparts.TransformPointList(m_SitPointList); } }
		public List<Vector3> ExitRoutePointList	{ get { return m_Decoparts.TransformPointList(m_ExitRoutePointList); } }
	}
	
	[SerializeField]
	public SleepBedParam m_SleepBedParam;
	
	[System.Serializable]
	public class SleepBedParam
	{
		public Halloween16DollHouse m_Decoparts;
		public List<Vector3> m_RoutePointList;
		public List<Vector3> m_SleepPointList;
		public List<Vector3> RoutePointList		{ get { return m_Decoparts.TransformPointList(m_RoutePointList); } }
		public List<Vector3> SleepPointList	{ get { return m_Decoparts.TransformPointList(m_SleepPointList); } }
	}
	
	[SerializeField]
	public List<EatParam> m_EatParamList;
	
	[System.Serializable]
	public class EatParam
	{
		public Halloween16DollHouse m_Decoparts;
		public List<Vector3> m_RoutePointList;
		public List<Vector3> RoutePointList		{ get { return m_Decoparts.TransformPointList(m_RoutePointList); } }
	}
	
	/// <summary>
	/// Outstanding table animation requests, clamped to 0..3.
	/// </summary>
	private int m_RequestCounter;
	
	public bool IsAnimatingTable()
	{
        if (this == null) return true;
		return m_Chandelier.IsPlaying("HALLOWEEN16DOLLHOUSE_1F_Chandelier");
	}
	
	public void StartAnimeTable()
	{
		// Props start only at the third request, and 3 is also the number of TABLE values. Later
		// calls stay at 3 and call Play again.
		m_RequestCounter = Mathf.Min(m_RequestCounter + 1,3);
		if(m_RequestCounter == 3) {
			m_Chandelier.Play("HALLOWEEN16DOLLHOUSE_1F_Chandelier");
			m_Bucket.Play("HALLOWEEN16DOLLHOUSE_1F_Bucket");
			m_CandlestickBack.Play("HALLOWEEN16DOLLHOUSE_1F_CandlestickBack");
			m_Soup.Play("HALLOWEEN16DOLLHOUSE_1F_Soup");
			m_CandlestickFront.Play("HALLOWEEN16DOLLHOUSE_1F_CandlestickFront");
			m_ClocheFront.Play("HALLOWEEN16DOLLHOUSE_1F_Cloche");
			m_Picture1.Play("HALLOWEEN16DOLLHOUSE_1F_Picture1");
			m_Picture2.Play("HALLOWEEN16DOLLHOUSE_1F_Picture2");
		}
	}
	
	public void StopAnimeTable()
	{
		// Props reset only when the count falls back to zero. Example: from 3, two stops leave 1
		// with props running; the third resets them.
		m_RequestCounter = Mathf.Max(m_RequestCounter - 1,0);
		if(m_RequestCounter == 0) {
			m_Chandelier.Stop();
			m_Chandelier.Play("HALLOWEEN16DOLLHOUSE_1F_Chandelier_Reset");
			m_Bucket.Stop();
			m_Bucket.Play("HALLOWEEN16DOLLHOUSE_1F_Bucket_Reset");
			m_CandlestickBack.Stop();
			m_CandlestickBack.Play("HALLOWEEN16DOLLHOUSE_1F_CandlestickBack_Reset");
			m_Soup.Stop();
			m_Soup.Play("HALLOWEEN16DOLLHOUSE_1F_Soup_Reset");
			m_CandlestickFront.Stop();
			m_CandlestickFront.Play("HALLOWEEN16DOLLHOUSE_1F_CandlestickFront_Reset");
			m_ClocheFront.Stop();
			m_ClocheFront.Play("HALLOWEEN16DOLLHOUSE_1F_Cloche_Reset");
			m_Picture1.Stop();
			m_Picture1.Play("HALLOWEEN16DOLLHOUSE_1F_Picture1_Reset");
			m_Picture2.Stop();
			m_Picture2.Play("HALLOWEEN16DOLLHOUSE_1F_Picture2_Reset");
		}
	}
	
	// 使用中かどうか
	public override bool IsBusy() 
	{
		return (m_UsedMask != 0);
	}
	
	// 全エントリーポイントが使用中かどうか
	public override bool IsAllBusy() 
	{
		// One bit per listed entry point; 5 entry points give 31 (0b11111).
		int checkMask = (1 << m_EntryPointList.Count) - 1;
		return ((m_UsedMask & checkMask) == checkMask);
	}
	
	// エントリーポイントが使用中かどうか
	public override bool IsBusyByEntryPoint( int entryPointIndex ) 
	{
		return ((m_UsedMask & (1 << entryPointIndex)) != 0);
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
}
