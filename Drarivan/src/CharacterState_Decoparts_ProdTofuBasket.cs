/*
 * Moves a cat into a tofu basket deco part, sits it there for ten seconds and hops it back out.
 * DecopartsRoutine stores the parameters and dispatches on actionType. Only IN has a routine, so
 * any other type ends the visit at once. InRoutine uses the first two path points of the part's
 * parameters, passed through TransformPoint: path[0] is the spot in front and path[1] the seat.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdTofuBasket : CharacterState_DecopartsBase
{
  private ProdTofuBasket nyankoStatue;
  private ProdTofuBasket.RoutineParam routineParam;
  private ProdTofuBasket.RouteParam routeParam;
  private ProdTofuBasket.ActionType actionType = ProdTofuBasket.ActionType.NUM;

  public CharacterState_Decoparts_ProdTofuBasket(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdTofuBasket)
  {
  }

  public override void OnFinished()
  {
    RestoreShadow();
    // Finish needs routineParam, which DecopartsRoutine sets, so a state that ends earlier skips
    // it.
    if (decoparts != null && routineParam != null)
      ((ProdTofuBasket)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
    base.OnFinished();
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    RestoreShadow();
    if (decoparts != null)
    {
      // The part's scale and rotation are reset to identity before the base moving routine starts.
      decoparts.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
      decoparts.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
    }
    RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    routineParam = (ProdTofuBasket.RoutineParam) param_;
    nyankoStatue = decoparts.GetComponent<ProdTofuBasket>();
    ProdTofuBasket.ActionType actionType = routineParam.actionType;
    switch (actionType)
    {
      case ProdTofuBasket.ActionType.IN:
        RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null, null);
        yield return null;
        break;
    }
  }

  private IEnumerator InRoutine(ProdTofuBasket.RoutineParam param, bool resumed)
  {
    GotoRunningLiner(param.entryPoint, true, true);
    yield return null;
    GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
    yield return null;
    if (!nyankoStatue.IsTurned())
      character.Direction = Character.DIRECTION.BackRight;
    else
      character.Direction = Character.DIRECTION.Back;
    animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return null;
    PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
    yield return null;
    if (!nyankoStatue.IsTurned())
      character.Direction = Character.DIRECTION.Left;
    else
      character.Direction = Character.DIRECTION.Right;
    // The seat pose is half a unit below path[1]; Situp returns the cat to path[1] itself.
    PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1] - Vector3.up * 0.5f), 0.3f);
    yield return null;
    animeManager.PlayLoop(CharaAnime.Sit, false);
    yield return null;
    // A fixed ten-second sit counted down per frame; abort requests are not checked here.
    float time = 10f;
    while (time > 0f)
    {
      time -= Time.deltaTime;
      yield return null;
    }
    PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]), 0.3f);
    yield return null;
    animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return null;
    time = 0.5f;
    while (time > 0f)
    {
      time -= Time.deltaTime;
      yield return null;
    }
    // The routine ends on path[0] and does not return to entryPoint.
    PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
    yield return null;
  }
}
