/*
 * Controls one audience member at a Stage decoration. The routine gets a visitor slot from the
 * stage, then loops until abort, performer abort or Quit. Away from its slot, it runs there and
 * faces the stage's look point. At its slot, it plays any action queued by Action that hasn't
 * expired, cheers while a performer is entering, or plays a glad animation at random intervals
 * during a performance. Afterwards it may react to an aborted show and walks to the nearest point
 * on three exit lines in _Exit, and OnFinished releases the visitor slot.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Stage : CharacterState_DecopartsBase
{
	private Stage				stage;
	private Stage.RoutineParam	param				= null;

	private Stage.Visitor		visitor;
	private Stage.VisitorAction	action				= Stage.VisitorAction.None;
	private long				period				= 0;
	private bool				quit				= false;

	public CharacterState_Decoparts_Stage( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_Stage)
	{
	}

	// 終了時処理
	public override void OnFinished ()
	{
		playing = false;

		if( stage != null && visitor != null )
		{
			stage.ReleaseVisitor(visitor);
		}

		SetNormalizePosition();

		// 終了処理
		base.OnFinished ();
	}

	public void Action( Stage.VisitorAction action_, long period_ = -1 )
	{
		// -1 is the default meaning no deadline was given; the action then expires half a second
		// after the current game time.
		if( period_ == -1 )
		{
			period_ = GameController.GetAfterTime(0.5f);
		}

		// Only the latest action is kept, so a second call before the routine reaches it replaces
		// the first.
		action = action_;
		period = period_;
	}

	private Vector3 _TransformPoint(Vector3 p)
	{
		return stage.TransformPoint(p);
	}

	public void Quit()
	{
		quit = true;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		stage	= (Stage)decoparts;
		param	= (Stage.RoutineParam)param_;

		visitor = stage.AssignVisitor(character, this);
		// When AssignVisitor returns null, the character plays Angry and asks to quit the state.
		if (visitor == null)
		{
			this.PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		// Random delay between the stage's minimum and maximum intervals before the next glad
		// animation; it is drawn again after each one.
		float actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
		playing = true;
		while (RequestingAbort() == false && stage.IsPerformerAbort() == false && quit == false)
		{
			Vector3 target = stage.GetVisitorPosition(visitor);
			// Within 0.001 squared distance (about 0.03 units), the character counts as standing
			// at its slot.
			if ((target - GetPosition()).sqrMagnitude < 0.001f)
			{
				if (action != Stage.VisitorAction.None)
				{
					// An action whose deadline has already passed is dropped without playing; in
					// both cases action goes back to None.
					if (GameController.GetNowTime() < period)
					{
						RunAsyncAndBlockedResume(_Action(), null, null); yield return null;
					}
					action = Stage.VisitorAction.None;
				}
				// 出演者登場ならば拍手する
				else if (stage.EntryPerformer == true)
				{
					stage.PlayCheerSE();

						// Integer Random.Range excludes its maximum, so the count passed here is 1
						// to 3.
						PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 4), false);
						yield return null;
					WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f),true); yield return null;
				}
				else
				{
					// The interval only counts down while idle at the slot, not while cheering,
					// playing an action or walking.
					actionInterval -= Time.deltaTime;
					if (stage.NowPerformance == true && actionInterval < 0.0f)
					{
						actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
						PlayAnimeAsync(CharaAnime.GladMute2, false); yield return null;
						PlayLoop(CharaAnime.Wait);
					}
				}

				WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f)); yield return null;
			}
			else
			{
				GotoRunningLinerNoNormalize(target, false); yield return null;
				this.SetLookDirection(stage.GetLookPoint());

				// カメラ方向に向きを修正
				animeManager.PlayLoop(CharaAnime.Wait, false);
			}
		}

		playing = false;

		if (stage.IsPerformerAbort() == true)
		{
			// r ranges from 0 to 99: below 80 (80%) plays Heartbroken, 80 to 89 (10%) plays Angry,
			// and 90 to 99 (10%) has no reaction.
			int r = UnityEngine.Random.Range(0, 100);
			if (r < 80)
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
				yield return null;
			}
			else if (r < 90)
			{
				PlayAnimeAsync(CharaAnime.Angry, false);
				yield return null;
			}
		}

		RunAsyncAndBlockedResume(_Exit(), null, null); yield return null;

	}

	private IEnumerator _Action()
	{
		switch (action)
		{
		case Stage.VisitorAction.Glad:
			// Glad plays 2 or 3 times; any other action type just falls through to the Wait loop.
			PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);
			yield return null;
			break;

		case Stage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			break;
		}

		PlayLoop(CharaAnime.Wait);
	}

	private IEnumerator _Exit()
	{
		Vector3 decoBasePosition = decoparts.transform.localPosition;
		// Position relative to the decoration base, passed through RevisionTurn and cut down to x
		// and y.
		var charaPosition = (Vector2)stage.RevisionTurn(GetPosition() - decoBasePosition);

		Vector2[] d = new Vector2[]{
			new Vector2( 0.5f, 1.0f), // X-会場の描画区画Aの↑
			new Vector2( 0.5f, -1.0f), // X-会場の描画区画Eの↓
			new Vector2( 0.5f, 1.0f), // X-会場の描画区画Bの↑
		};

		float[] t = new float[]{
			 0, // X-会場の描画区画Aの切片
			 0, // X-会場の描画区画Eの切片
			 6.0f, // X-会場の描画区画Bの切片
		};
		
		float eps = 0.001f;
		float[,] limit = new float[,]{
			{ 0.0f - eps, 2.5f + eps }, // X-会場の描画区画Aのlimit
			{ -6.0f - eps, 0.0f + eps }, // X-会場の描画区画Eのlimit
			{ -6.0f - eps, -4.5f + eps }, // X-会場の描画区画Bのlimit
		};
		
		float[,] c = new float[,]{
			{ 0.5f, 0.0f }, // X-会場の描画区画Aの↑
			{ -0.5f, 0.0f }, // X-会場の描画区画Eの↓
			{ 0.5f, 6.0f }, // X-会場の描画区画Bの↑
		};

		var nearExitPoint = (Vector2)Vector3.zero;
		var distance = float.MaxValue;
		for (int i = 0; i < d.Length; i++ )
		{
			var x = Vector2.Dot(d[i], charaPosition) + t[i];
			if (x < limit[i, 0] || limit[i, 1] < x)
			{
				continue;
			}
			var y = c[i,0] * x + c[i,1];
			var p = new Vector2(x, y);
			var newDistance = (p - charaPosition).sqrMagnitude;
			if( newDistance > distance)
			{
				continue;
			}

			nearExitPoint = p;
			distance = newDistance;
		}
		var exitPoint = stage.RevisionTurn(nearExitPoint);
		exitPoint += decoBasePosition;
		exitPoint.z = exitPoint.y - 0.2f;

		GotoRunningOrWalkNoNormalizeIfAbort(exitPoint); yield return null;
	}
} // end class
