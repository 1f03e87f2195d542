/*
 * Runs one mole sprite through a small state machine: it pops up, idles for a random 30–120 s,
 * squashes when tapped, shrinks away, and then waits to be destroyed. A normal mole takes a single
 * tap. A big mole counts taps until it has been tapped for 5 s in total, and its seed reward grows
 * with that count. When the shrink finishes, EndAnimation may lot seeds and bonus items and starts
 * WaitDestroy. WaitDestroy destroys the object only after ExpStar children and pending seed drops
 * are gone, and OnDestroy then frees the map coordinate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoleAnimationManager : TransientObjectManager {

    public enum AnimState {
        NONE = -1,
        START,
        TOUCH,
        WAIT,
        END,
        WAIT_DESTROY
    }

    public Vector2Int   m_Coord;
    public exSprite     m_MoleSprite;
    public bool         m_IsBigAnimal;
    public ParticleEmitter m_Particle;
	public FlowerSeed   m_FlowerSeedPrefab;

    // internal use.
    float               m_DeltaTime;
    /// <summary>
    /// Defaults to START, because START is the enum value 0, so a new mole pops up on its first
    /// frame.
    /// </summary>
    AnimState           m_AnimState;
	float				m_RandomWait;
	bool				m_IsTouched;
    /// <summary>
    /// Both this value and the return time are overwritten in Start: a big mole gets 0.03 and 0.2
    /// s, a normal mole 0.01 and 1 s.
    /// </summary>
    float               m_MoleScale = 0.02f;
    float               m_MoleReturnTime = 1f;
    /// <summary>
    /// Time since the first tap on a big mole; once it passes m_BigMoleLimit, taps are ignored and
    /// the mole is forced to END.
    /// </summary>
    float               m_BigMoleTimer = 0f;
    float               m_BigMoleLimit = 5f;
    public TextMeshHelper m_Counter = null;
    int                 m_TouchCount = 0;
    /// <summary>
    /// Number of seed-drop coroutines still running; WaitDestroy will not destroy the mole while
    /// this is nonzero.
    /// </summary>
    int                 m_PendingSeeds = 0;

	//-------------------------------------------
	void Start()
	{
		m_RandomWait = UnityEngine.Random.Range(30f, 120f);
        m_MoleScale = m_IsBigAnimal ? 0.03f : 0.01f;
        m_MoleReturnTime = m_IsBigAnimal ? 0.2f : 1f;
        m_BigMoleTimer = 0;
        m_TouchCount = 0;
        if (m_Counter != null)
        {
            m_Counter.gameObject.SetActive(false);
        }
	}

	//-------------------------------------------
	void Update()
	{
        // The timer runs through both the TOUCH and WAIT states after the first tap, so a big mole
        // leaves 5 s after it was first tapped even if tapping continues.
        if(m_IsBigAnimal && m_IsTouched && m_AnimState != AnimState.END && m_AnimState != AnimState.WAIT_DESTROY)
        {
            m_BigMoleTimer += Time.deltaTime;
            if (m_BigMoleTimer > m_BigMoleLimit)
            {
                m_AnimState = AnimState.END;
            }
        }

		switch (m_AnimState)
		{
		case AnimState.START:
			StartAnimation();
			break;
		case AnimState.WAIT:
			WaitAnimation();
			break;
		case AnimState.TOUCH:
			TouchAnimation();
			break;
		case AnimState.END:
			EndAnimation();
			break;
		case AnimState.WAIT_DESTROY:
			break;
		}
	}

	//-------------------------------------------
	void StartAnimation()
	{
		// The step is per frame, not per second, so the pop-up always takes 5 frames as the sprite
		// height lerps from 0 to full.
		m_DeltaTime += 0.2f;
        m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, 0), new Vector2(m_MoleScale, m_MoleScale), m_DeltaTime);
		if (m_DeltaTime >= 1.0f)
		{
			m_DeltaTime = 0;
			m_AnimState = AnimState.WAIT;
		}
	}

	//-------------------------------------------
	void WaitAnimation()
	{
		// After a big mole returns from TOUCH, this count starts again from 0 against the same
		// m_RandomWait.
		m_DeltaTime += Time.deltaTime;
		if (m_DeltaTime >= m_RandomWait)
		{
			m_DeltaTime = 0;
			m_AnimState = AnimState.END;
		}
	}


	//-------------------------------------------
	void TouchAnimation()
	{
		m_DeltaTime += Time.deltaTime;

        // For the first m_MoleReturnTime seconds the sprite squashes, then it holds full size, and
        // at 2 s the state changes. A big mole goes back to WAIT while its timer is within the
        // limit; otherwise the mole goes to END.
        if (m_DeltaTime >= 2.0f)
        {
            m_DeltaTime = 0;
            m_MoleSprite.transform.localEulerAngles = Vector3.zero;
            if(m_IsBigAnimal && m_BigMoleTimer <= m_BigMoleLimit)
            {
                m_AnimState = AnimState.WAIT;
            }
            else
            {
                m_AnimState = AnimState.END;
            }
        }
        else if (m_DeltaTime >= m_MoleReturnTime)
        {
            // Both ends of this lerp are the same full-size vector, so the sprite is simply held
            // at full scale.
            m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale), m_DeltaTime - m_MoleReturnTime);
        }
        else
        {
            // Reaches half height after 0.1 s because of the ×10 factor; for a big mole at 0.05 s,
            // y = lerp(0.03, 0.015, 0.5) = 0.0225.
            m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, m_MoleScale / 2), m_DeltaTime * 10);
        }
	}

	//-------------------------------------------
	void EndAnimation()
	{
		// Time runs three times faster here. The lerp clamps at 1, so the sprite is flat after
		// about 0.33 s, and the rewards run at about 0.67 s.
		m_DeltaTime += Time.deltaTime * 3f;
        m_MoleSprite.scale = Vector2.Lerp(new Vector2(m_MoleScale, m_MoleScale), new Vector2(m_MoleScale, 0), m_DeltaTime);
		if (m_DeltaTime >= 2.0f)
		{
            // A big mole reduces the mole count here whether or not it was tapped; a normal mole
            // does so in OnTouch instead.
            if (m_IsBigAnimal)
            {
                // Mole is away after this ...
                AnimalController.sInstance.DecrementMoleCount();

                // when mole was touched.
                if (m_IsTouched == true)
                {
                    if (TutorialController.IsTutorialEnd("SearchSeed"))
                    {
                        // Integer division, so a tap count below BIG_MOLE_SEED_RATIO gives no
                        // lots; the result is capped at BIG_MOLE_MAX_COUNT.
                        int seedCount = Mathf.Clamp(m_TouchCount / FlowerBedSettings.BIG_MOLE_SEED_RATIO, 0, FlowerBedSettings.BIG_MOLE_MAX_COUNT);
                        List<Pair<ItemList, int>> seeds = new List<Pair<ItemList, int>>();

                        for (int i = 0; i < seedCount; i++)
                        {
                            seeds.Add(FlowerBedSettingsUtil.I.LotBigMole());
                        }
                        WebRequest.sInstance.sendTapBigMoleActionLog(seeds, m_TouchCount);
                        // The seeds are logged first and then spawned gradually by a coroutine,
                        // which WaitDestroy waits for through m_PendingSeeds.
                        StartCoroutine(_DropItems(seeds));
                    }

                    if(EL_Singleton<BonusItemController>.I != null)
                    {
                        // Each result carries a count, and it is expanded into that many single
                        // entries for ShowDropItem at the mole position.
                        List<BonusItemController.ResultData> dropItem = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.MOLE_CRAB, ItemList.NONE, 1);
                        if (dropItem != null && dropItem.Count > 0)
                        {
                            List<ItemList> showItems = new List<ItemList>();
                            foreach (var item in dropItem)
                            {
                                for (int i = 0; i < item.count; i++)
                                {
                                    showItems.Add(item.item);
                                }
                            }
                            EL_Singleton<BonusItemController>.I.ShowDropItem(showItems, transform.position);
                        }
                    }
                }
            }
            else if (m_IsTouched)
            {
                // A tapped normal mole gives seeds only after the SearchSeed tutorial, and then
                // only with probability NORMAL_MOLE_SEED_RATE.
                if (TutorialController.IsTutorialEnd("SearchSeed") && UnityEngine.Random.value < FlowerBedSettings.NORMAL_MOLE_SEED_RATE)
                {
                    Pair<ItemList, int> seed = FlowerBedSettingsUtil.I.LotNormalMole();

                    WebRequest.sInstance.sendTapMoleActionLog((int)seed.Key, seed.Value);
                    StartCoroutine(_AutoGetSeedAnimation(seed));
                }
                if (EL_Singleton<BonusItemController>.I != null)
                {
                    List<BonusItemController.ResultData> dropItem = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.MOLE_CRAB, ItemList.NONE, 1);
                    if (dropItem != null && dropItem.Count > 0)
                    {
                        List<ItemList> showItems = new List<ItemList>();
                        foreach (var item in dropItem)
                        {
                            for (int i = 0; i < item.count; i++)
                            {
                                showItems.Add(item.item);
                            }
                        }
                        EL_Singleton<BonusItemController>.I.ShowDropItem(showItems, transform.position);
                    }
                }
            }

            // WAIT_DESTROY makes Update do nothing, so this reward block and WaitDestroy run only
            // once per mole.
            StartCoroutine(WaitDestroy());
			m_AnimState = AnimState.WAIT_DESTROY;
		}
	}
	
    //-------------------------------------------
	public override void DestoryObject()
	{
        // Destroying the GameObject triggers OnDestroy, which unregisters the coordinate.
        Destroy(gameObject);
    }

    //-------------------------------------------
    void OnDestroy()
	{
		MapController.sInstance.UnregisterTransientCoords(m_Coord);
	}

    //-------------------------------------------
    public void OnTouch()
	{
        if(m_IsBigAnimal == true)
        {
            // Taps after the big-mole limit do nothing, not even the effects below.
            if(m_BigMoleTimer > m_BigMoleLimit)
            {
                return;
            }
            if(m_Particle != null)
            {
                m_TouchCount += 1;
                if (m_TouchCount > 0)
                {
                    // Counter style by tap count: 1–9 is white at 0.2, 10–19 is yellow at 0.3, and
                    // 20 or more is pink at 0.4.
                    m_Counter.GetComponent<TextMesh>().characterSize = (m_TouchCount >= 20 ? 0.4f : (m_TouchCount >= 10 ? 0.3f : 0.2f));
                    m_Counter.Color = (m_TouchCount >= 20 ? new Color(0.976f, 0.275f, 0.435f) : (m_TouchCount >= 10 ? Color.yellow : Color.white));
                    m_Counter.SetText(m_TouchCount.ToString());
                    m_Counter.GetComponent<Animation>().Play("Counter");
                    m_Counter.gameObject.SetActive(true);
                }
                StartCoroutine(OneShotParticle());
            }
        }
        else
        {
            // A normal mole reacts only to its first tap; later taps return before any effect or
            // state change.
            if (m_IsTouched == true)
            {
                return;
            }
            
            m_MoleSprite.GetComponent<exSpriteAnimation>().Stop();

            // Mole is away after this ...
            AnimalController.sInstance.DecrementMoleCount();
        }

        // Every accepted tap spawns an ExpStar, plays a sound and restarts the TOUCH timer from 0,
        // so each big-mole tap replays the squash.
        m_IsTouched = true;

        GameController.CreateExpStar(gameObject, ItemList.WHEAT);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2, -1);

        m_DeltaTime = 0;
        m_AnimState = AnimState.TOUCH;
    }

    IEnumerator OneShotParticle()
    {
        m_Particle.emit = true;
        yield return new WaitForSeconds(0.3f);
        m_Particle.emit = false;
    }

    // destroy this mole after child object (craps) are destroyed.
    IEnumerator WaitDestroy()
    {
        // Elapsed time used to stop checking for ExpStar children after 5 s.
        float waitTime = 0;
        if (m_IsTouched == true)
        {
            if(m_IsBigAnimal)
            {
                AchievementController.sInstance.Overwrite("MAX_TAP_BIG_MOLE", m_TouchCount);
            }
            else
            {
                AchievementController.sInstance.CountUp("DESTROY_MOLE", 1);
            }
        }
        // Waits while ExpStar clones are still children so they are not destroyed with the mole;
        // after 5 s the count stays 0 and the loop ends once pending seed drops are done.
        while (true)
        {
            int childNum = 0;
            waitTime += Time.deltaTime;
            if (waitTime < 5.0f)
            {
                // The loop yields a frame for each matching child, so one pass over n stars spans
                // n frames.
                foreach (Transform child in transform)
                {
                    if (child.name == "ExpStar(Clone)")
                    {
                        childNum++;
                        yield return null;
                    }
                }
            }
            if(childNum == 0)
            {
                // With no stars left but seeds still dropping, the loop yields a frame and checks
                // again.
                if (m_PendingSeeds == 0)
                {
                    break;
                }
                yield return null;
            }
        }

        DestoryObject();
    }

    IEnumerator _DropItems(List<Pair<ItemList, int>> seeds)
    {
        // This coroutine holds its own count while it starts the seed coroutines, so
        // m_PendingSeeds never reads 0 between two seed drops.
        m_PendingSeeds++;
        foreach (var seed in seeds)
        {
            StartCoroutine(_AutoGetSeedAnimation(seed));
            yield return new WaitForSeconds(0.3f);
        }
        m_PendingSeeds--;
    }

    IEnumerator _AutoGetSeedAnimation(Pair<ItemList, int> seed)
    {
        m_PendingSeeds++;
        // One seed object is spawned for each unit of seed.Value, each holding a quantity of 1, at
        // 0.2 s intervals.
        for (int i = 0; i < seed.Value; i++)
        {
            FlowerSeed seedObj 
                = Instantiate(m_FlowerSeedPrefab);

            // Each seed is parented under the flower seed box rather than the mole, so destroying
            // the mole does not remove it.
            seedObj.transform.parent = GameController.sInstance.m_FlowerSeedBox.transform;
            seedObj.transform.position = transform.position;
            seedObj.transform.localScale = Vector3.one;
            seedObj.gameObject.SetActive(true);
            seedObj.SetItem(seed.Key, 1);

            seedObj.StartToShutterAnimation(seed);
            yield return new WaitForSeconds(.2f);
        }
        m_PendingSeeds--;
    }
}
