/*
 * Makes a visitor wander the fountain's move points. It jumps to each point; at points that are
 * not exits it picks a weighted random action, then picks the next point from that point's
 * moveRatio weights. The loop ends only on reaching a point marked exit, so an abort request skips
 * the actions while the character keeps hopping until it reaches an exit. Animation callbacks at
 * frame 0 of Glad and Touch create ripples on the fountain. OnFinished passes the param back to
 * the fountain before the base cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//噴水2ステートクラス
public class CharacterState_Decoparts_Fountain2 : CharacterState_DecopartsBase
{
	private Fountain2.RoutineParam param;
	private Fountain2 fountain;
	
	
	public CharacterState_Decoparts_Fountain2(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Fountain2)
	{
	}
	
	/// <summary>
	/// Move points are stored relative to the fountain and go through its TransformPoint before the
	/// character is sent there.
	/// </summary>
	private Vector3 _TransformPoint(Vector3 p)
	{
		return fountain.TransformPoint(p);
	}
	public override void OnFinished()
	{
		//噴水の状態を初期化
		if (fountain != null && param != null)
		{
			fountain.Finish(param);
		}
		
		base.OnFinished();
	}
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		fountain = (Fountain2)decoparts;
		param = (Fountain2.RoutineParam)param_;
		var runtimeMovePoints = fountain.movePoints;
		// The starting point comes from param.movePointIndex; later points come from
		// _GetNextMovePointIndex.
		var movePoint = runtimeMovePoints[param.movePointIndex];

		var touchCallback = new CharacterAnimeManager.CALLBACK_INFO[]
		{
			new CharacterAnimeManager.CALLBACK_INFO(0, delegate
			{
				if (fountain != null)
				{
					fountain.CreateTouchRipple(character);
				}
			}),
		};
		var frolicCallback = new CharacterAnimeManager.CALLBACK_INFO[]
		{
			new CharacterAnimeManager.CALLBACK_INFO(0, delegate
			{
				if (fountain != null)
				{
					fountain.CreateFrolicRipple(character);
				}
			}),
		};

		// ランダムウロウロ
		while (true)
		{
			Vector3 p = _TransformPoint(movePoint.point);
			
			SetLookDirection(p);
			PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, 2f);
			yield return null;
			
			if (movePoint.exit)
			{
				break;
			}
			else if (!RequestingAbort())
			{	// 中継地点でランダムな行動をする
				Fountain2.Action action = _GetRandomAction(movePoint);
				
				switch (action.type)
				{
				case Fountain2.ActionType.Sit:
				{	// 座る
					// 噴水を向く
					character.SetFront();
					character.SetLeftOrRight(GetPosition().x < fountain.transform.localPosition.x);

					// 少し移動しながら座る（像と重ならないように）
					PlayAnimeAndMoveAsync(CharaAnime.Sitdown, GetPosition() + action.vectorParam1, -1f);
					yield return null;
					
					WaitForSecond(Random.Range(action.floatParam1, action.floatParam2));
					yield return null;
					
					// 元に戻りながら立つ
					PlayAnimeAndMoveAsync(CharaAnime.Situp, GetPosition() - action.vectorParam1, -1f);
					yield return null;
				}	break;

				case Fountain2.ActionType.Glad:
				{	// 像に寄る
					Vector3 move = action.vectorParam1;
					// Mirrors the offset toward the fountain. For example, vectorParam1 (0.5,0)
					// with the character right of the fountain's x becomes (-0.5,0).
					if (GetPosition().x > fountain.transform.localPosition.x)
					{
						move.x = -move.x;
					}
					GotoWalkLinerNoNormalize(GetPosition() + move);
					yield return null;
					
					// Integer Random.Range excludes its upper bound, so the character plays 5 to 9
					// Glad loops, stopping early on an abort request.
					for (int loop = Random.Range(5, 10); loop > 0 && !RequestingAbort(); loop--)
					{
						PlayAnimeAsync(CharaAnime.Glad, frolicCallback);
						yield return null;
					}
				}	break;

				case Fountain2.ActionType.Touch:
				{	// 近づかずに像をタッチ
					// Plays 2 to 4 rounds of 1 or 2 touches each, with a 0.5 to 1 second wait
					// between rounds; only the outer loop checks for abort.
					for (int loop = Random.Range(2, 5); loop > 0 && !RequestingAbort(); loop--)
					{
						// 噴水像をタッチ
						SetLookDirection(fountain.GetCenter() + Vector3.up);
						for (int touches = Random.Range(1, 3); touches > 0; touches--)
						{
							PlayAnimeAsync(CharaAnime.Touch, touchCallback);
							yield return null;
						}
						
						WaitAsync(Random.Range(0.5f, 1f), true);
						yield return null;
					}
				}	break;
				}
			}

			// 次に行く中継地点
			movePoint = _GetNextMovePointIndex(movePoint);
		}
		
		if (!RequestingAbort())
		{
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;
		}
	}

	// ランダムな動作
	private Fountain2.Action _GetRandomAction(Fountain2.MovePoint movePoint)
	{
		List<int> ratios = movePoint.actionRatios;
		int total = 0;
		// Only weights that have a matching action are summed, so the draw always falls within the
		// actions list.
		for (int i = 0; i < ratios.Count && i < fountain.actions.Length; i++)
		{
			total += ratios[i];
		}
		// Weighted pick. For example, ratios [2,3] give total 5; a draw of 3 fails 3 < 2, becomes
		// 1, then 1 < 3 selects actions[1].
		int x = Random.Range(0, total);
		for (int i = 0; i < fountain.actions.Length; i++)
		{
			int r = i >= ratios.Count ? 0 : ratios[i];
			if (x < r)
			{
				return fountain.actions[i];
			}
			else
			{
				x -= r;
			}
		}
		return null;
	}

	// 次に行く地点
	private Fountain2.MovePoint _GetNextMovePointIndex(Fountain2.MovePoint movePoint)
	{
		// The same weighted draw over moveRatio selects the index of the next point in
		// fountain.movePoints.
		int total = 0;
		foreach (int r in movePoint.moveRatio)
		{
			total += r;
		}
		int x = Random.Range(0, total);
		for (int i = 0; i < fountain.movePoints.Length; i++)
		{
			int r = i >= movePoint.moveRatio.Count ? 0 : movePoint.moveRatio[i];
			if (x < r)
			{
				return fountain.movePoints[i];
			}
			else
			{
				x -= r;
			}
		}
		return null;
	}
}
