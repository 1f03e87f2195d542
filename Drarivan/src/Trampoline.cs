/*
 * Runs a trampoline that holds one cat at a time through a single use flag, whichever entry point
 * the cat came near. IsUsable sets the flag and hands the cat every entry point plus the jump
 * position. Finish clears the flag along with Jumping, and all busy queries report that same flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trampoline : DecopartsManager {
    /******************************
    * Unite中に編集するデータ
    ******************************/
    [SerializeField]
    public float param1;
    [SerializeField]
    public float param2;
    [SerializeField]
    public float param3;
    [SerializeField]
    public float param4;
    [SerializeField]
    public float param5;
    [SerializeField]
    public float param6;
    /// <summary>
    /// 各エントリポイント座標
    /// </summary>
    [SerializeField]
    private Vector3[] entryPoint = { new Vector3(1.0f, 0.5f, 0.5f){ },
            new Vector3(1.0f, -0.5f, -0.5f) { },
                                    new Vector3(-1.0f, 0.5f, 0.5f) { },
            new Vector3(-1.0f, -0.5f, -0.5f) { }
                            };
    [SerializeField]
    private Vector3 jumpPosition = new Vector3(0, 2.0f, -0.1f);

    [SerializeField]
    public List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();

    // --------------------------------------------------             
    //!_public 
    /******************************
 * プログラム中に使用するパラメータ
 ******************************/
    private Renderer m_Renderer;
    /// <summary>
    /// Single flag for the whole trampoline; no per-entry-point state is kept.
    /// </summary>
    private bool use;    // 1st
    public bool Jumping;    // ジャンプ中

    /// <summary>
    /// ネコの挙動で使用する際のパラメータ作成用構造体
    /// </summary>
    public class RoutineParam
    {
        public Vector3[] entryPoint;
        public Vector3 jumpPosition;
    }

    public void Finish()
    {
        use = false;
        Jumping = false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(this.entryPoint);
    }

    public override bool IsBusy()
    {
        return use;  // 1st
    }

    public override bool IsAllBusy()
    {
        return use;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Every entry point shares the single flag, so any index reports the same result.
        return IsAllBusy();
    }


    protected override void Awake()
    {
        base.Awake();

        use = false;  // 1st
    }

    public override bool IsPlayingAnimation()
    {
        return Jumping;
    }

    public void PlayActionSound()
    {
        if (0 < m_ActionSE.Count)
        {
            // The Renderer is looked up once and cached. The sound only plays while the renderer
            // is visible to a camera, and it picks one of m_ActionSE at random; integer Range
            // excludes its upper bound, so every index can be chosen.
            if (m_Renderer == null)
            {
                m_Renderer = transform.GetComponent<Renderer>();
            }
            if (m_Renderer != null && m_Renderer.isVisible)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(m_ActionSE[UnityEngine.Random.Range(0, m_ActionSE.Count)], -1);
            }
        }
    }

    /// <summary>
    /// ネコがその装飾品を使用できるかをチェックし、使用可能であれば装飾品を使用するパラメータを返す
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (use) return null; // 1st

        Vector3 charaDelta = chara.transform.localPosition - this.transform.localPosition;

		// Entry offsets are compared unturned against the cat's offset from the trampoline; the
		// first one within ENTRY_DISTANCE_LIMIT_SQR claims the trampoline.
		foreach(Vector3 localPos in entryPoint)
		{
			// 遠いかどうかチェック
			if ((localPos - charaDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

            // 使用状態に
            use = true;    // 1st

            Trampoline.RoutineParam prm = new Trampoline.RoutineParam();
            // The whole entry point array is passed, not only the one that matched.
            prm.entryPoint = entryPoint;
            prm.jumpPosition = jumpPosition;


            return CreateParam(
                CharacterState.Decoparts_Trampoline, prm
            );
	    }


        return null;
    }
}
