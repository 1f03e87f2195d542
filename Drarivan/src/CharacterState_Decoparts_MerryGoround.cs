/*
 * Lets a character ride one horse of a merry-go-round that can refuse it. DecopartsRoutine gets a
 * seat through Assign, walks the get-on path and jumps onto the horse. It then copies the horse's
 * animation and transform each frame until GetOff is called or an abort is requested. After that
 * it releases the seat, jumps down to the exit point nearest the horse, and plays a glad or angry
 * reaction.
 */
using UnityEngine;
using System.Collections;

// メリーゴーラウンドの上に乗る
public class CharacterState_Decoparts_MerryGoround : CharacterState_DecopartsBase {
  // 手動で降りたかどうか
  private bool getOff;

  private MerryGoround merryGoround;
  private MerryGoround.RoutineParam param;

  public CharacterState_Decoparts_MerryGoround(Character chara, CharacterAnimeManager anime,
                                               object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_MerryGoround) {
  }

  public override void OnFinished() {
    animeManager.SetActiveShadow(true);
    RestoreShadow();
    if (merryGoround != null) {
      merryGoround.Release(this);
    }
    base.OnFinished();
    playing = false;
  }

  protected override IEnumerator OnDecopartsMoving() {
    RestoreShadow();
    SetRotate(0);
    return base.OnDecopartsMoving();
  }

  // 乗っている馬を取得
  public MerryGoroundHorse GetHorse() {
    return param == null ? null : param.horse;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
    merryGoround = (MerryGoround)decoparts;
    // Null means the ride refused this character, and that branch ends the routine without setting
    // playing or DoesGetOn.
    param = merryGoround.Assign(this);
    if (param == null) {
      // 乗ることを拒絶された
      PlayAngryOrHeartBrokenAnimeAsync();
      yield return null;
      yield break;
    }
    playing = true;
    animeManager.PlayLoop(CharaAnime.Sit2, false);

    // 馬に乗る
    MovePathAsync(merryGoround.GetGetOnPath(param.horse), 1);
    yield return null;
    animeManager.SetActiveShadow(false);
    var sitPoint = _GetHorsePosition() + merryGoround.situpOffset;
    SetLookDirection(sitPoint);
    PlayJumpMotionAsync(sitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;
    // Set only after landing on the horse, and never cleared by this class.
    DoesGetOn = true;

    // 馬と一緒に回る
    while (!getOff && !RequestingAbort()) {
      var anime = param.horse.GetCharaAnime();
      if (animeManager.CurrentAnime != anime) {
        animeManager.PlayLoop(anime, false);
      }
      SetTransform(param.horse.GetCharaTransform());
      animeManager.UpdateImage();
      yield return null;
    }

    // 馬から降りる
    animeManager.SetActiveShadow(true);
    merryGoround.Release(this);
    // The horse's local position goes through RevisionTurn before the nearest exit point is
    // picked, and the chosen point is converted with TransformPoint.
    var local = decoparts.RevisionTurn(param.horse.transform.localPosition);
    var exitPoint = TransformPoint(Util.GetNearPoint(local, merryGoround.exitPoints));
    SetLookDirection(exitPoint);
    PlayJumpMotionToGroundAsync(exitPoint, _GetHorsePosition, merryGoround.situpOffset, DEFAULT_JUMP_SPEED, 0.2f);
    yield return null;

    if (!RequestingAbort()) {
      // The int overload of Random.Range excludes its upper bound, so this passes 2, 3 or 4.
      PlayAnimeAsync(CharaAnime.GladMute, Random.Range(2, 5), false);
    }
    else {
      PlayAngryOrHeartBrokenAnimeAsync();
    }
    yield return null;
    playing = false;
  }

  private Vector3 _GetHorsePosition() {
    // Reads param.horse without a null check, so it is only valid after Assign returned a param.
    return param.horse.GetCharaTransform().position;
  }

  // 手動で降りる
  public void GetOff() {
    getOff = true;
  }

  // 乗ったかどうか
  public bool DoesGetOn { get; private set; }
}
