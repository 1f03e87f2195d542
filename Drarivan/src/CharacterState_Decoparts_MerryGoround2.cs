/*
 * Drives a character riding a horse on a merry-go-round. DecopartsRoutine asks the ride to Assign
 * a seat. If it gets one, the character walks the boarding path and jumps on, then copies the
 * horse's transform and animation each frame until GetOff is called or an abort is requested, and
 * finally jumps down to the nearest exit point. The ride is released in both _GetOff and
 * OnFinished. If Assign returns null, the character only plays an angry or heartbroken reaction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// メリーゴーラウンド2の上に乗る
public class CharacterState_Decoparts_MerryGoround2 : CharacterState_DecopartsBase {
  // 手動で降りたかどうか
  private bool getOff;

  // 乗ったかどうか
  private bool getOn;

  private MerryGoround2 merryGoround;
  /// <summary>
  /// Set only by DecopartsRoutine from Assign, and stays null when the ride refused the character;
  /// GetHorse and the horse helpers read through it.
  /// </summary>
  private MerryGoround2.RoutineParam param;

  // コンストラクタ
  public CharacterState_Decoparts_MerryGoround2(Character chara, CharacterAnimeManager anime,
                                                object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_MerryGoround2) {
  }

  // 終了時に呼ばれるハンドラ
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
  public MerryGoroundHorse2 GetHorse() {
    return param.horse;
  }

  // 上に乗る
  protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
    merryGoround = (MerryGoround2)decoparts;
    param =  merryGoround.Assign(this);
    if (param != null) {
      playing = true;
  
      // 座り待機状態
      animeManager.PlayLoop(CharaAnime.Sit2, false);

      // 馬に乗る
      RunAsyncAndBlockedResume(_GetOn());
      yield return null;

      // 馬に乗った状態
      bool change = false;
      // getOff is raised from outside through GetOff. An abort also ends the ride, but then the
      // landing reaction is angry or heartbroken instead of GladMute.
      while (!getOff && !RequestingAbort()) {
        // アニメーションを切り替える
        var trans = param.horse.GetCharaTransform();
        var anime = param.horse.GetCharaAnime();
        var current = animeManager.CurrentAnime;
        // change is raised after a SitFront frame, so the next SitSide frame gets a 50 percent
        // chance of SitSide_ShakeHand. The flag is cleared either way, so there is one roll per
        // front-to-side pass.
        if (change && anime == CharaAnime.SitSide) {
          // 横アニメーションはたまに手を挙げる
          if (Random.Range(0, 100) < 50) {
            anime = CharaAnime.SitSide_ShakeHand;
          }
          change = false;
        }
        if (current != anime) {
          // SitSide_ShakeHandならSitSideにループしない
          if (!(current == CharaAnime.SitSide_ShakeHand && anime == CharaAnime.SitSide)) {
            animeManager.PlayLoop(anime, false);
          }
        }
        if (!change && anime == CharaAnime.SitFront) {
          // 正面からつぎの状態ははさみうち
          change = true;
        }

        SetTransform(trans);
        animeManager.UpdateImage();
        yield return null;
      }

      // 馬から降りる
      RunAsyncAndBlockedResume(_GetOff());
      yield return null;

      // 馬から降りた状態 <= Update()が動き始めるタイミング(非常に大事)
      if (!RequestingAbort()) {
        PlayAnimeAsync(
          CharaAnime.GladMute, Random.Range(2, 5), false);
        yield return null;        
      }
      else {
        PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;
      }

      playing = false;
    }
    // 乗ることを拒絶された場合
    else {
      PlayAngryOrHeartBrokenAnimeAsync();
      yield return null;
    }
    yield return null;
  }

  // 馬の位置を取得
  private Vector3 _GetHorsePosition() {
    return param.horse.GetCharaTransform().position;
  }

  // 降りる
  private IEnumerator _GetOff() {
    animeManager.SetActiveShadow(true);
    merryGoround.Release(this);
    var getPoint = _GetNearExitPoint();
    SetLookDirection(getPoint);
    // _GetHorsePosition is passed as a delegate rather than a value, so the jump's start can
    // follow the moving horse; situpOffset matches the offset used when getting on.
    PlayJumpMotionToGroundAsync(
      getPoint, _GetHorsePosition, merryGoround.situpOffset,
      DEFAULT_JUMP_SPEED, 0.2f);
    yield return null;
  }

  // 手動で降りる
  public void GetOff() {
    getOff = true;
  }

  private Vector3 _GetNearExitPoint() {
    // The horse position is brought into the ride's own space with RevisionTurn so it can be
    // compared with exitPoints. The nearest point is then converted back to a world point by
    // TransformPoint.
    var get_local = decoparts.RevisionTurn(param.horse.transform.localPosition);
    var result = Util.GetNearPoint(get_local, merryGoround.exitPoints);
    return TransformPoint(result);
  }

  // 乗る
  private IEnumerator _GetOn() {
    MovePathAsync(merryGoround.GetGetOnPath(param.horse), 1);
    yield return null;

    // The shadow stays hidden from here until _GetOff or OnFinished turns it back on.
    animeManager.SetActiveShadow(false);
    var sitPoint = _GetHorsePosition() + merryGoround.situpOffset;
    SetLookDirection(sitPoint);
    PlayJumpMotionAsync(sitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;

    getOn = true;
  }

  // 乗ったかどうか
  public bool DoesGetOn {
    get {
      return getOn;
    }
  }
}
