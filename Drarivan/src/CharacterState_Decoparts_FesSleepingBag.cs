/*
 * Drives a visitor through the festival sleeping bag. It runs to the middle point, jumps onto the
 * action point, runs to the sleep point and sleeps for a random time, then sits up and leaves the
 * way it came. While it sleeps, the character's own sprite and its worn head and body children are
 * hidden. The bag is switched with the shared playing flag through FesSleepingBagToggle and
 * FesSleeping. DecopartsRoutine records which accessory children were active, so both its wake-up
 * step and OnDecopartsMoving can show them again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//--------------------------------------------
// 寝袋遊具 ステートマシン
//---------------------------------------------
public class CharacterState_Decoparts_FesSleepingBag : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned only when DecopartsRoutine starts; while it is null, OnFinished skips handing
	/// useFlag back to the bag.
	/// </summary>
	private FesSleepingBag.RoutineParam m_Param;
	private FesSleepingBag m_Decoparts;
	/// <summary>
	/// Name of the last active HEAD accessory with "CL" removed; when empty, no head child is shown
	/// or hidden.
	/// </summary>
	private string m_CharacterWearHead = string.Empty;
	private List<string> m_WearBodyList;
	private exSprite m_CharacterSprite;


	public CharacterState_Decoparts_FesSleepingBag(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FesSleepingBag)
	{
	}
	public override void OnFinished()
	{
		RestoreShadow();
		
		base.OnFinished();

		// Finish runs after the base cleanup and only if the routine got far enough to store its
		// param.
		if (decoparts != null && m_Param != null)
		{
			((FesSleepingBag)decoparts).Finish(m_Param.useFlag);
		}
	}
	// 移動処理
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			
			((FesSleepingBag)decoparts).ResetFesSleepingBag();
			// The routine hides the sprite and worn children during sleep, so leaving the state
			// mid-sleep would otherwise keep the character invisible.
			if (m_CharacterSprite != null) m_CharacterSprite.enabled = true;
			// The same CanUnset check guards the hiding in DecopartsRoutine, so this only re-shows
			// children that the routine could have hidden.
			if (character.m_AccessoryManager.CanUnset())
			{
				if (!string.IsNullOrEmpty(m_CharacterWearHead))
				{
					if (m_CharacterSprite != null)
					{
						if (character.transform.FindChild(m_CharacterWearHead) != null)
						{
							character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(true);
						}
					}
				}
				if (m_WearBodyList != null && m_WearBodyList.Count != 0)
				{
					foreach (string body in m_WearBodyList)
					{
						if (character.transform.FindChild(body) != null)
						{
							character.transform.FindChild(body).gameObject.SetActive(true);
						}
					}
				}
			}
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (FesSleepingBag.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<FesSleepingBag>();
		if (m_CharacterSprite == null)
		{
			m_CharacterSprite = character.GetComponent<exSprite>();
		}
		// Rebuilt on every run so body names from an earlier visit are not toggled again.
		m_WearBodyList = new List<string>();
		
		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 toPosition = m_Param.actionPoint;
		Vector3 middlePosition = m_Param.middlePoint;
		Vector3 sleepPosition = m_Param.sleepPoint;

		if (character.m_AccessoryManager.CanUnset())
		{
			foreach (Accessory info in character.m_AccessoryManager.GetAccessoryList())
			{
				if (info.gameObject.activeSelf)
				{
					// An active accessory whose name contains HEAD or BODY maps to a character
					// child with the same name minus "CL"; for example, "HEAD_CL" toggles child
					// "HEAD_".
					if (info.gameObject.name.IndexOf("HEAD") != -1)
					{
						m_CharacterWearHead = info.gameObject.name.ToString().Replace("CL", string.Empty);
					}
					if (info.gameObject.name.IndexOf("BODY") != -1)
					{
						m_WearBodyList.Add(info.gameObject.name.ToString().Replace("CL", string.Empty));
					}
				}
			}
		}
		
		playing = true;
		
		GotoRunningLiner(middlePosition);

		yield return null;

		animeManager.Play(CharaAnime.Wait, null);
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
		// playing is true here, so the bag is switched to its in-use state just before the jump
		// onto it.
		m_Decoparts.FesSleepingBagToggle(playing);
		SetLookDirection(toPosition);
		PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
		
		GotoRunningLiner(sleepPosition);
		
		yield return null;
		// Faces away from the middle point. For example, middle (0,0) and action (1,0) give Left,
		// because 0 < 1, and Back, because 0 < 0.3; the 0.3 margin tilts level cases toward Back.
		Character.DIRECTION sleepDirection = (middlePosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) 
											| (middlePosition.y < toPosition.y + 0.3f ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		character.Direction = sleepDirection;
		animeManager.Play(CharaAnime.SleepBegin, null);
		float t = 0f, time = m_Param.actionTime;
		// Each frame lerps from the current position, not the start, so the step eases in, and the
		// final factor t/time ≥ 1 lands exactly on sleepPosition.
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(GetPosition(), sleepPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sleeping);
		m_Decoparts.FesSleeping(playing);
		if (character.m_AccessoryManager.CanUnset())
		{
			if (!string.IsNullOrEmpty(m_CharacterWearHead))
			{
				if (character.transform.FindChild(m_CharacterWearHead) != null)
				{
					character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(!playing);
				}
			}
			if (m_WearBodyList.Count != 0)
			{
				foreach (string body in m_WearBodyList)
				{
					if (character.transform.FindChild(body) != null)
					{
						character.transform.FindChild(body).gameObject.SetActive(!playing);
					}
				}
			}
		}
		// playing is still true, so the character sprite is hidden while the bag shows the
		// sleeping state.
		m_CharacterSprite.enabled = !playing;

		yield return null;
		SetPosition(sleepPosition);

		yield return null;
		
		// Sleep lasts a random time between the bag's minActionTime and maxActionTime.
		WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime));
		
		yield return null;
		yield return null;
		// Clearing playing here makes the !playing calls below re-show the sprite and children,
		// and tells the bag to leave its sleeping state.
		playing = false;
		
		m_CharacterSprite.enabled = !playing;
		
		if (character.m_AccessoryManager.CanUnset())
		{
			if (!string.IsNullOrEmpty(m_CharacterWearHead))
			{
				if (character.transform.FindChild(m_CharacterWearHead) != null)
				{
					character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(!playing);
				}
			}
			if (m_WearBodyList.Count != 0)
			{
				foreach (string body in m_WearBodyList)
				{
					if (character.transform.FindChild(body) != null)
					{
						character.transform.FindChild(body).gameObject.SetActive(!playing);
					}
				}
			}
		}
		animeManager.Play(CharaAnime.Situp, null);
		m_Decoparts.FesSleeping(playing);
		yield return null;
		
		GotoRunningLiner(toPosition);

		yield return null;
		
		var point = character.transform.localPosition;
		// Moves the character 0.05 along negative z before the jump back to the middle point.
		point.z += -0.05f;
		character.transform.localPosition = point;
		
		SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
		
		m_Decoparts.FesSleepingBagToggle(playing);
		
		SetLookDirection(fromPosition);
		GotoWalkLiner(fromPosition);
		
		yield return null;
	}
}
