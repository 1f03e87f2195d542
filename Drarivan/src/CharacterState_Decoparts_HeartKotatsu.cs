/*
 * A character uses a kotatsu decoration. It walks to the seat start and sits while moving into the
 * seat, then stays for a random time. It gets up toward the end point and returns to the entry
 * point. Seat 0 toggles the kotatsu's occupied state on entry and exit. When the kotatsu has the
 * head-sprite-disable flag and IsRascal, active HEAD and BODY accessories are hidden by name for
 * the stay and shown again afterwards. OnFinished and OnDecopartsMoving use the param and kotatsu
 * cached by the routine to call Finish and undo the hiding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_HeartKotatsu : CharacterState_DecopartsBase
{
	HeartKotatsu kotatsu;
	const int SEATCOUNT = 4;
	string m_CharacterWearHead = string.Empty;
	/// <summary>
	/// Stays null unless the hide-accessory case applied, so a non-null list means accessories may
	/// need restoring.
	/// </summary>
	List<string> m_WearBodyList;
	exSprite m_CharacterSprite;
	HeartKotatsu.RoutineParam param;
	public CharacterState_Decoparts_HeartKotatsu(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_HeartKotatsu)
	{
    }

	public override void OnFinished()
	{
		// Nothing is released or restored if the routine never set kotatsu and param.
		if(kotatsu != null && param != null)
			kotatsu.Finish(param);
		if(m_WearBodyList != null)
			_OnSpriteToggle(true);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(kotatsu!=null){
			kotatsu.Finish(param);
		}
		// m_CharacterSprite is only fetched in the same branch that creates m_WearBodyList, so the
		// list is non-null here.
		if(m_CharacterSprite!=null)
		{
			m_CharacterSprite.enabled = true;
			if(character.m_AccessoryManager.CanUnset())
			{
				if(!string.IsNullOrEmpty(m_CharacterWearHead))
					if(character.transform.FindChild(m_CharacterWearHead) != null)
						character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(true);
			}

			if(character.m_AccessoryManager.CanUnset())
			if(m_WearBodyList.Count>0)
			{
				foreach(string s in m_WearBodyList)
				{
					if(character.transform.FindChild(s) != null)
						character.transform.FindChild(s).gameObject.SetActive(true);
				}
			}
		}

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Reads kotatsu, so callers must run after DecopartsRoutine has assigned it.
	/// </summary>
	bool HasCharaSpriteDisableFlag()
	{
		return kotatsu.HasHeadSpriteDisableFlag && kotatsu.IsRascal;
	}
	
	void _OnSpriteCheckCache()
	{
		if(HasCharaSpriteDisableFlag() == false)
			return;

		if(!character.m_AccessoryManager.CanUnset())
			return;

		// Only active accessories are recorded. If several HEAD accessories are active, the last
		// one wins. Every "CL" in the object name is stripped, and the result is used as a child
		// name to look up under the character.
		foreach(Accessory a in character.m_AccessoryManager.GetAccessoryList())
		{
			if(a.gameObject.activeSelf) 
			if(a.gameObject.name.IndexOf("HEAD") != -1)
			{
				m_CharacterWearHead = a.gameObject.name.ToString().Replace("CL",string.Empty);
			}

			if(a.gameObject.activeSelf)
			if(a.gameObject.name.IndexOf("BODY") != -1)
			{
				m_WearBodyList.Add(a.gameObject.name.ToString().Replace("CL",string.Empty));
			}
		}
	}

	/// <summary>
	/// Shows or hides the cached child objects. It is skipped entirely when the flag no longer
	/// holds or the accessory manager refuses changes.
	/// </summary>
	void _OnSpriteToggle(bool pVisible = false)
	{
		if(HasCharaSpriteDisableFlag() == false)
			return;
		
		if(character.m_AccessoryManager.CanUnset())
		{

			if(!string.IsNullOrEmpty(m_CharacterWearHead))
				if(character.transform.FindChild(m_CharacterWearHead) != null)
					character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(pVisible);
		}
		
		if(character.m_AccessoryManager.CanUnset())
		if(m_WearBodyList.Count>0)
		{
			foreach(string s in m_WearBodyList)
			{
				if(character.transform.FindChild(s) != null)
					character.transform.FindChild(s).gameObject.SetActive(pVisible);
			}
		}
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (HeartKotatsu.RoutineParam)param_;
		kotatsu = (HeartKotatsu)decoparts;
		// Only seat 0 marks the kotatsu as entered, and it is also the only seat that clears it at
		// the end.
		if(param.index == 0)
		{
			kotatsu.IsIntoKotatsu(true,true);
		}
		else if(param.index == 2)
		{
		}

		if(HasCharaSpriteDisableFlag())
		{
			// A fresh list per run, so names cached on an earlier use are not re-applied.
			m_WearBodyList = new List<string>();
			if(m_CharacterSprite == null)
				m_CharacterSprite = character.GetComponent<exSprite>();
			_OnSpriteCheckCache();
			_OnSpriteToggle(false);
		}

		KeepGotoNoNormalize(param.sitStartPoint);

		yield return null;

		SetLookDirection(param.lookPoint);
		
		
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, kotatsu.sittingTime);

		yield return null;
		if(kotatsu != null){
			// The kotatsu animation plays only once at least two users are counted.
			if(kotatsu.GetTotalCount() >= 2)
				kotatsu.PlayAnim();
		}

		SetLookDirection(param.lookPoint);
		
		PlayLoop(CharaAnime.Sit2);
		
		// Stay length is drawn between the kotatsu's min and max sit times.
		float sitTime = UnityEngine.Random.Range(kotatsu.minSitTime, kotatsu.maxSitTime);
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;

		SetLookDirection(param.lookPoint);
		
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitEndPoint, kotatsu.sittingTime);
		
		yield return null;
		// Snap to the entry point, and restore hidden accessories before leaving.
		SetPosition(param.entryPoint);
		if(m_WearBodyList != null)
			_OnSpriteToggle(true);

		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);

		if(param.index == 0)
		{
			kotatsu.IsIntoKotatsu(false,true);
		}
		else if(param.index == 2)
		{
		}
	}
}
