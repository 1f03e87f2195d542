/*
 * Plays a cat riding a swinging tire. DecopartsRoutine walks the cat along the landing points,
 * crawls it onto the tire for the Sit action, then runs a pendulum simulation that moves the cat
 * and turns the tire each frame. The simulation ends once a random swing time has passed and the
 * swing has settled, after which the cat crawls off and walks back to the entry point. Both exit
 * paths zero the rotations and hand the use flag back through Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SwingTire : CharacterState_DecopartsBase
{
    SwingTire.RoutineParam routineParam = null;
    public CharacterState_Decoparts_SwingTire(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SwingTire) { }
    public override void OnFinished()
    {
        base.OnFinished();
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        _ResetTire();

        // 後処理をCharaStで忘れないようにする
        if ( decoparts != null && routineParam != null)
        {
            ((SwingTire)decoparts).Finish(routineParam.useFlag );
        }
     }
    protected override IEnumerator OnDecopartsMoving()
    {
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        _ResetTire();

        // 後処理をCharaStで忘れないようにする
        if (decoparts != null && routineParam != null)
        {
            ((SwingTire)decoparts).Finish(routineParam.useFlag);
        }
        return base.OnDecopartsMoving();
    }
    /// <summary>
    /// Zeroes both the cat's and the tire's rotation, so an interrupted swing leaves neither
    /// tilted.
    /// </summary>
    void _ResetTire()
    {
        if (decoparts != null)
        {
            SetRotate(0);
            ((SwingTire)decoparts).SetTireRotate(0);
        }
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		// Stored in a field so the cleanup paths can pass its useFlag to Finish. Entry and action
		// points are offsets from the decoration's local position.
		routineParam = (SwingTire.RoutineParam)param_;
        var basePosition = decoparts.transform.localPosition;
        var swing = decoparts.GetComponent<SwingTire>();
		var fromPosition = basePosition + routineParam.entryPoint;
		var toPosition = basePosition + routineParam.actionPoint;
        
        RunAsyncAndBlockedResume(_GoLandingPoint());
        yield return null;

        if (routineParam.actionType == SwingTire.ActionType.Sit)
        {
            // Faces left when the entry point lies left of the action point, and right otherwise.
            Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 0);
            character.Direction = sitDirection;
            SetPosition(routineParam.tireFromPoint);
			yield return null;

            PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireThresholdPoint, 0.2f);
            yield return null;

            PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireToPoint, 0.2f);
            yield return null;

            SetPosition(routineParam.tireToPoint);
            PlayLoop(CharaAnime.Lay);
        }

        playing = true;

        // Swinging lasts a random time between the component's minimum and maximum; after that the
        // loop brakes until the swing settles.
        float sleepTime = UnityEngine.Random.Range(swing.minSwingTime, swing.maxSwingTime);
        //角度
        Quaternion eyeRotate = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -45, 0);	//ぶら下がっている正面ベクトルに対する角度

        //回転方向
        Vector3 rotateAxis = new Vector3(1.0f, 0, 0);

        //キャラ本来の位置
        Vector3 charaOffsetPositionBase = GetPosition();
        //キャラの向きはここではいじれない
        float charaOffsetRotateBase = GetRotate();

        float t = 0;

        //等速直線ドカーン！
        float angle = 0.0f;	//角度		(0＝真下)
        float swingSpeed = swing.firstSwingSpeed;	//角度変化率	(0＝変化なし)
		//--
		while( true )
		{
            // Swing parameters are read from the SwingTire component on every frame rather than
            // cached.
            Vector3 swingOffset = new Vector3(0, -swing.swingOffset, 0);
            //キャラの位置的なもの
            Vector3 swingOffsetBase = eyeRotate * swingOffset;

			float swingAccele = swing.swingAccele;
			float cofficient = swing.swingCofficient;
			float dt = Time.deltaTime;
			//--
			float f = (angle > 0.0f) ? -swingAccele : swingAccele;
			// The force always points back toward angle 0. While swinging, it is scaled by
			// swingCofficient when it pushes along the velocity. After sleepTime or an abort, it
			// is scaled when it opposes the velocity instead.
			if( t < sleepTime && !RequestingAbort() )
			{
				if( f*swingSpeed > 0.0f )
				{
					f *= cofficient;
				}
			}
			else
			{
				if( f*swingSpeed < 0.0f )
				{
					f *= cofficient;
				}
				//--
				if( Mathf.Abs(swingSpeed)<1.0f && Mathf.Abs(angle)<1.0f )
				{
					// The loop exits only in the braking phase, once speed and angle are both
					// below 1.
					break;
				}
			}
			//--
			swingSpeed += f*dt;
			angle += swingSpeed*dt;
			//--
			angle = Mathf.Clamp( angle , -swing.maxSwingAngle , swing.maxSwingAngle );
			swingSpeed = Mathf.Clamp( swingSpeed , -swing.maxSwingSpeed , swing.maxSwingSpeed );
			//--

            var offset = eyeRotate * Quaternion.AngleAxis(angle, rotateAxis) * swingOffset + swingOffsetBase;

            // Fixed offsets place the cat on the tire. When the decoration is turned, the offset
            // is mirrored through RevisionTurn and subtracted instead of added.
            offset.x += decoparts.IsTurned() ? 0.25f : -0.25f;
            offset.y += 2f;
            offset.z = 0;;
            offset = decoparts.RevisionTurn(offset);

            SetRotate(angle);
            if (decoparts.IsTurned())
            {
                SetPosition(charaOffsetPositionBase - offset);

            }
            else
            {
                SetPosition(charaOffsetPositionBase + offset);
            }
            // The tire turns at two thirds of the cat's angle: 30 degrees gives 20.
            swing.SetTireRotate(angle/1.5f);
			yield return null;

			t += dt;
		}

        //キャラ
        SetPosition(charaOffsetPositionBase);
        // Returns to the position and rotation captured before the loop, then crawls off through
        // the threshold point.
        SetRotate(charaOffsetRotateBase);
        PlayLoop(CharaAnime.LieProne);
        yield return null;
        PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireThresholdPoint, 0.2f);
        yield return null;
        PlayAnimeAndMoveAsync(CharaAnime.LieProne, routineParam.tireFromPoint, 0.2f);
        yield return null;

        playing = false;

            SetLookDirection(fromPosition);
            KeepGotoNoNormalize(fromPosition);
            yield return null;
    }

    /// <summary>
    /// Walks each landing point in order. The cat faces left when moving toward smaller X, and the
    /// facing is reversed when route.turn is set.
    /// </summary>
    IEnumerator _GoLandingPoint()
    {
        foreach( var route in routineParam.landingPoints )
		{
			var fromPosition = GetPosition();
			var toPosition = route.p;
			character.SetLeftOrRight(((fromPosition.x > toPosition.x) ^ route.turn));
			character.SetFrontOrBack(route.front);
			KeepGotoNoNormalize(toPosition);
			yield return null;
		}
		yield return null;
    }
}
