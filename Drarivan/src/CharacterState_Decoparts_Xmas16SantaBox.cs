/*
 * Handles a character's visit to an Xmas16SantaBox decoration. Only the IN action type runs
 * anything. The character runs to the entry point, faces the box and waits 1.5 to 2 seconds. The
 * box lid then opens and the Santa animation starts, and the character reacts with two animations
 * while turned sideways. The Santa animation and the lid are then switched off, followed by a
 * short pause. OnFinished restores the shadow and reports useFlag, the character and its index to
 * the box's Finish.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_Xmas16SantaBox : CharacterState_DecopartsBase
{
	private Xmas16SantaBox		nyankoStatue;
	private Xmas16SantaBox.RoutineParam		routineParam;
	private Xmas16SantaBox.RouteParam			routeParam;

	private Xmas16SantaBox.ActionType actionType = Xmas16SantaBox.ActionType.NUM;

	// -------------------------------------------------------
	public CharacterState_Decoparts_Xmas16SantaBox( Character chara, CharacterAnimeManager anime, object param, bool resume ) 
		: base ( chara, anime, CharacterState.Decoparts_Xmas16SantaBox ) {}
	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();

		// routineParam stays null if the state ends before DecopartsRoutine runs.
		if (decoparts != null && routineParam != null)
		{
			((Xmas16SantaBox)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Xmas16SantaBox.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Xmas16SantaBox>();

		Xmas16SantaBox.ActionType type = routineParam.actionType;
		// Action types other than IN end the routine immediately.
		switch (type)
		{
		case Xmas16SantaBox.ActionType.IN:
		{
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null);
				yield return null;
			}break;
		default: break;
		}
	}


	// -------------------------------------------------------
	private IEnumerator InRoutine( Xmas16SantaBox.RoutineParam param, bool resumed )
	{
		GotoRunningLiner( param.entryPoint, true, true );


		yield return null;


		// Faces BackRight toward the box, or Back when the box is turned.
		if( !nyankoStatue.IsTurned() )
			character.Direction = Character.DIRECTION.BackRight;
		else
			character.Direction = Character.DIRECTION.Back;

		
		animeManager.PlayLoop( CharaAnime.Wait );

		yield return null;

		// Random pause of 1.5 to 2 seconds, counted down with frame time, before the lid opens.
		float time = Random.Range( 1.5f, 2f );
		while( time > 0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// The lid opens first and the Santa animation starts one frame later. The character reacts
		// 0.2 seconds after that.
		nyankoStatue.SetLidAnim( true );
		yield return null;
		nyankoStatue.SantaAnim( true );
		time = 0.2f;
		while( time > 0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}


		PlayAnimeAsync( CharaAnime.GladMute2 );
		yield return null;
		PlayAnimeAsync( CharaAnime.Surprise );
		yield return null;

		// Turns sideways, Right or Left depending on IsTurned, before settling back into Wait.
		if( !nyankoStatue.IsTurned() )
			character.Direction = Character.DIRECTION.Right;
		else
			character.Direction = Character.DIRECTION.Left;
		
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		// The Santa animation is switched off before the lid closes, the reverse of the opening
		// order. A 0.5-second pause ends the visit.
		nyankoStatue.SantaAnim( false );
		nyankoStatue.SetLidAnim( false );

		yield return null;
		time = 0.5f;
		while( time > 0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}

}
