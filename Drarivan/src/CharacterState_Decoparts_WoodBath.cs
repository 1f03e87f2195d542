/*
 * Takes a character through a bath in a WoodBath. It makes two jumps along quadratic arcs, from
 * the entry point to the stair and from there into the seat, then spawns two ripple effects with a
 * sound, soaks for a fixed 30 seconds, stands and jumps out to the exit point. All points are
 * offsets from the decoration's localPosition. sitIndex, kept from the param, is what Finish
 * receives, and defaultPosition, the spot held on entry, is where OnFinished walks the character
 * back to. The shadow is off from the first jump until the exit landing.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WoodBath : CharacterState_DecopartsBase
{
    private Vector3 defaultPosition = Vector3.zero;
    /// <summary>
    /// Stays -1 until DecopartsRoutine runs; it is passed to Finish as given.
    /// </summary>
    private int sitIndex = -1;

    public CharacterState_Decoparts_WoodBath(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WoodBath) { }

    public override void OnFinished()
    {
        this.GotoWalkLiner(this.defaultPosition);
        base.OnFinished();

        if (this.decoparts != null)
        {
            ((WoodBath)this.decoparts).Finish(this.sitIndex);
        }
    }

    /// <summary>
    /// Runs the base moving logic, then clears playing, restores the shadow and releases the seat
    /// through Finish, ending the bath.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        this.playing = false;
        this.animeManager.SetActiveShadow(true);

        if (this.decoparts != null)
        {
            ((WoodBath)this.decoparts).Finish(this.sitIndex);
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
    {
        WoodBath.RoutineParam routineParam = (WoodBath.RoutineParam)param_;
        this.sitIndex = routineParam.index;
        this.defaultPosition = this.GetPosition();

        Vector3 entryPosition = this.decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 stairPosition = this.decoparts.transform.localPosition + routineParam.stairPoint;
        // jumpPosition is the sit point raised 0.6 on y, where the jump in lands and the jump out
        // starts; stayPosition is the sit point itself.
        Vector3 jumpPosition = this.decoparts.transform.localPosition + routineParam.sitPoint + new Vector3(0.0f, 0.6f, 0.0f);
        Vector3 stayPosition = this.decoparts.transform.localPosition + routineParam.sitPoint;
        Vector3 exitPosition = this.decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 ripplePosition = this.decoparts.transform.localPosition + routineParam.ripplePoint;
        Vector3 ripplePosition1 = this.decoparts.transform.localPosition + routineParam.ripplePoint1;
        GameObject rippleeffect = routineParam.ripple;

        this.playing = true;
        this.animeManager.SetActiveShadow(false);

        // Bezier2 takes start, control and end points; the control point is the midpoint lifted by
        // twice JumpVector. With entry (0,0,0) and stair (2,0,0), it is (1,0,0) + 2 * JumpVector.
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + stairPosition) * 0.5f + Character.JumpVector * 2f, stairPosition);
        // BackRight when the stair lies to the right of the entry, Back otherwise.
        Character.DIRECTION EntryDirection = (entryPosition.x < stairPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
        this.character.Direction = EntryDirection;
        animeManager.Play(CharaAnime.Jump1, null);
        while (this.animeManager.IsPlaying())
            yield return null;
        animeManager.Play(CharaAnime.Jump2, null);

        // Jump2's clip length paces the arc: rate = t / time, clamped to 1, so with a 0.5 s clip
        // at t = 0.25 the curve parameter is 0.5.
        float time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0;
        while (this.animeManager.IsPlaying())
        {
            float rate = Mathf.Clamp01(t / time);
            SetPosition(bezier.GetPointAtTime(rate));
            t += Time.deltaTime;
            yield return null;
        }

        bezier = new Bezier2(stairPosition, (stairPosition + jumpPosition) * 0.5f + Character.JumpVector * 2f, jumpPosition);
        animeManager.Play(CharaAnime.Jump1, null);
        while (this.animeManager.IsPlaying())
            yield return null;
        animeManager.Play(CharaAnime.Jump2, null);

        time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        t = 0;
        while (this.animeManager.IsPlaying())
        {
            float rate = Mathf.Clamp01(t / time);
            SetPosition(bezier.GetPointAtTime(rate));
            t += Time.deltaTime;
            yield return null;
        }

        // Two copies of the param's ripple prefab go through SetParent to the decoparts transform
        // and are then placed at the two ripple points.
        GameObject ripple = Object.Instantiate(rippleeffect);
        GameObject ripple1 = Object.Instantiate(rippleeffect);
        ripple.SetParent(this.decoparts.transform);
        ripple1.SetParent(this.decoparts.transform);
        ripple.transform.position = ripplePosition;
        ripple1.transform.position = ripplePosition1;
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
        // The arc loop stops when Jump2 ends, which may be before rate reaches 1, so the landing
        // point is set directly.
        SetPosition(jumpPosition);
        animeManager.Play(CharaAnime.Jump3, null);
        while (this.animeManager.IsPlaying())
            yield return null;
        this.playing = true;

        Character.DIRECTION SitDirection = Character.DIRECTION.Left;
        // Seat 2 faces opposite to the others: Right rather than Left when the entry is left of
        // the seat.
        if (sitIndex == 2)
            SitDirection = (entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        else
            SitDirection = (entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;

        this.character.Direction = SitDirection;
        animeManager.Play(CharaAnime.Sitdown, null);
        this.character.transform.position = stayPosition;

        float sitt = 0;
        // Holds stayPosition every frame for 30 seconds of frame time, so nothing else moves the
        // character while it soaks.
        float sittime = 30;
        while (sitt < sittime)
        {
            sitt += Time.deltaTime;
            SetPosition(stayPosition);
            yield return null;
        }

        animeManager.PlayLoop(CharaAnime.Sit);
        yield return null;

        // Seat 2 turns to face the side the other seats already face before standing.
        if (sitIndex == 2)
            character.Direction = (entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;

        // stayPosition raised 0.6 is jumpPosition, so the exit arc starts where the entry arc
        // ended.
        SetPosition(stayPosition + new Vector3(0.0f, 0.6f, 0.0f));
        animeManager.Play(CharaAnime.Situp, null);
        yield return null;

        PlayAnimeAsync(CharaAnime.FarmCare, false);
        yield return null;
        this.playing = false;
        yield return null;

        Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        animeManager.Play(CharaAnime.Jump1, null);
        while (this.animeManager.IsPlaying())
            yield return null;
        animeManager.Play(CharaAnime.Jump2, null);

        float time_a = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t_a = 0;
        while (this.animeManager.IsPlaying())
        {
            float rate = Mathf.Clamp01(t_a / time_a);
            SetPosition(bezier_a.GetPointAtTime(rate));
            t_a += Time.deltaTime;
            yield return null;
        }

        SetPosition(exitPosition);
        animeManager.Play(CharaAnime.Jump3, null);
        while (this.animeManager.IsPlaying())
            yield return null;

        yield return null;

        this.playing = false;

        // Finish is also reached from OnDecopartsMoving and OnFinished, each time with the same
        // sitIndex.
        if (this.decoparts != null)
        {
            ((WoodBath)this.decoparts).Finish(sitIndex);
        }
        this.animeManager.SetActiveShadow(true);

        // The walk to exitPosition starts with the shadow back on and playing already cleared.
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
}
