/*
 * Runs one audience member at the Halloween stage decoration: it registers with the stage, runs to
 * its seat, faces the stage and then loops until an abort request, a performer abort or Quit.
 * Inside the loop it sits while a performer is entering or performing, and it plays a reaction
 * whenever Action has set one with a deadline; each reaction is used once and then reset to None.
 * When the loop ends it may play a goodbye animation and then walks to the nearest exit computed
 * in _Exit. OnFinished gives the seat back to the stage.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Halloween15Stage : CharacterState_DecopartsBase {

	// 稼働ステージ
	Halloween15Stage stage;

	// 訪問者情報
	Halloween15Stage.Visitor visitor;

	// 指示された行動
	Halloween15Stage.VisitorAction action;

	// 各行動時間
	long period;

	// quit
	bool quit;

	public CharacterState_Decoparts_Halloween15Stage(
		Character chara, CharacterAnimeManager anime, object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween15Stage)
	{}

	public override void OnFinished ()
	{
		playing = false;

		// The visitor is null when AssignVisitor found no seat, so there is nothing to release.
		if (stage != null && visitor != null) {
			stage.ReleaseVisitor(visitor);
		}
		SetNormalizePosition();

		base.OnFinished();
	}

	public void Action(Halloween15Stage.VisitorAction action_, long period_ = -1)
	{
		// A period of -1 means no deadline was given, so the action stays valid for half a second
		// from now.
		if (period_ == -1) {
			period_ = GameController.GetAfterTime(0.5f);
		}

		action = action_;
		period = period_;
	}

	Vector3 _TransformPoint(Vector3 p)
	{
		return stage.TransformPoint(p);
	}

	public void Quit()
	{
		quit = true;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		stage = (Halloween15Stage)decoparts;

		// This offset is applied only in the sitting pose; reactions at the default branch use the
		// plain seat position.
		var offset = new Vector3(-0.05f, -0.46f, 0f);

		// 訪問者として登録
		visitor = stage.AssignVisitor(character, this);
		if (visitor == null) {
			// パフォーマー入場準備中
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			// キャラ終了
			QuitCurrentState();
			yield return null;
		}

		playing = true;

		// 座る場所に移動
		var target = stage.GetVisitorPosition(visitor);

		GotoRunningLinerNoNormalize(target, false);
		yield return null;

		// 見る方向を決定
		SetLookDirection(stage.GetLookPoint());

		// その場で座る
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		// 本流
		while (!RequestingAbort() &&
		       !stage.IsPerformerAbort() &&
		       !quit) {
			// 時間経過での行動
			switch (action) {
			case Halloween15Stage.VisitorAction.None:
				if (stage.NowPerformance) {
					// パフォーマンス中は座る
					SetPosition(target + offset);
					animeManager.PlayLoop(CharaAnime.Sit2, false);
					yield return null;
				} else if (stage.EntryPerformer) {
					// パフォーマー入場中
					SetPosition(target + offset);
					animeManager.PlayLoop(CharaAnime.Sit2, false);
					yield return null;
				}
				break;

			default:
				// 指示された行動が期間中なら行動する
				if (GameController.GetNowTime() < period) {
					SetPosition(target);
					RunAsyncAndBlockedResume(_Action(), null);
					yield return null;
				}
				action = Halloween15Stage.VisitorAction.None;
				break;
			}

			yield return null;
		}

		playing = false;

		// 中止命令中なら去るアニメをする
		if (stage.IsPerformerAbort()) {
			// d is 0 to 99: 0 to 79 plays Heartbroken (80%), 80 to 89 plays Angry (10%), and 90 to
			// 99 leaves with no reaction.
			var d = Random.Range(0, 100);
			if (d < 80) {
				PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
				yield return null;
			} else if (d < 90) {
				PlayAnimeAsync(CharaAnime.Angry, false);
				yield return null;
			}
		}

		RunAsyncAndBlockedResume(_Exit(), null);

		yield return null;
	}

	IEnumerator _Action()
	{
		switch (action) {
		case Halloween15Stage.VisitorAction.Glad:
			// The integer Random.Range excludes its upper bound, so the animation repeats 2 or 3
			// times.
			PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);
			yield return null;
			break;

		case Halloween15Stage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			break;
		}

		PlayLoop(CharaAnime.Wait);
	}

	IEnumerator _Exit()
	{
		// 画面外に移動する
		var decoBasePosition = decoparts.transform.localPosition;
		// The position is made relative to the decoration and passed through RevisionTurn; the
		// chosen point goes through RevisionTurn again before the base position is added back.
		Vector2 charaPosition = stage.RevisionTurn(GetPosition() - decoBasePosition);

		Vector2[] d = {
			new Vector2(0.5f, 1f),
			new Vector2(0.5f, -1f),
			new Vector2(0.5f, 1f),
		};

		float[] t = {
			0f,
			0f,
			-6f,
		};

		float eps = 0.001f;
		float[,] limit = {
			{ 0f - eps,        2.5f + eps  },
			{ -6f - eps,       0f + eps,   },
			{ -6f - eps,       -4.5f + eps },
		};

		float[,] c = {
			{ 0.5f, 0f  },
			{ -0.5f, 0f },
			{ 0.5f, 6f, },
		};

		// If no segment accepts the position, the exit stays at the decoration's origin.
		Vector2 nearExitPoint = Vector3.zero;
		var distance = float.MaxValue;
		// For each segment, x = dot(d, pos) + t is tested against the eps-widened limits, and the
		// point (x, c0·x + c1) is kept if it is closest. For example, pos (1,0) gives segment 0
		// x=0.5, p=(0.5,0.25), distance² 0.3125. Segment 1 gives x=0.5, which falls outside
		// [-6,0]. Segment 2 gives x=-5.5, p=(-5.5,3.25), which is far away.
		for (var i = 0; i < d.Length; ++ i) {
			var x = Vector2.Dot(d[i], charaPosition) + t[i];
			if (x < limit[i, 0] || limit[i, 1] < x) {
				continue;
			}

			var y = c[i, 0] * x + c[i, 1];
			var p = new Vector2(x, y);
			var newDistance = (p - charaPosition).sqrMagnitude;
			// When two distances are equal, the later segment wins, because only a strictly
			// greater distance is skipped.
			if (newDistance > distance) {
				continue;
			}

			nearExitPoint = p;
			distance = newDistance;
		}

		var exitPoint = stage.RevisionTurn(nearExitPoint);
		exitPoint += decoBasePosition;
		// Depth is derived from the exit's height, offset by 0.2.
		exitPoint.z = exitPoint.y - 0.2f;
		GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
		yield return null;
	}

}
