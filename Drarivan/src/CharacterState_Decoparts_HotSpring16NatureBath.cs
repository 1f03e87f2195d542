/*
 * Runs one user of the open-air bath along a decoration-local route turned into world points. A
 * STAND character walks onto the last point and looks around for 10 to 20 seconds. Any other type
 * jumps into the pool, hides its shadow and adds its leaf count. It makes a ripple, sits facing
 * left or right for 10 to 20 seconds, then makes another ripple and jumps back out to the edge.
 * Everyone finally walks the route back to the entry point. m_Leaf lets OnFinished and a move of
 * the decoration remove this character's leaf count only if it is still added.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Open-air bath: bathers jump into the pool and soak (the floating leaves drift away while
/// someone is in), a STAND character stands by the bath and looks around.
/// </summary>
public class CharacterState_Decoparts_HotSpring16NatureBath : CharacterState_DecopartsBase {

	HotSpring16NatureBath m_Decoparts;
	HotSpring16NatureBath.RoutineParam m_Param;
	/// <summary>
	/// True only between jumping in and getting out.
	/// </summary>
	bool m_Leaf = false;

	public CharacterState_Decoparts_HotSpring16NatureBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HotSpring16NatureBath) {
	}

	public override void OnFinished() {
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null) {
			SetLeaf(false);
			m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		if (m_Decoparts != null) SetLeaf(false);
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	// The leaf count is shared by every bather, so each one adds and removes only its own count.
	void SetLeaf(bool flag) {
		// Repeat calls do nothing, for example leaving the water and then OnFinished sends false
		// just once.
		if (m_Leaf == flag) return;
		m_Leaf = flag;
		m_Decoparts.SetLeafFlag(flag);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Decoparts = (HotSpring16NatureBath)decoparts;
		m_Param = (HotSpring16NatureBath.RoutineParam)param_;
		Vector3[] path = TransformPoint(m_Param.param.path);
		Vector3 spot = path[path.Length - 1];
		// The edge is the point before the spot, or the entry point when the route has one point.
		Vector3 edge = path.Length > 1 ? path[path.Length - 2] : m_Param.entryPoint;

		GotoWalkLinerNoNormalize(m_Param.entryPoint);
		yield return null;
		// Walks every point but the last; the last one is reached by walking or jumping below.
		for (int i = 0; i < path.Length - 1; ++ i) {
			GotoWalkLinerNoNormalize(path[i]);
			yield return null;
		}

		playing = true;
		if (m_Param.actionType == HotSpring16NatureBath.ActionType.STAND) {
			GotoWalkLinerNoNormalize(spot);
			yield return null;
			LookAround(Random.Range(10f, 20f));
			yield return null;
		} else {
			// 湯船に飛び込む
			SetLookDirectionLR(spot);
			PlayJumpMotionAsync(spot);
			yield return null;
			HideShadow();
			SetLeaf(true);
			m_Decoparts.CreateRipple(character.transform.position);
			PlayAnimeAsync(CharaAnime.Sitdown);
			yield return null;
			character.SetFront();
			// BATH_LEFT faces left, and any other bath type faces right.
			if (m_Param.actionType == HotSpring16NatureBath.ActionType.BATH_LEFT) character.SetLeft(); else character.SetRight();
			PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(Random.Range(10f, 20f));
			yield return null;
			PlaySitupAnimeAsync();
			yield return null;
			SetLeaf(false);
			m_Decoparts.CreateRipple(character.transform.position);
			SetLookDirectionLR(edge);
			PlayJumpMotionAsync(edge);
			yield return null;
			RestoreShadow();
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
		playing = false;

		// Reversed in place, so the walk back starts from the spot end of the route.
		System.Array.Reverse(path);
		GotoRunningOrWalkNoNormalizeIfAbort(path);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
		yield return null;
		SetNormalizePosition();
	}
}
