/*
 * Moves a character into and out of a box decoration whose lid is driven by an Animation with
 * _open, _close and _jump clips named after the lid object. After the character jumps in, a roll
 * decides between two outcomes. In one, it sleeps inside, possibly with the lid closed while the
 * parent box animation plays. In the other, it crouches under the closed lid before springing up
 * with the lid's jump clip. Either way it then jumps out to the exit point, the lid closes and the
 * box's Finish is called. OnFinished walks the character back to the position saved when the
 * routine started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ChristmasPresentBox : CharacterState_DecopartsBase
{
    private Animation parentAnimation;
    /// <summary>
    /// Position of the character when DecopartsRoutine started; OnFinished walks back to it, so it
    /// stays zero if the state finishes before the routine runs.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;
    public CharacterState_Decoparts_ChristmasPresentBox(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ChristmasPresentBox)
    {
    }

    public override void OnFinished()
    {
        if(parentAnimation != null)
            parentAnimation.Stop();
        GotoWalkLiner(defaultPosition);
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        base.OnFinished();
    }

    /// <summary>
    /// Stops the box animation and runs the base handling before clearing playing, turning the
    /// shadow back on and calling the box's Finish.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if (parentAnimation != null)
            parentAnimation.Stop();
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        if (decoparts != null)
        {
            ((ChristmasPresentBox) decoparts).Finish();
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        var routineParam = (ChristmasPresentBox.RoutineParam)param_;
        defaultPosition = GetPosition();
        // Jump, sleep and exit points are offsets from the decoration's local position.
        var jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
        var sleepPosition = decoparts.transform.localPosition + routineParam.sleepPoint;
        var exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        var pumpkinBox_LidAnimation = routineParam.pumpkinBox_LidAnimation;
        parentAnimation = routineParam.parentAnimation;
        Log();


        float sleepMinTime = routineParam.sleepingMinTime;
        float sleepMaxTime = routineParam.sleepingMaxTime;

        float closeMinTime = routineParam.closeMinTime;
        float closeMaxTime = routineParam.closeMaxTime;
        int sleepCloseLibRate = routineParam.sleepLibCloseRate;

        int jumpRate = routineParam.jumpRate;
        
        playing = true;
        UpdateCharacterDivision(true);
        pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
        yield return null;
        SetDirection(true);
        this.character.SetBack();
        PlayJumpMotionAsync(jumpPosition);
        yield return null;
        // Integer Random.Range excludes 100, giving 0..99; e.g. with jumpRate 30, rolls 0 to 30
        // (31 of 100) take the jump branch and rolls 31 to 99 sleep.
        int jrate = UnityEngine.Random.Range(0, 100);
        if (jrate > jumpRate)
        {
            SetPosition(sleepPosition);
            SetDirection(false);
            character.SetFront();
            animeManager.Play(CharaAnime.SleepBegin);
            while (animeManager.IsPlaying())
            {
                yield return null;
            }
            float sleeptime = UnityEngine.Random.Range(closeMinTime, closeMaxTime);
            float sleepdeltatime = 0f;
            animeManager.PlayLoop(CharaAnime.Sleeping);
            int srate = UnityEngine.Random.Range(0, 100);
            // With sleepLibCloseRate 40, rolls 0 to 39 close the lid, a 40% chance.
            if (srate < sleepCloseLibRate)
            {
                pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
                parentAnimation.Play("HalloweenPumpkinBoxAnimation");

                // This closed-lid phase is timed on its own; sleepdeltatime only starts counting
                // after it, so the two waits add up.
                float closetime = UnityEngine.Random.Range(sleepMinTime, sleepMaxTime);
                float closedeltatime = 0f;
                while (closedeltatime < closetime)
                {
                    closedeltatime += Time.deltaTime;
                    yield return null;
                }
                parentAnimation.Stop();
                pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");

                if (pumpkinBox_LidAnimation.isPlaying)
                {
                    yield return null;
                }
            }
            while (sleepdeltatime < sleeptime)
            {
                sleepdeltatime += Time.deltaTime;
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
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
            while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_close"))
            {
                yield return null;
            }
            float mozomozotime = UnityEngine.Random.Range(3f, 6f);
            float mozomozodeltatime = 0f;
            while (mozomozodeltatime < mozomozotime)
            {
                mozomozodeltatime += Time.deltaTime;
                yield return null;
            }
            animeManager.SetActiveShadow(false);
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_jump");
            SetDirection(false);
            character.SetFront();
            animeManager.Play(CharaAnime.Jump2);
            // Starting local height of the character, used as the lower bound of the clamp below.
            float nyankodefaultpos = character.transform.localPosition.y;
            float time_j = 0f;
            while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name+ "_jump"))
            {
                time_j += Time.deltaTime;
                float y = 0f;
                // The character's height follows the lid, 3.5 units below it, and is kept between
                // its starting height and the lid; e.g. a lid at 5 with a start of 0 gives 1.5,
                // and a lid at 2 gives 0. Once the height rests at the start after more than 1 s,
                // the character is snapped to the jump point and crouches.
                y = pumpkinBox_LidAnimation.transform.position.y - 3.5f;
                y = Mathf.Clamp(y, nyankodefaultpos, pumpkinBox_LidAnimation.transform.position.y);
                Vector3 pos = new Vector3(character.transform.localPosition.x, y, character.transform.localPosition.z);
                SetPosition(pos);
                Debug.Log("time_j:" + time_j);
                if (y == nyankodefaultpos && time_j > 1f)
                {
                    SetPosition(jumpPosition);
                    animeManager.PlayLoop(CharaAnime.Crouch);
                }
                yield return null;
            }
            float yointime = UnityEngine.Random.Range(2.0f, 4.0f);
            float yoindeltatime = 0f;
            while (yoindeltatime < yointime)
            {
                yoindeltatime += Time.deltaTime;
                yield return null;
            }
            // Snaps back to the jump point whether or not the clamp above reached it, before the
            // lid reopens.
            SetPosition(jumpPosition);
            animeManager.PlayLoop(CharaAnime.Crouch);
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
            while (pumpkinBox_LidAnimation.isPlaying)
            {
                yield return null;
            }
            yield return null;
        }
        yield return null;
        // Both branches rejoin here: the character faces front, jumps to the exit point, and the
        // lid closes behind it.
        SetDirection(false);
        character.SetFront();
        PlayJumpMotionAsync(exitPosition);
        yield return null;
        pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");

        playing = false;
        if (decoparts != null)
        {
            ((ChristmasPresentBox)decoparts).Finish();
        }


        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
    private void Log()
    {
        Debug.Log("animation:" + parentAnimation.GetComponent<Animation>());
    }
    /// <summary>
    /// When entering, the character faces back and to the right if objManager.HasTurned, else to
    /// the left; when leaving, it faces front with the sides swapped.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
                character.SetRight();
            else
                character.SetLeft();
            return;
        }
        character.SetFront();
        if (objManager.HasTurned)
            character.SetLeft();
        else
            character.SetRight();
    }
}
