/*
 * Walks a character to an oden stand seat and keeps it sitting while the stand's facility is
 * cooking with items waiting, then stands it up and walks it back to the entry. If closeOdenStand
 * is set, the character instead plays an angry reaction and clears the flag, so only the first
 * arrival reacts. OnFinished calls Finish with useMask only when both the decoration and the param
 * were set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_OdenStand : CharacterState_DecopartsBase
{
  OdenStand.RoutineParam routineParam;
  OdenStand odenStand;

  public CharacterState_Decoparts_OdenStand(Character chara, CharacterAnimeManager anime, object param, bool resume
    ) : base(chara, anime, CharacterState.Decoparts_OdenStand) {}

  public override void OnFinished()
  {
    base.OnFinished();
    if(decoparts != null && routineParam != null) {
      ((OdenStand)decoparts).Finish(routineParam.useMask);
    }
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    routineParam = (OdenStand.RoutineParam)param_;
    odenStand = (OdenStand)decoparts;
    Vector3 basePosition = decoparts.transform.localPosition;
    Vector3 fromPosition = basePosition + routineParam.entryPoint;
    Vector3 toPosition = basePosition + routineParam.sitPoint;
    // A point at fraction sitStartTiming from entry to seat; 0.5 gives the halfway point. The
    // character walks there, then sits down while sliding to the seat over sitTime.
    Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

    if(odenStand.closeOdenStand) {
      PlayAnimeAsync(CharaAnime.Angry, /*loop=*/false);
      yield return null;
      odenStand.closeOdenStand = false;
      yield break;
    }

    KeepGotoNoNormalize(middlePosition);
    yield return null;
    SetLookDirection(fromPosition);
    PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
    yield return null;
    SetPosition(toPosition);
    SetLookDirection(decoparts.GetCenter());
    animeManager.PlayLoop(CharaAnime.Sit2);
    float waitTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
    float nowTime = 0.0f;
    // Sitting ends on abort, on a non-positive m_CookingStartTime, on an empty wait list, or after
    // waitTime seconds of frame time.
    while (!RequestingAbort() && routineParam.facility.m_CookingStartTime > 0 && 0 < routineParam.facility.GetWaitItemList().Count && waitTime > nowTime) {
      nowTime += Time.deltaTime;
      yield return null;
    }
    SetLookDirection(fromPosition);
    PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
    yield return null;
    SetPosition(middlePosition);
    GotoWalkLinerNoNormalize(fromPosition);
    yield return null;
  }
}
