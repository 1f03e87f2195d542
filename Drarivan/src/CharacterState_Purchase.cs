/*
 * Celebrates a purchase: it shows clacker particles, plays Glad with an argument of 5, hides the
 * particles and sends the character back to its default walk.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Purchase : CharacterStateBase
{
	//コンストラクタ
	public CharacterState_Purchase(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Purchase, CharacterStateType.Work)
	{

	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		UIController.sInstance.ShowClackerParticle();

		PlayAnimeAsync(CharaAnime.Glad, 5);
		yield return null;

		UIController.sInstance.HideClackerParticle();
		character.DefaultWalk();
	}
}
