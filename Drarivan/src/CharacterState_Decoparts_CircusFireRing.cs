/*
 * Moves a character through a circus fire ring deco part, along the parameter's movePath and then
 * to its endPoint. Each leg is timed so the character travels at routineParam.speed, and the
 * shadow stays hidden throughout. OnFinished calls the part's Finish, clears playing and turns the
 * shadow back on.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CircusFireRing : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_CircusFireRing(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CircusFireRing)
	{
	}

	public override void OnFinished()
    {
        base.OnFinished();
        
        if (this.decoparts != null)
        {
			((CircusFireRing) this.decoparts).Finish();
        }

		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		CircusFireRing.RoutineParam routineParam = (CircusFireRing.RoutineParam) param_;

		playing = true;
		
		// 猫の影を消す
		animeManager.SetActiveShadow(false);
		
		Vector3[] path = routineParam.movePath;
	
		// 入場時の向き
		SetLookDirection(routineParam.endPoint);
		
		for (int jumpPointIndex=0; jumpPointIndex < path.Length; ++jumpPointIndex)
		{
			// Leg duration is distance divided by speed, so a 3-unit leg at speed 1.5 takes 2 s.
			float length = (GetPosition() - path[jumpPointIndex]).magnitude;
			
            this.PlayLoopAnimeAndMoveAsync(routineParam.anime, path[jumpPointIndex], length / routineParam.speed);
			yield return null;
		}
		
		// 出場位置にジャンプ移動
        this.PlayLoopAnimeAndMoveAsync(routineParam.anime, routineParam.endPoint, ((Vector2) (routineParam.endPoint - GetPosition())).magnitude / routineParam.speed);
		yield return null;
		
		character.ForceTryUseDcopartsFrame = 3;
	}
}
