using UnityEngine;
using System.Collections;

/// <summary>
/// Wooden tub: walk the route to the tub, hop in and soak, then hop out and walk back.
/// </summary>
public class CharacterState_Decoparts_HotSpring16WoodTub : CharacterState_DecopartsBase {

	HotSpring16WoodTub m_Decoparts;
	HotSpring16WoodTub.RoutineParam m_Param;

	public CharacterState_Decoparts_HotSpring16WoodTub(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HotSpring16WoodTub) {
	}

	// Tubs used the same way (the milk bath) pass their own state.
	protected CharacterState_Decoparts_HotSpring16WoodTub(Character chara, CharacterAnimeManager anime, CharacterState state)
		: base(chara, anime, state) {
	}

	public override void OnFinished() {
		base.OnFinished();
		RestoreShadow();
		FinishTub();
	}

	protected virtual void FinishTub() {
		if (m_Decoparts != null && m_Param != null) {
			m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
		}
	}

	/// <summary>
	/// Keeps the tub and its param; gives back the route (tub-local) and the entry point.
	/// </summary>
	protected virtual Vector3[] BindTub(object param_, out Vector3 entryPoint) {
		m_Decoparts = (HotSpring16WoodTub)decoparts;
		m_Param = (HotSpring16WoodTub.RoutineParam)param_;
		entryPoint = m_Param.entryPoint;
		return m_Param.param.path;
	}

	protected virtual void OnJumpIn() {
	}

	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		Vector3 entry;
		Vector3[] path = TransformPoint(BindTub(param_, out entry));
		// The last route point is the inside of the tub, the one before it the tub's edge.
		Vector3 tub = path[path.Length - 1];
		Vector3 edge = path.Length > 1 ? path[path.Length - 2] : entry;

		GotoWalkLinerNoNormalize(entry);
		yield return null;
		for (int i = 0; i < path.Length - 1; ++ i) {
			GotoWalkLinerNoNormalize(path[i]);
			yield return null;
		}

		// 桶に入る
		playing = true;
		OnJumpIn();
		SetLookDirectionLR(tub);
		PlayJumpMotionAsync(tub);
		yield return null;
		HideShadow();
		PlayAnimeAsync(CharaAnime.Sitdown);
		yield return null;
		character.SetFront();
		PlayLoop(CharaAnime.Sit);
		WaitForSecondWithRequestingAbort(Random.Range(10f, 20f));
		yield return null;
		PlaySitupAnimeAsync();
		yield return null;

		SetLookDirectionLR(edge);
		PlayJumpMotionAsync(edge);
		yield return null;
		RestoreShadow();
		playing = false;
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;

		System.Array.Reverse(path);
		GotoRunningOrWalkNoNormalizeIfAbort(path);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(entry);
		yield return null;
		SetNormalizePosition();
	}
}
