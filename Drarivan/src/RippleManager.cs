/*
 * Emits drops in bursts from a pool. When Update's timer runs out, it picks a new random interval
 * and activates a random number of drops. It reuses inactive drops from the drops list before
 * instantiating dropPrefab under this object. Release deactivates a drop and puts it back in the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class RippleManager : MonoBehaviour
{
    [SerializeField]
    GameObject dropPrefab;

    [SerializeField]
    List<GameObject> drops;

    [SerializeField]
    float minEmitInterval;

    [SerializeField]
    float maxEmitInterval;

    [SerializeField]
    public int minSameEmits = 3;

    [SerializeField]
    public int maxSameEmits = 6;

    [SerializeField]
    public Vector3 speed = new Vector3 (-2.0f, 0.0f, 3.0f);

    [SerializeField]
    public Vector3 gravity = new Vector3 (0.0f, 0.0f, -5.0f);
    
    [SerializeField]
    Vector3 worldRotateEuler;

    [SerializeField]
    public float randomRange = 1.0f;

    [SerializeField]
    public float minFirstScale = 1.0f;

    [SerializeField]
    public float maxFirstScale = 2.0f;

    [SerializeField]
    public float lastScale = 1.5f;

    [SerializeField]
    public float minLifeTime = 1.0f;

    [SerializeField]
    public float maxLifeTime = 2.0f;

    [SerializeField]
    public float beginPositionX;

    [SerializeField]
    public float beginPositionOffsetX;

    [SerializeField]
    public float beginPositionY = 0;

    [SerializeField]
    public float beginPositionOffsetY;

    [SerializeField]
    public Color beginColor;

    [SerializeField]
    public Color endColor;

    float emitInterval;

    public Quaternion worldRotate;

    void Start()
	{
        worldRotate = Quaternion.Euler(worldRotateEuler);

        // A zero timer makes the first Update emit at once.
        emitInterval = 0;
	}

    public void Release(Drop drop)
    {
        drop.gameObject.SetActive(false);
        drops.Add(drop.gameObject);
    }

    void Update () 
    {
        // Rebuilt every frame so edits to worldRotateEuler take effect while running.
        worldRotate = Quaternion.Euler(worldRotateEuler);

        emitInterval -= Time.deltaTime;

        if (emitInterval > 0.0f)
            return;

        emitInterval = Random.Range(minEmitInterval, maxEmitInterval);

        // Integer Random.Range excludes the max, so the defaults 3 and 6 emit 3 to 5 drops per
        // burst.
        int sameEmits = Random.Range(minSameEmits, maxSameEmits);

        while (sameEmits-- > 0)
        {
			GameObject dg;
			
            if (drops.Count > 0)
            {
                // Taking from the end of the pool means RemoveAt does not shift the rest of the
                // list.
                dg = drops[drops.Count - 1];
                drops.RemoveAt(drops.Count - 1);
    			dg.gameObject.SetActive(true);
            }
            else
            {
                dg = Instantiate(dropPrefab);
            	dg.transform.parent = this.transform;
            }

            Drop drop = dg.GetComponent<Drop>();

            // Each drop, new or reused, is handed this manager through Setup.
            drop.Setup(this);
        }
    }
}
