/*
 * Runs a cat up to an IceCreamTower decoration and, for the BRIDGE1 action, plays a short scene.
 * The tower shakes for six seconds, the cat is surprised, the tower is locked, and the cat runs
 * and tumbles along a two-point path. Both cleanup paths restore the shadow and re-enable the HEAD
 * accessory part. Only OnFinished calls Finish on the decoration, passing useFlag, the character
 * and the index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ネコ
/// </summary>
public class CharacterState_Decoparts_IceCreamTower : CharacterState_DecopartsBase
{
	/// <summary>
	/// Fetched with GetComponent in DecopartsRoutine, while the cleanup paths cast decoparts
	/// directly instead.
	/// </summary>
	private IceCreamTower				nyankoStatue;
	private IceCreamTower.RoutineParam	routineParam;
	private IceCreamTower.RouteParam	routeParam;

	//-------------------------------------------------------------
	public CharacterState_Decoparts_IceCreamTower(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime,  CharacterState.Decoparts_IceCreamTower)
	{
	}

	//-------------------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();

		// お終い
		if(decoparts != null && routineParam != null)
		{
			//ブリッジ完成
			((IceCreamTower)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		// ステート違反防止
		if(character != null && character.m_AccessoryManager != null)
		{	// accessoryをアクティブに
			character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}

		// Base cleanup runs after the decoration and the accessory have been restored.
		base.OnFinished();
	}

	//-------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// ステート違反防止
		if(character != null && character.m_AccessoryManager != null)
		{	// accessoryをアクティブに
			character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	//-------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (IceCreamTower.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<IceCreamTower>();
		routeParam = routineParam.routeParam;

		//入口に
		GotoRunningLiner(routineParam.entryPoint, false, true);
		yield return null;

		// Only BRIDGE1 has a scene; for any other action type, the routine ends once the cat
		// reaches the entry point.
		switch(routineParam.actionType)
		{
			case IceCreamTower.ActionType.BRIDGE1:
			{
				RunAsyncAndBlockedResume(BridgeRoutine(routineParam, resumed), null);
				yield return null;
				break;
			}
		}
	}

	//-------------------------------------------------------
	private IEnumerator BridgeRoutine(IceCreamTower.RoutineParam param, bool resumed)
	{
		// Faces BackRight when the decoration is turned and Back otherwise; the two choices are
		// swapped after the shake.
		if(decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		PlayLoop(CharaAnime.Wait);
		nyankoStatue.ReqShake(true);
		yield return null;

		// Counts down six seconds of frame time while the tower shakes.
		float time = 6.0f;
		while(time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		//驚く
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;

		//もとに位置に戻す
		nyankoStatue.ReqShake(false);
		yield return null;
		nyankoStatue.ApplyLock();
		yield return null;

		if(decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// Path points go through TransformPoint before use, and the path needs at least two
		// entries.
		GotoRunningLiner(TransformPoint(routeParam.path[0]), false, true);
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Tumble, TransformPoint(routeParam.path[1]), -1f);
		yield return null;
	}

}
