using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A free cat visiting the grown nameko object (LEVEL5): once or twice it waits, then sits, dances
/// or visits the house with Nameko-kun and Pero, and leaves from the entry point.
/// </summary>
public class CharacterState_EventBreedNameko_Free : CharacterState_DecopartsBase
{
	NamekoEventReward m_Deco;

	public CharacterState_EventBreedNameko_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedNameko_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.Finish();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		m_Deco = decoparts.GetComponent<NamekoEventReward>();
		playing = true;

		NamekoEventReward.ACTION_TYPE action = NamekoEventReward.ACTION_TYPE.WAIT;
		for (int count = Random.Range(1, 3); count > 0 && !RequestingAbort(); count--) {
			RunAsyncAndBlockedResume(_Action(NamekoEventReward.ACTION_TYPE.WAIT));
			yield return null;
			action = m_Deco.GetNextAction(action);
			RunAsyncAndBlockedResume(_Action(action));
			yield return null;
		}
		playing = false;

		GotoRunningLinerNoNormalize(m_Deco.GetEntryPoint(), false);
		yield return null;
	}

	/// <summary>
	/// The cat walks its points for the action while Nameko-kun and Pero take theirs, stays for the
	/// action time, walks back, and the two return to waiting.
	/// </summary>
	IEnumerator _Action(NamekoEventReward.ACTION_TYPE type)
	{
		NamekoEventReward d = m_Deco;
		List<Vector3> cat = d.m_CatPos.WaitPointList, nameko = d.m_NamekoPos.m_WaitPointList, pero = d.m_PeroPos.m_WaitPointList;
		CollaborationCharacter.AnimeType partnerAnime = CollaborationCharacter.AnimeType.WAIT;
		CharaAnime catAnime = CharaAnime.Wait;
		float time = Random.Range(1f, 2f);
		if (type == NamekoEventReward.ACTION_TYPE.SIT) {
			cat = d.m_CatPos.SitPointList; nameko = d.m_NamekoPos.m_SitPointList; pero = d.m_PeroPos.m_SitPointList;
			partnerAnime = CollaborationCharacter.AnimeType.SIT; catAnime = CharaAnime.Sit;
		} else if (type == NamekoEventReward.ACTION_TYPE.DANCE) {
			cat = d.m_CatPos.DancePointList; nameko = d.m_NamekoPos.m_DancePointList; pero = d.m_PeroPos.m_DancePointList;
			partnerAnime = CollaborationCharacter.AnimeType.DANCE; catAnime = CharaAnime.Dance;
		} else if (type == NamekoEventReward.ACTION_TYPE.HOUSE) {
			cat = d.m_CatPos.HousePointList; nameko = d.m_NamekoPos.m_HousePointList; pero = d.m_PeroPos.m_HousePointList;
			partnerAnime = CollaborationCharacter.AnimeType.HOUSE;
		}
		if (type != NamekoEventReward.ACTION_TYPE.WAIT) {
			NamekoEventReward.ActionParam p = d.GetActionParam(type);
			time = Random.Range(p.minActionTime, p.maxActionTime);
		}
		_SetPartner(d.m_NamekoKun, nameko, partnerAnime);
		_SetPartner(d.m_Pero, pero, partnerAnime);

		for (int i = 0; i < cat.Count; i++) {
			GotoRunningLinerNoNormalize(cat[i], false);
			yield return null;
		}
		SetLookDirectionLR(d);
		animeManager.PlayLoop(catAnime);
		WaitForSecondWithRequestingAbort(time);
		yield return null;
		for (int i = cat.Count - 2; i >= 0; i--) {
			GotoRunningLinerNoNormalize(cat[i], false);
			yield return null;
		}
		if (type != NamekoEventReward.ACTION_TYPE.WAIT) {
			d.ObjectReset();
			d.NamekokunPlay(NamekoEventReward.ACTION_TYPE.WAIT);
			d.PeroPlay();
		}
	}

	/// <summary>
	/// Puts Nameko-kun or Pero on the first of its points (mirrored when the object is turned) with the action's animation.
	/// </summary>
	void _SetPartner(NamekoEventReward.NamekoCharacter partner, List<Vector3> points, CollaborationCharacter.AnimeType anime)
	{
		if (points.Count > 0) {
			Vector3 p = points[0];
			partner.transform.localPosition = m_Deco.IsTurned() ? new Vector3(-p.x, p.y, p.z) : p;
		}
		partner.character.SetAnimeType(anime);
		partner.game.SetActive(true);
	}
}
