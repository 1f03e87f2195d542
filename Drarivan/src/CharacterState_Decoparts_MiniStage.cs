/*
 * Pairs two characters at a MiniStage. Each registers with Assign, walks to its actionPoint, and
 * waits until stage.GetPartner returns the other state, the wait limit runs out, or an abort is
 * requested. With a partner, _MainAction plays either Sing rounds (Funny) or Dance on the
 * partner's signal (Straight). The two instances coordinate by writing and reading each other's
 * private playAnime, quit and abort fields. Afterwards the character is released, its z is pulled
 * back within the edge, and it returns to entryPoint; OnFinished releases it again and calls
 * Finish.
 */
using UnityEngine;
using System.Collections;

// テーブルの上に乗る
public class CharacterState_Decoparts_MiniStage : CharacterState_DecopartsBase {
  private MiniStage stage;
  private MiniStage.RoutineParam param;

  // 移動できなかった場合
  private bool abort;

  // 移動してよい場合
  private bool quit;

  // おどるアニメをするかどうか
  private bool playAnime;

  // コンストラクタ
  public CharacterState_Decoparts_MiniStage(Character chara, CharacterAnimeManager anime,
                                            object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_MiniStage) {
  }

  // 終了時に呼ばれるハンドラ
  public override void OnFinished() {
    base.OnFinished();
    if (stage != null && param != null) {
      stage.Release(this, param);
      stage.Finish(param);
    }
  }

  // パートナーを取得
  private CharacterState_Decoparts_MiniStage _GetPartner() {
    return stage.GetPartner(param);
  }

  // おしゃべり待機
  private IEnumerator _Wait() {
    // 待機ループアニメーション
    animeManager.PlayLoop(CharaAnime.Wait, false);

    float actionTimer = 0;
    float limit = stage.maxWaitTime;

    // パートナーが見つかるか、もう待機できなくなるまで続ける
    while (_GetPartner() == null && !RequestingAbort() && limit > 0) {
      float dt = Time.deltaTime;

      // actionTimer starts at 0, so the first frame already triggers an action; after that one
      // fires every waitActionInterval seconds.
      actionTimer -= dt;
      limit -= dt;

      // アクションタイミングになった場合
      if (actionTimer < 0) {
        if (decoparts.GetGotoDecopartsChara() == 0) {
          // ネコちゃん / ロボある
          character.GotoFreeCatToDecoparts(objManager, false, 1);
        } else {
          // actionTimer is negative here by the frame's overshoot, so limit also shrinks by half
          // of it. An overshoot of 0.02 takes a further 0.01 off the wait.
          limit += actionTimer * 0.5f;
        }

        var beforeDirection = character.Direction;
        // はんびしない方向はが向くようにする
        character.SetLeftOrRight((Random.Range(0, 2) == 0));
        character.SetFrontOrBack((Random.Range(0, 2) == 0));
        actionTimer = stage.waitActionInterval;

        // 向きが変わっていたら再度アニメーションをする
        if (character.Direction != beforeDirection) {
          animeManager.UpdateImage();
        }
      }
      yield return null;
    }

    // パートナーが見つからなかったら抜ける
    if (_GetPartner() == null) {
      PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
      yield return null;
    }
  }

  // Zが画面からはみ出してないか
  private void _RevisionZ() {
    Vector3 pos = GetPosition();
    // For example, a decoparts z of 5 and EdgeLength 2 give limitZ 3, so a character at z 3.5
    // moves to 2.9; smaller z values are left alone.
    float limitZ = decoparts.transform.localPosition.z - objManager.EdgeLength();
	    
    if (pos.z > limitZ) {
      pos.z = limitZ - 0.1f;
      SetPosition(pos);
    }
  }

  // 上に乗る
  protected override IEnumerator DecopartsRoutine(object _param, bool resumed) {
    param = (MiniStage.RoutineParam)_param;
    stage = (MiniStage)decoparts;
    playing = true;

    // ステージ集合場所に登録
    stage.Assign(this, param);

    _RevisionZ();

    KeepGotoNoNormalize(param.actionPoint);
    yield return null;

    // 集合場所
    RunAsyncAndBlockedResume(_Wait());
    yield return null;

    // パートナーといっしょに内部処理
    if (!RequestingAbort() && _GetPartner() != null) {
      RunAsyncAndBlockedResume(_MainAction(param.type));
      yield return null;
    }

    // ステージから解除
    stage.Release(this, param);
    playing = false;

    _RevisionZ();

    // 入口まで移動
    GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);  // 走ってもどる
    yield return null;
  }

  // パートナーのアニメーションをおどるにする
  private void _KickPartnerAnime() {
    var partner = _GetPartner();
    if (partner == null) {
      return;  // パートナーなし
    }
    // This sets the partner instance's flag, which its Straight waits poll before each Dance.
    partner.playAnime = true;
  }

  // パートナーといっしょに内部処理
  private IEnumerator _MainAction(MiniStage.ActionType type) {
    CharacterState_Decoparts_MiniStage partner = null;

    // おどるアニメを待つ
    if (type == MiniStage.ActionType.Straight) {
      animeManager.PlayLoop(CharaAnime.Wait, false);
      while (!playAnime && _GetPartner() != null && !RequestingAbort()) {
        yield return null;
      }
    }

    if (type == MiniStage.ActionType.Funny) {
      // 自分以外のおしゃれアニメーションをおどるアニメーションにする
      _KickPartnerAnime();
    }

    // 自分以外のおしゃれアニメーションをおどるアニメーションにする
    var callback = new CharacterAnimeManager.CALLBACK_INFO(0, _KickPartnerAnime);
    // The callback set is passed only to the last Sing of each Funny round.
    var callbacks = new CharacterAnimeManager.CALLBACK_INFO[] { callback };

    // 全体の中央を向く
    SetLookDirection(stage.GetCenter());

    // アクションの回数
    int actionCount = Random.Range(stage.minActionCount, stage.maxActionCount);
    // The loop ends when the partner disappears or has set quit; a null partner leads to the angry
    // or heartbroken ending below.
    while ((partner = _GetPartner()) != null && !partner.quit) {
      if (RequestingAbort()) {
        abort = true;
        break;
      }

      if (type == MiniStage.ActionType.Funny) {
        // おしゃべりアニメ

        int funnyActionCount = Random.Range(1, 7);
        // funnyActionCount is 1 to 6, so 0 to 5 plain Sing plays, each with its own PlayFunnySE
        // index starting at 1, come before the callback Sing.
        for (int i = 1; i < funnyActionCount; i++) {
          stage.PlayFunnySE(i);

          PlayAnimeAsync(CharaAnime.Sing, false);
          yield return null;
        }

        yield return null;

        // 自分以外のおしゃれアニメーションをおどるアニメにする
        PlayAnimeAsync(CharaAnime.Sing, callbacks, false);
        yield return null;

        if (--actionCount < 0) {
          quit = true;
          break;
        }
      }
      else {
        // おどるアニメ
        animeManager.PlayLoop(CharaAnime.Wait, false);
        while (!playAnime && !RequestingAbort() && _GetPartner() != null) {
          yield return null;
        }
        // Cleared after each wait, so every Dance needs a fresh kick from the partner.
        playAnime = false;

        if (!RequestingAbort() && _GetPartner() != null) {
          stage.PlayRandomStraightSE();
          PlayAnimeAsync(CharaAnime.Dance, false);
          yield return null;
        }
      }
    }

    // 時間切れか異常ならハートブロークン
    if (RequestingAbort() || partner == null || partner.abort) {
      PlayAngryOrHeartBrokenAnimeAsync();
      yield return null;
    }
    else {

      if (Random.Range(0, 100) < 60) {
        PlayAnimeAsync(CharaAnime.GladMute, 3, false);
        yield return null;
      }
      else {
        PlayAnimeAsync(CharaAnime.FarmCare, false);
        yield return null;
      }
    }
  }
}
