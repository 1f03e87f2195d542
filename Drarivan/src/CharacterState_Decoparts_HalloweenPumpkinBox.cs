/*
 * Runs a character through the Halloween pumpkin box as a coroutine. It opens the lid and jumps to
 * a point by the box. A random roll then picks one of two paths: the character lies down at a
 * sleep point, sometimes while the lid closes and the box animates, or it hides inside the box and
 * is lifted out with the lid's jump clip. Last, it arcs to an exit point along a Bezier curve and
 * walks off. The start position saved in defaultPosition is where OnFinished walks the character
 * back to.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// 飾り物関連のステートクラス.
/// </summary>
public class CharacterState_Decoparts_HalloweenPumpkinBox : CharacterState_DecopartsBase
{
    /// <summary>
    /// デフォルトの場所
    /// </summary>
	private Vector3 defaultPosition = Vector3.zero;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_HalloweenPumpkinBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HalloweenPumpkinBox)
    {
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    public override void OnFinished()
    {
        // If the routine never ran, defaultPosition is still Vector3.zero. The shadow is turned
        // back on here because the hiding branch switches it off and never restores it.
        GotoWalkLiner(defaultPosition);
        animeManager.SetActiveShadow(true);
        base.OnFinished();
    }

    /// <summary>
    /// Moving状態時の処理.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine is handed over first; only then is playing cleared and the box
        // finished, and the method ends after one frame.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (decoparts != null)
        {
            (decoparts as HalloweenPumpkinBox).Finish();
        }
        yield return null;
    }

    /// <summary>
    /// 飾り物のメインルーチン.
    /// </summary>
    /// <param name="param_"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
	protected override IEnumerator	DecopartsRoutine(object param_, bool resumed)
    {
        //本体.
		HalloweenPumpkinBox.RoutineParam	routineParam = (HalloweenPumpkinBox.RoutineParam)param_;

        //初期位置を退避.
		defaultPosition = GetPosition();

        //各アクションポイントを確定.
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
		// All three points are offsets from the box's local position, so they follow the box
		// wherever it is placed.
		Vector3 sleepPosition = decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        //パラメータに合わせて念のためにキャッシュ.
		Animation _pumpkinBox_LidAnimation = routineParam.pumpkinBox_LidAnimation;
		Animation _parentAnimation = routineParam.parentAnimation;
		float _sleepMinTime = routineParam.sleepingMinTime;
		float _sleepMaxTime = routineParam.sleepingMaxTime;
		float _closeMinTime = routineParam.closeMinTime;
		float _closeMaxTime = routineParam.closeMaxTime;
		int sleepCloseLibRate = routineParam.sleepLibCloseRate;
		int jumpRate = routineParam.jumpRate;

		playing = true;

		UpdateCharacterDivision (true);

        // かぼちゃのふたを開く
        _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_open");

        //１FIXつぎのアニメに行くためにどうしても1フレーム作る必要が発生.
        yield return null;
		
        // 登場アニメ
        SetDirection( true );
        character.SetBack();
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		//１Frameずらしてはいると煙が発生しない場合があるためずらして読み込む.
		yield return null;

        //jumprateに合わせて寝る土台に行くかカボチャの中に隠れるか.
        int j_rate = Random.Range(0, 100);

        // The roll is 0 to 99, and rolls above jumpRate take the sleep branch. With jumpRate 30,
        // rolls 0 to 30 hide (31 percent); a jumpRate of 99 or more always hides.
        if (j_rate > jumpRate)
        {
			SetPosition (sleepPosition);
            SetDirection(false);
            character.SetFront();
            animeManager.Play(CharaAnime.SleepBegin);
            while (animeManager.IsPlaying())
            {
                yield return null;
            }
            // sleep_time is drawn from the close range, and close_time below from the sleeping
            // range. The two waits run one after the other, so a sleep with the lid closing lasts
            // close_time plus sleep_time.
            float sleep_time = Random.Range(_closeMinTime, _closeMaxTime);
            float sleep_deltatime = 0.0f;
            animeManager.PlayLoop(CharaAnime.Sleeping);
            int s_rate = Random.Range(0, 100);
           

            // With sleepLibCloseRate 40, rolls 0 to 39 close the lid, a 40 percent chance.
            if (s_rate < sleepCloseLibRate)
            {
                _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_close");

                _parentAnimation.Play("HalloweenPumpkinBoxAnimation");
                float close_time = Random.Range(_sleepMinTime, _sleepMaxTime);
                float close_deltatime = 0.0f;
                while (close_deltatime < close_time)
                {
                    close_deltatime += Time.deltaTime;
                    yield return null;
                }
                _parentAnimation.Stop();
                _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_open");
                // This waits at most one frame for the reopening lid, unlike the loops that wait
                // for a clip to end.
                if (_pumpkinBox_LidAnimation.isPlaying)
                {
                    yield return null;
                }
            }


            while (sleep_deltatime < sleep_time)
            {
                sleep_deltatime += Time.deltaTime;
                yield return null;
            }
            animeManager.Play(CharaAnime.SleepEnd);
            while (animeManager.IsPlaying())
            {
                yield return null;
            }
            yield return null;
        }
		
		else
		{
            animeManager.PlayLoop(CharaAnime.Crouch);
            _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_close");
            while(_pumpkinBox_LidAnimation.IsPlaying(_pumpkinBox_LidAnimation.name + "_close"))
            {
                yield return null;
            }
            float mozomozotime = Random.Range(3.0f,6.0f);
            float mozomozodeltatime = 0.0f;
            while(mozomozodeltatime < mozomozotime)
            {
                mozomozodeltatime += Time.deltaTime;
                yield return null;
            }
            // The shadow stays off from here until OnFinished.
            animeManager.SetActiveShadow(false);
            _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_jump");
            SetDirection(false);
            character.SetFront();
            animeManager.Play(CharaAnime.Jump2);
            float nyankodefaultpos = character.transform.localPosition.y;
            float time_j = 0.0f;


            while (_pumpkinBox_LidAnimation.IsPlaying(_pumpkinBox_LidAnimation.name + "_jump"))
            {
                time_j += Time.deltaTime;
                //GetPoseAtTimeと高さを調整するため、適当に足してみている.
                float height = 0.0f;
                // The character follows the lid 3.5 units below it, clamped between its starting
                // height and the lid. With the lid at y 5 and a start of 2, 1.5 clamps up to 2;
                // with the lid at y 8 the height is 4.5.
                height = _pumpkinBox_LidAnimation.transform.position.y-3.5f;
                height = Mathf.Clamp (
					height
					, nyankodefaultpos
					, _pumpkinBox_LidAnimation.transform.position.y
					);

                Vector3 pos = new Vector3 (
					character.transform.localPosition.x
					, height
					, character.transform.localPosition.z
					);
                 SetPosition(pos);

                 Debug.Log("time_j:" + time_j);

                 // Once the height is back on its lower bound after more than a second, the
                 // character snaps to the jump point and crouches. This can repeat on every
                 // remaining frame of the lid clip.
                 if (height == nyankodefaultpos && time_j > 1.0f)
                 {
                     SetPosition(jumpPosition);
                     animeManager.PlayLoop(CharaAnime.Crouch);
                 }
                 yield return null;
            }


            float yointime = Random.Range(2.0f, 4.0f);
            float yoindeltatime = 0.0f;
            
            while(yoindeltatime < yointime)
            {
                yoindeltatime += Time.deltaTime;
                yield return null;
            }
            // Snapping again makes the exit arc start at jumpPosition, whatever height the lift
            // left behind.
            SetPosition(jumpPosition);
            animeManager.PlayLoop(CharaAnime.Crouch);
            yield return null;

            _pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_open");
            while(_pumpkinBox_LidAnimation.isPlaying)
            {
                yield return null;
            }
            yield return null;
		}
		
        yield return null;

        // 退室アニメ
		Bezier2 bezier_a = new Bezier2(
			jumpPosition
			, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2f
			, exitPosition);

		// The exit arc built above runs from the jump point to the exit point, with its control
		// point at their midpoint raised by twice Character.JumpVector.
		SetDirection( false );
        character.SetFront();
		animeManager.Play(CharaAnime.Jump1);
		while( animeManager.IsPlaying() ){
			yield return null;
		}

		// ジャンプ中
		SetDirection( false );
        character.SetFront();
		animeManager.Play(CharaAnime.Jump2);
		// Curve progress is elapsed time over the Jump2 clip length, clamped to 1. With a 0.5 s
		// clip, 0.25 s in gives curve parameter 0.5.
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0f;
		while (animeManager.IsPlaying())
		{
			SetPosition(bezier_a.GetPointAtTime(Mathf.Clamp01(t_a / time_a)));
			t_a += Time.deltaTime;
			yield return null;
		}
		// The loop can stop short of the curve's end, so the character is placed exactly on
		// exitPosition.
		SetPosition(exitPosition);

		// 着地
		SetDirection( false );
        character.SetFront();
		animeManager.Play(CharaAnime.Jump3);
		while( animeManager.IsPlaying() ){
			yield return null;
		}
        yield return null;

		_pumpkinBox_LidAnimation.Play(_pumpkinBox_LidAnimation.name + "_close");

		// As in OnDecopartsMoving, playing is cleared and the box finished before the character
		// walks away from the exit point.
		playing = false;

		if (decoparts != null)
		{
			(decoparts as HalloweenPumpkinBox).Finish ();
		}

		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
		}

        /// <summary>
        /// Entering shows the back and turns right when objManager.HasTurned is set, otherwise
        /// left. Leaving shows the front with the sides swapped.
        /// </summary>
        private void UpdateCharacterDivision(bool IsEnteringRoom)
        {
            if(IsEnteringRoom)
            {
                character.SetBack();
                if (objManager.HasTurned)
                {
                    character.SetRight();
                }
                else
                {
                    character.SetLeft();
                }
            }
            else
            {
                character.SetFront();
                if(objManager.HasTurned)
                {
                    character.SetLeft();
                }
                else
                {
                    character.SetRight();
                }
            }
        }
}
