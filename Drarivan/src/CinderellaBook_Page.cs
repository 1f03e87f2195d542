/*
 * Drives one party page: it shows or hides the prince, princesObj, the witch, four guests and the
 * glass-shoe picture, plays their sprite and Animation clips, and fires four groups of shoe
 * particle effects. Awake caches the ParticleEmitter children of each effect root, and the clear
 * and emit helpers work only on those cached arrays, so a root that is unset at Awake gets no
 * effects. SetAct is the reset path: it applies one visibility flag to every object, returns the
 * prince and guests to their wait clips, and clears the particles after pointing their sideways
 * drift to match the decoration's turn state.
 */
using UnityEngine;

/// <summary>
/// CinderellaBookのページを管理するスクリプト
/// </summary>
public class CinderellaBook_Page : MonoBehaviour {

    /// <summary>
    /// プリンセル用オブジェクト
    /// </summary>
    public GameObject		princeObj;
    /// <summary>
    /// ソロ時のシンデレラ用オブジェクト
    /// </summary>
    public GameObject		princesObj;
    /// <summary>
    /// 魔女用オブジェクト
    /// </summary>
    public GameObject		witchObj;
    /// <summary>
    /// 招待客1用オブジェクト
    /// </summary>
    public GameObject		guest1Obj;
    /// <summary>
    /// 招待客2用オブジェクト
    /// </summary>
    public GameObject		guest2Obj;
    /// <summary>
    /// 招待客3用オブジェクト
    /// </summary>
    public GameObject		guest3Obj;
    /// <summary>
    /// 招待客4用オブジェクト
    /// </summary>
    public GameObject		guest4Obj;
    /// <summary>
    /// ガラスの靴の絵用オブジェクト
    /// </summary>
    public GameObject		glassObj;
	/// <summary>
	/// 誰かが踊っている用エフェクト
	/// </summary>
	public GameObject		shoesParticle1;
	/// <summary>
	/// 誰かが踊っている用エフェクト
	/// </summary>
	public GameObject		shoesParticle2;
	/// <summary>
	/// 誰かが踊っている用エフェクト
	/// </summary>
	public GameObject		shoesParticle3;
	/// <summary>
	/// 誰かが踊っている用エフェクト
	/// </summary>
	public GameObject		shoesParticle4;


	/// <summary>
	/// Emitters found under shoesParticle1 to 4 in Awake, one array per effect root; an array stays
	/// null when its root is unassigned, and the clear and emit helpers then skip it.
	/// </summary>
	private ParticleEmitter[]		m_ShoesParticle1;
	private ParticleEmitter[]		m_ShoesParticle2;
	private ParticleEmitter[]		m_ShoesParticle3;
	private ParticleEmitter[]		m_ShoesParticle4;



	/// <summary>
	/// GetComponentsInChildren also returns emitters on the root itself, and by default leaves out
	/// inactive children; caching here avoids a hierarchy search on every emit.
	/// </summary>
	private void Awake()
	{
		if (shoesParticle1 != null) m_ShoesParticle1 = shoesParticle1.GetComponentsInChildren<ParticleEmitter>();
		if (shoesParticle2 != null) m_ShoesParticle2 = shoesParticle2.GetComponentsInChildren<ParticleEmitter>();
		if (shoesParticle3 != null) m_ShoesParticle3 = shoesParticle3.GetComponentsInChildren<ParticleEmitter>();
		if (shoesParticle4 != null) m_ShoesParticle4 = shoesParticle4.GetComponentsInChildren<ParticleEmitter>();
	}

    /// <summary>
    /// ページの有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetAct(DecopartsManager deco, bool act)
    {
        // The same flag goes to every object, so act false hides the whole page and act true shows
        // all of them together, princeObj and princesObj included.
        SetPrinceAct(act);
        SetPrincesAct(act);
        SetWitchAct(act);
        SetGuest1Act(act);
        SetGuest2Act(act);
        SetGuest3Act(act);
        SetGuest4Act(act);
        SetGlassAct(act);

        // These clips are restarted even when act is false: the prince goes back to its wait
        // sprite clip and wait Animation clip, and guest indices 0 to 3 each get play 0, the wait
        // clip.
        PlayPrinceSpriteAnime("CINDERELLABOOK_Party_PrinceWait");
        PlayPrinceAnime("CINDERELLABOOK_Party_Wait");
        for (int i = 0; i < 4; i++)
        {
            PlayGuest(i, 0);
        }

		// deco is passed through so each emitter's x drift is set from the decoration's turn state
		// before leftover particles are removed.
		ClearShoesParticle(deco, m_ShoesParticle1);
		ClearShoesParticle(deco, m_ShoesParticle2);
		ClearShoesParticle(deco, m_ShoesParticle3);
		ClearShoesParticle(deco, m_ShoesParticle4);
	}

    /// <summary>
    /// プリンセルの有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetPrinceAct(bool act)
    {
		// Compared against activeInHierarchy, so SetActive runs only when the effective visibility
		// differs from act; with an inactive parent a false request is skipped.
		if (princeObj != null && princeObj.activeInHierarchy != act)
		{
            princeObj.SetActive(act);
        }
    }

    /// <summary>
    /// プリンセルのスプライトアニメを再生する
    /// </summary>
    /// <param name="anime">再生するアニメ</param>
    public void PlayPrinceSpriteAnime(string anime)
    {
        // Does nothing when princeObj or its exSpriteAnimation is missing, so callers need no null
        // checks.
        if (princeObj != null)
        {
            exSpriteAnimation s = princeObj.GetComponent<exSpriteAnimation>();
            if (s != null)
            {
                s.Play(anime);
            }
        }
    }

    /// <summary>
    /// プリンセルのアニメを再生する
    /// </summary>
    /// <param name="anime">再生するアニメ</param>
    public void PlayPrinceAnime(string anime)
    {
        if (princeObj != null)
        {
            // Plays a clip on the Animation component, which runs alongside the sprite frame
            // animation above on the same princeObj.
            Animation anim = princeObj.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play(anime);
            }
        }
    }

    /// <summary>
    /// Returns princeObj itself, since a GameObject's gameObject is the same object, or null when
    /// it is unassigned.
    /// </summary>
    public GameObject GetPrinceSprite()
    {
        if (princeObj != null)
        {
            return princeObj.gameObject;
        }
        return null;
    }

    /// <summary>
    /// ソロ用シンデレラの有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetPrincesAct(bool act)
    {
        if (princesObj != null && princesObj.activeInHierarchy != act)
        {
            princesObj.SetActive(act);
        }
    }

    /// <summary>
    /// 魔女の座標を取得
    /// </summary>
    public Vector3 GetWitchPosition()
    {
        if (witchObj != null)
        {
            // Local position, relative to the parent transform; the zero returned for an
            // unassigned witch can't be told apart from an object at the parent origin.
            return witchObj.transform.localPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// 魔女の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetWitchAct(bool act)
    {
		if (witchObj != null)
		{
			// The wait clip is restarted on every call, before the visibility change and also when
			// hiding, so the witch comes back in her wait pose rather than partway through the
			// stick clip.
			exSpriteAnimation s = witchObj.GetComponent<exSpriteAnimation>();
			if (s != null) s.Play("CINDERELLABOOK_WitchWait");

			if (witchObj.activeInHierarchy != act) witchObj.SetActive(act);
        }
    }

    /// <summary>
    /// 魔女のつつき動作を再生する
    /// </summary>
    public void PlayWitchStick()
    {
        if (witchObj != null)
        {
            exSpriteAnimation s = witchObj.GetComponent<exSpriteAnimation>();
            if (s != null)
            {
                // Stopping first drops whatever clip is running, so the stick clip is started
                // fresh.
                s.Stop();
                s.Play("CINDERELLABOOK_WitchStick");
            }
        }
    }

    /// <summary>
    /// お客1の座標を取得
    /// </summary>
    public Vector3 GetGuest1Position()
    {
        // Same rule as GetWitchPosition: the local position, or zero when this guest is
        // unassigned.
        if (guest1Obj != null)
        {
            return guest1Obj.transform.localPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// お客2の座標を取得
    /// </summary>
    public Vector3 GetGuest2Position()
    {
        if (guest2Obj != null)
        {
            return guest2Obj.transform.localPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// お客3の座標を取得
    /// </summary>
    public Vector3 GetGuest3Position()
    {
        if (guest3Obj != null)
        {
            return guest3Obj.transform.localPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// お客4の座標を取得
    /// </summary>
    public Vector3 GetGuest4Position()
    {
        if (guest4Obj != null)
        {
            return guest4Obj.transform.localPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// お客1の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetGuest1Act(bool act)
    {
		if (guest1Obj != null && guest1Obj.activeInHierarchy != act)
		{
            guest1Obj.SetActive(act);
        }
    }

    /// <summary>
    /// お客2の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetGuest2Act(bool act)
    {
		if (guest2Obj != null && guest2Obj.activeInHierarchy != act)
		{
            guest2Obj.SetActive(act);
        }
    }

    /// <summary>
    /// お客3の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetGuest3Act(bool act)
    {
		if (guest3Obj != null && guest3Obj.activeInHierarchy != act)
		{
            guest3Obj.SetActive(act);
        }
    }

    /// <summary>
    /// お客4の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetGuest4Act(bool act)
    {
		if (guest4Obj != null && guest4Obj.activeInHierarchy != act)
		{
            guest4Obj.SetActive(act);
        }
    }

    /// <summary>
    /// お客のアニメを再生する
    /// </summary>
    /// <param name="index">お客のインデックス</param>
    /// <param name="play">0:wait 1:poyo 2:jump</param>
    public void PlayGuest(int index, int play)
    {
        // Maps index 0 to 3 onto the four guest fields; any other index throws
        // IndexOutOfRangeException.
        GameObject[] guest = { guest1Obj, guest2Obj, guest3Obj, guest4Obj };

        if (guest[index] != null)
        {
            Animation anim = guest[index].GetComponent<Animation>();
            if (anim != null)
            {
                // 中断してでも必ず張り直し
                if (anim.isPlaying)
                {
                    anim.Stop();
                }

                // play is matched by separate ifs: 0 wait, 1 a per-guest clip, 2 jump; any other
                // value leaves the guest stopped, or untouched if it was not playing.
                if (play == 0)
                {
                    anim.Play("CINDERELLABOOK_Party_Wait");
                }
                if (play == 1)
                {
                    // Guest clips are numbered from 1, e.g. index 2 plays
                    // CINDERELLABOOK_Party_Poyo3.
                    anim.Play("CINDERELLABOOK_Party_Poyo" + (index + 1));
                }
                if (play == 2)
                {
                    anim.Play("CINDERELLABOOK_Party_Jump");
                }
            }
        }
    }

    /// <summary>
    /// ガラスの靴の有効状態を設定
    /// </summary>
    /// <param name="act">有効状態</param>
    public void SetGlassAct(bool act)
    {
		if (glassObj != null && glassObj.activeInHierarchy != act)
		{
            glassObj.SetActive(act);
        }
    }

	/// <summary>
	/// Runs over every cached emitter; with deco null the velocity stays as configured and only the
	/// particles are cleared.
	/// </summary>
	private void ClearShoesParticle(DecopartsManager deco, ParticleEmitter[] particle)
	{
		if (particle != null)
		{
			for (int i = 0; i < particle.Length; i++)
			{
				if (deco != null)
				{
					Vector3 v = particle[i].localVelocity;

					// Keeps the speed but forces its sign: e.g. localVelocity (0.5, 1, 0) becomes
					// (-0.5, 1, 0) when not turned and stays (0.5, 1, 0) when turned.
					if (!deco.IsTurned())	v.x = -Mathf.Abs(v.x);
					else					v.x =  Mathf.Abs(v.x);

					particle[i].localVelocity = v;
				}

				// Removes particles that are still alive, so a page that is shown again starts
				// without old effects.
				particle[i].ClearParticles();
			}
		}
	}
		
	/// <summary>
	/// Moves the effect root in its parent's local space first, so the burst starts at pos; a null
	/// root skips the move, and its array, which is also null, skips the emit.
	/// </summary>
	public void EmitShoesParticle1(Vector3 pos)
	{
		if (shoesParticle1 != null) shoesParticle1.transform.localPosition = pos;
		EmitShoesParticle(m_ShoesParticle1);
	}

	public void EmitShoesParticle2(Vector3 pos)
	{
		if (shoesParticle2 != null) shoesParticle2.transform.localPosition = pos;
		EmitShoesParticle(m_ShoesParticle2);
	}

	public void EmitShoesParticle3(Vector3 pos)
	{
		if (shoesParticle3 != null) shoesParticle3.transform.localPosition = pos;
		EmitShoesParticle(m_ShoesParticle3);
	}

	public void EmitShoesParticle4(Vector3 pos)
	{
		if (shoesParticle4 != null) shoesParticle4.transform.localPosition = pos;
		EmitShoesParticle(m_ShoesParticle4);
	}

	/// <summary>
	/// One Emit call per cached emitter under the root; a null array emits nothing.
	/// </summary>
	private void EmitShoesParticle(ParticleEmitter[] particle)
	{
		if (particle != null)
		{
			for (int i = 0; i < particle.Length; i++)
			{
				particle[i].Emit();
			}
		}
	}
}
