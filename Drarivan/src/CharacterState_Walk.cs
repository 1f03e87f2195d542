/*
 * A free wandering state that moves the character one grid cell at a time. Each step snaps to the
 * nearest cell centre, picks a random open neighbour that is not the way it came, and walks or
 * jumps there. It may then tumble, sleep, wait or strike an accessory pose, by chance. Update runs
 * TryUseDecoparts only on one frame in three, or on every frame while a forced counter is
 * positive; Routine pauses its loop until that counter runs out.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Walk : CharacterStateBase
{

	
    /// <summary>
    /// Phase offset in 0..2 that spreads the decoparts checks of different characters over
    /// different frames; with random 1, frames 2, 5 and 8 pass the test in Update.
    /// </summary>
    int random = -1;

	// 現在位置から隣にランダムに移動するときに移動を繰り返さないようにするための前回位置情報
	private int beforeDirectionIndex = -1;

	// このフレームはこまめに判定を取り、その後しばらくまとめて判定を取る
	const int tryUseDecopartsFreq = 3;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Walk(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Walk, CharacterStateType.Free)
	{
        // When the shop is ready, a tap switches to Focus unless a working state is already
        // queued; otherwise it runs WalkTapReaction and blocks resume until it finishes.
        DefaultTapReaction = TapReactionContext.CreateImmediate(() => {
			if (AccessoryUtil.IsShopReady())
			{
				// 移動中のタッチはスペシャルモーションでもやっておこうと思ったけど、フォーカス状態が続いてしまうため却下
				// 予約されているのならやらない
				if (!chara.IsNextStateWorking())
				{
					ChangeState(CharacterState.Focus, null);
				}
			}
			else
			{
				// 移動を止めますよ
				RunAsyncAndBlockedResume(WalkTapReaction());
			}
		});

		// 移動不可状態になったら抜けさせる
		RegisterInterrupt(IsNotMovableLight, _JumpToSpaceRoutine);

        

		// Picked once per state instance, so its phase stays fixed for the state's lifetime.
		random = Random.Range(0, tryUseDecopartsFreq);
	}

	/// <summary>
	/// Static scratch buffers shared by every walking character; _GetRandomAdjustGrid fills and
	/// reads them within one call.
	/// </summary>
	static int[] s_Indecies = new int[9];
	static bool[] s_Jumps = new bool[9];

	// 自由移動待機
	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			character.Escaping = false;

			Vector3 currentPosition = GetPosition();

			// カメラの範囲外ならしばらく移動をやめる
			if (CatController.IsFree(character) && GameCamera.OutOfScreen(currentPosition, 10.0f))
			{
				// Off screen by the 10.0 margin, the character stops animating and checks again
				// next frame.
				animeManager.Stop();
				yield return null;
				continue;
			}

			// Waits while Update is doing forced decoparts checks, so a new move does not start
			// under them.
			while(character.ForceTryUseDcopartsFrame > 0)
			{
				yield return null;
			}

			// 猫がいるグリッド
			Vector2Int currentCord = MapController.sInstance.Position2NearCoord(currentPosition);
			Vector3 currentGridPosition = GetPositionByCoord(currentCord);

			// 現在位置のグリッド座標を取っているので、現在位置は収束中の値になっている可能性がある
			// 現在位置座標が中央になかったら中央に収束する
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(currentGridPosition);
				yield return null;
			}

			bool jump;
			Vector2Int nextCoord = _GetRandomAdjustGrid(currentCord, out jump);

			// 移動できる場所がない
			if (nextCoord == Vector2Int.minValue)
			{
				yield return null;
				continue;
			}

			// 隣のグリッドの座標
			Vector3 position = GetPositionByCoord(nextCoord);

			// 移動開始
			if (jump == false)
			{
				GotoWalkLiner(position);
			}
			else
			{
				Jump(position);
			}
			yield return null;
			// 移動からの制御
			int per = Random.Range(0, 100);
			// One roll in 0..99 against cumulative thresholds; e.g. tumble 5, sleep 3 and wait 20
			// map 0..4 to tumble, 5..7 to sleep and 8..27 to wait, and any roll past every bucket
			// just walks on.
			if (per < Param.TumbleInWalking)
			{
				if (_DoesPossibleTumble())
				{
					PlayAnimeAsync(CharaAnime.Tumble);
					yield return null;
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;
				}
			}
			else if (per < Param.TumbleInWalking + Param.SleepInWalking)
			{
				if (DoesPossiableSleep())
				{
					ChangeState(CharacterState.Sleep);
					yield return null;
				}
			}
			else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking)
			{
				PlayAnimeAsync(CharaAnime.Wait, Random.Range(2, 10));
				yield return null;
			}
			else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking + Param.AccessoryMotionInWalking &&
				DoesPossiableAccessoryPose() && character.m_AccessoryManager.HasSpecialMotion())
			{
				ChangeState(CharacterState.AccessoryPose);
				yield return null;
			}
		}
	}

	bool _DoesPossibleTumble()
	{
		// Facing right and front gives offsets 0.5 and -0.5, so the two probe vectors are (1.5, 0,
		// 0) and (0.5, -1, 0).
		float offsetX = Character.IsRight(character.Direction) ? 0.5f : -0.5f;
		float offsetY = Character.IsFront(character.Direction) ? -0.5f : 0.5f;
		Vector3[] moveVectors = new[] {
				new Vector3(offsetX * 2 - offsetY, offsetY + offsetX, 0.0f),
				new Vector3(offsetX * 2 + offsetY, offsetY - offsetX, 0.0f)
			};
		// A tumble is allowed only if every probed cell that has a coordinate holds objects the
		// character can pass through.
		foreach (Vector2Int? c in MapController.sInstance.GetUniqueCoord(GetPosition(), moveVectors))
		{
			if (!c.HasValue)
			{
				continue;
			}

			// 通り抜けられないオブジェクトがあれば転ばない
			MapGridController grid = MapController.sInstance.GetMapGrid(c.Value);
			if (!MapController.sInstance.IsThroughObject(grid))
			{
				return (false);
			}
		}

		return (true);
	}

	// 虚無に放り込まれる際の挙動
	IEnumerator _JumpToSpaceRoutine()
	{
		// Also clears beforeDirectionIndex afterwards, so the first pick from the new place
		// excludes no direction.
		RunAsyncAndBlockedResume(JumpToSpaceRoutine());
		yield return null;

		// 直前の移動方向をリセットする
		beforeDirectionIndex = -1;

		yield break;
	}

	// このタイミングで装飾品ギミックを検索したいけど重いので更新頻度下げる
	public override void Update ()
    {
		// リアルタイムにするフレーム
		if (character.ForceTryUseDcopartsFrame > 0 ||
			((Time.frameCount + random) % tryUseDecopartsFreq) == 0)
		{
			// 各タッチからの反応中はやらない
			if (character.ForceTryUseDcopartsFrame > 0 ||
				animeManager.CurrentAnime == CharaAnime.Wait ||	// 待機
				CharacterAnimeManager.IsWalkAnime(animeManager.CurrentAnime))	// 移動
			{
				// Each forced pass uses up one frame of the counter that Routine is waiting on.
				character.ForceTryUseDcopartsFrame--;
				TryUseDecoparts();
			}
		}
    }

	/// <summary>
	/// 0 ~ 3のランダムで隣のグリッド座標を決める
	/// </summary>
	Vector2Int _GetRandomAdjustGrid(Vector2Int currentCoord, out bool outJump)
	{
		// Builds the list of open neighbours in the static buffers, recording for each whether
		// reaching it needs a jump.
		Vector2Int[] directions = DirectionGridOffset4;
		int[] indecies = s_Indecies;
		int indexNum = 0;

		bool[] jumps = s_Jumps;
		
		int before = -1;
		for (int i = 0; i < directions.Length; i++)
		{
            // 直前の移動座標を取っておく
			if (beforeDirectionIndex == OppsiteDirectionIndex[i])
			{
				before = i;
				continue;
			}

			// 行き先の座標を取得
			Vector2Int next = currentCoord + directions[i];

			bool couldIt, oppsite;
			// A neighbour is dropped when IsMovable fails or reports oppsite; couldIt becomes the
			// jump flag.
			if (!MapController.sInstance.IsMovable(currentCoord, next, out couldIt, out oppsite) || oppsite)
			{
				continue;
			}
			// 移動可能な場所を配列に保存しておく
			jumps[indexNum] = couldIt;
			indecies[indexNum] = i;
			indexNum++;
		}

		// 行き止まりだったら直前の位置にとりあえず戻る
		if (indexNum == 0)
		{
            // At a dead end the only choice is to step back the way it came, as a walk.
            if (before != -1)
            {
                jumps[indexNum] = false;
                indecies[indexNum] = before;
                indexNum++;
            }
            else
            {
                outJump = false;
                return Vector2Int.minValue;
            }
		}
			
		// Stores the chosen direction so the next call will not reverse it.
		int index = Random.Range(0, indexNum);
		beforeDirectionIndex = indecies[index];
		outJump = jumps[index];
		return currentCoord + directions[beforeDirectionIndex];
	}
}
