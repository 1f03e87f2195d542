/*
 * Animates a chopped tree obstacle through three flag-driven phases in Update: a shear wobble per
 * hit, a fall with dust, then a fade that destroys the object. SetChopAction and
 * SetFallsDownAction start the first two phases. The end of the fall turns the map cell into a
 * stump, spawns five experience stars, shows any timber drop and, one second later, starts the
 * fade. DestroyReserve credits the timber and fills m_Timber, which the end of the fall reads when
 * the explorer function is unlocked, so it has to be called before the fall completes.
 */
using System.Collections;
using UnityEngine;

public class ObstacleTreeManager : MonoBehaviour
{
    public int m_NecessaryAxCount = 1; // 必要な斧の回数

    private float m_ShakeRate = 10f;

    public TreeManager m_TreeManager;
    public exSprite m_Root;
    public exSprite m_Shadow;
    public exSprite m_ThisSprite;
    public ParticleEmitter m_CloudOfDustForward;   // 前側砂煙エフェクト
    public ParticleEmitter m_CloudOfDustBack;  // 後ろ側砂煙エフェクト
    public GameObject m_StarSpawnPoint;    // スター発生場所
    public ExplorerTimber m_ExplorerTimberPrefab;
    /// <summary>
    /// Null until DestroyReserve runs; Key is the item and Value the count that the pickup
    /// animation shows.
    /// </summary>
    private Pair<ItemList, int> m_Timber = null;

    private bool m_ChopAnimaFlag;
    private float m_ChopAnimaDeltaTime;
    private float m_ToShear;
    private float m_TurnVal;
    private float m_AttenuationVal;
    private bool m_FallsDownAnimaFlag;
    private float m_FallsDownAnimaDeltaTime;
    private float m_ToAngle;
    private bool m_AlphaFlag;
    private bool m_RightFlag;
    private float m_ShakeDeltaTime;
    private Vector2 m_ShakeFromShear;
    private Vector2 m_ShakeToShear;

    void Start()
    {
        m_ShakeRate = 10f;
    }

    /// <summary>
    /// 再生成用オブジェクトの削除
    /// </summary>
    public void DestroyReserve()
    {
        // 自身削除時に木があった場所の情報を更新する
        if (m_TreeManager != null)
        {
            m_TreeManager.DestroyRegrowSign();
        }
        MapController.sInstance.SetObjectType(GetComponent<ObjectManager>().m_Coord,
            (int)SpaceType.OBSTACLE, (int)ObstableType.TREE, GetComponent<ObjectManager>());

        // The timber is added to the player's items here, at once; the pickup spawned when the
        // fall ends only displays the same pair. A drop count of zero or less adds nothing and
        // later spawns no pickup.
        if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER)) {
            m_Timber = new Pair<ItemList, int>(ItemList.EXPLORERTIMBER, ExplorerParameterSettings.DROP_TIMBER_COUNT);
            if (m_Timber.Value > 0) {
                PlayerController.AddItemCount(m_Timber.Key, m_Timber.Value);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_ChopAnimaFlag) {
            ChopAction();
            // Progress advances by deltaTime * 100, so below 100 fps a swing passes 1 in a single
            // frame. Clamping to exactly 1 lets the equality test below detect the end of the
            // swing.
            if (m_ChopAnimaDeltaTime > 1f) m_ChopAnimaDeltaTime = 1f;
            if (m_ChopAnimaDeltaTime == 1.0f) {
                m_ChopAnimaDeltaTime = 0f;
                m_TurnVal *= -1f;
                // Each finished swing reverses direction and scales the amplitude by 0.9: 0.02,
                // 0.018, 0.0162 and so on. The seventh swing brings it to 0.02 * 0.9^7 ≈ 0.0096,
                // which ends the wobble and zeroes the shear.
                m_ToShear *= m_AttenuationVal;
                if (m_ToShear < 0.01f) {
					m_ChopAnimaFlag = false;
					m_ThisSprite.shear = new Vector2(0, 0);
				}
            }
        }

        if (m_FallsDownAnimaFlag) {
            // m_AttenuationVal starts at 0.05 and FallsDownAction multiplies it by 1.1 every
            // frame, so the fall starts slowly and speeds up.
            m_FallsDownAnimaDeltaTime += Time.deltaTime * m_AttenuationVal;
            if (m_FallsDownAnimaDeltaTime > 0.1f && !m_CloudOfDustForward.emit) {
                m_CloudOfDustForward.emit = true;
                m_CloudOfDustBack.emit = true;
            }
            // 木が倒れた時に砂煙
            if (m_FallsDownAnimaDeltaTime > 0.6f) {
                m_CloudOfDustForward.gameObject.SetActive(true);
                m_CloudOfDustBack.gameObject.SetActive(true);
            }
            // Same clamp as the wobble: progress must land on exactly 1 for the completion block
            // below to run.
            if (m_FallsDownAnimaDeltaTime > 1f) m_FallsDownAnimaDeltaTime = 1f;
            FallsDownAction();
            if (m_FallsDownAnimaDeltaTime == 1.0f) {
                m_FallsDownAnimaDeltaTime = 0f;
                m_FallsDownAnimaFlag = false;
                StartCoroutine(CreateExpStar());
                m_CloudOfDustForward.emit = false;
                m_CloudOfDustBack.emit = false;
                Vector2Int coord = Vector2Int.minValue;
                ObjectManager objMgr = GetComponent<ObjectManager>();
                if (objMgr != null) {
                    coord = objMgr.m_Coord;
                    // The cell switches from TREE to TREE_STUMP only when the fall ends; an object
                    // without an ObjectManager leaves the map untouched.
                    MapController.sInstance.SetObjectType(coord,
                        (int)SpaceType.OBSTACLE, (int)ObstableType.TREE_STUMP, objMgr);
                }

                if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER))
                {
                    if (m_Timber.Value > 0)
                    {
                        StartCoroutine(_AutoGetTimberAnimation(m_Timber));
                    }
                }
                StartCoroutine(Destroy());
            }
        }

        if (m_AlphaFlag) {
            AlphaAttenuation();
        }
    }

    public void SetChopAction() {
        m_ChopAnimaDeltaTime = 0f;
        m_ToShear = 0.02f;
        m_TurnVal = 1f;
        m_AttenuationVal = 0.9f;
        m_ChopAnimaFlag = true;
    }

    private void ChopAction() {
        m_ChopAnimaDeltaTime += Time.deltaTime * 100f;
        m_ThisSprite.shear = new Vector2(Mathf.Lerp(m_ThisSprite.shear.x, m_ToShear * m_TurnVal, m_ChopAnimaDeltaTime), m_ThisSprite.shear.y);
    }

    public void SetFallsDownAction(bool oppositeFlag) {
        m_FallsDownAnimaFlag = true;
        // m_AttenuationVal is shared with the chop wobble, so this value also replaces the
        // per-swing decay of a wobble that is still running.
        m_AttenuationVal = 0.05f;
        if (oppositeFlag) {
            m_ToAngle = 80f;
        } else {
            m_ToAngle = -80f;
        }
    }

    private void FallsDownAction() {
        m_ThisSprite.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(m_ThisSprite.transform.localRotation.z, m_ToAngle, m_FallsDownAnimaDeltaTime));
        // Root and shadow get zero world rotation every frame, so they stay upright while only the
        // trunk sprite turns.
        m_Root.transform.rotation = Quaternion.Euler(0, 0, 0);
        m_Shadow.transform.rotation = Quaternion.Euler(0, 0, 0);
        m_AttenuationVal *= 1.1f;

    }

    // 消えていく。
    private void AlphaAttenuation()
    {
        // Alpha moves 10% toward zero per frame rather than per second. From 1 it drops below 0.01
        // after 44 frames (0.9^44 ≈ 0.0097), and the object is then destroyed.
        m_ThisSprite.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0f, 0.1f));
        m_Root.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0f, 0.1f));
        m_Shadow.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0f, 0.1f));
        // With an argument this resolves to UnityEngine.Object.Destroy, not to the parameterless
        // coroutine of the same name below.
        if (m_ThisSprite.color.a < 0.01f) Destroy(gameObject);
    }

    private IEnumerator CreateExpStar()
    {
        for (int i = 0; i < 5; ++i)
        {
            // Five stars, one every 0.1 seconds, with the first one coming after the initial wait.
            yield return new WaitForSeconds(0.1f);
            GameController.CreateExpStar(m_StarSpawnPoint, ItemList.TREE1);
        }
    }

    private IEnumerator Destroy() {
        yield return new WaitForSeconds(1.0f);
        m_AlphaFlag = true;
    }

    private void ShakeAnimation()
    {
        m_ThisSprite.shear = Vector2.Lerp(m_ShakeFromShear, m_ShakeToShear, m_ShakeDeltaTime);
    }

    #region 木こり
    private IEnumerator _AutoGetTimberAnimation(Pair<ItemList, int> timber)
    {
        var item = Instantiate(m_ExplorerTimberPrefab);
        item.transform.position = transform.position;
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);
        item.SetItem(timber.Key, timber.Value);
        item.StartToShutterAnimation(timber);

        yield return new WaitForSeconds(0.2f);
    }
    #endregion
}
