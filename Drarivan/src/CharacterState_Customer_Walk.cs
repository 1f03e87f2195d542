/*
 * Wanders a customer around a bounded block of grid cells, one neighbouring cell at a time, in an
 * endless coroutine. The constructor sets a tap reaction that opens the shop and picks a frame
 * offset. Routine snaps the character to the nearest grid point, asks _GetRandomAdjustGrid for a
 * neighbour, walks or jumps there, and may then pause on a wait animation. Update runs alongside
 * it: while Character.ForceTryUseDcopartsFrame is positive it counts the value down and tries
 * decoparts every frame, and Routine holds at the top of its loop for that time.
 * beforeDirectionIndex carries over between steps so the walk avoids turning straight back.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Customer_Walk : CharacterStateBase
{
	private const int tryUseDecopartsFreq = 3;

	/// <summary>
	/// Frame offset of 0, 1 or 2, so that different customers test decoparts on different frames of
	/// the three-frame cycle in Update.
	/// </summary>
	private int random = -1;

	/// <summary>
	/// Index into DirectionGridOffset4 of the last step taken; it is -1 until the first step, so no
	/// direction is excluded then.
	/// </summary>
	private int beforeDirectionIndex = -1;

	public CharacterState_Customer_Walk(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_Walk, CharacterStateType.Free)
	{
		base.DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
			chara.TapOpenShop();
		});
		this.random = UnityEngine.Random.Range(0, 3);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			this.character.Escaping = false;
			// Routine waits here while Update works through the forced decoparts attempts.
			while (this.character.ForceTryUseDcopartsFrame > 0)
			{
				yield return null;
			}
			Vector3 currentPosition = this.GetPosition();
			Vector2Int currentCord = MapController.sInstance.Position2NearCoord(currentPosition);
			Vector3 currentGridPosition = CharacterStateBase.GetPositionByCoord(currentCord);
			// A squared distance over 0.01 means the character is more than 0.1 units off its grid
			// point, so it first walks back onto the point.
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				base.GotoCustomerWalkLiner(currentGridPosition, Customer.TapDisableFlag);
				yield return null;
			}
			bool jump;
			Vector2Int nextCoord = this._GetRandomAdjustGrid(currentCord, out jump);
			// minValue is the sentinel for no reachable neighbour; try again on the next frame.
			if (nextCoord == Vector2Int.minValue)
			{
				yield return null;
			}
			else
			{
				Vector3 position = CharacterStateBase.GetPositionByCoord(nextCoord);
				if (!jump)
				{
					base.GotoCustomerWalkLiner(position, Customer.TapDisableFlag);
				}
				else
				{
					base.Jump(position, true, true);
				}
				yield return null;
				// A roll of 0..99 is checked against cumulative percentage bands. For example,
				// with Tumble 10, Sleep 5 and Wait 20, rolls 15..34 fall in the wait band and
				// rolls 35..99 go straight to the next step.
				int per = UnityEngine.Random.Range(0, 100);
				if (per < Param.TumbleInWalking)
				{
				}
				else if (per < Param.TumbleInWalking + Param.SleepInWalking)
				{
				}
				else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking)
				{
					// Range with int bounds excludes the upper one, so the value is 2..9.
					base.PlayAnimeAsync(CharaAnime.Wait, UnityEngine.Random.Range(2, 10), false);
					yield return null;
				}
			}
		}
	}

	public override void Update()
	{
		// Outside forced frames, this runs only when (frameCount + random) % 3 == 0. For example,
		// with random 2 it fires on frames 1, 4, 7 and so on.
		if (this.character.ForceTryUseDcopartsFrame > 0 || (Time.frameCount + this.random) % 3 == 0)
		{
			// Attempts are made only while waiting or walking, unless they are forced.
			if (this.character.ForceTryUseDcopartsFrame > 0 || base.animeManager.CurrentAnime == CharaAnime.Wait || CharacterAnimeManager.IsWalkAnime(base.animeManager.CurrentAnime))
			{
				this.character.ForceTryUseDcopartsFrame--;
				this.TryUseDecoparts();
			}
		}
	}

	/// <summary>
	/// Picks uniformly among the four-neighbour cells that fall inside x 11..16 and y 7..12
	/// inclusive, leaving out the reverse of the previous step. Only when no other cell is left is
	/// the reverse allowed. It returns minValue when nothing qualifies, records the chosen index in
	/// beforeDirectionIndex and sets outJump false on every path. For example, at x = 16 any offset
	/// that raises x gives 17 and is dropped.
	/// </summary>
	private Vector2Int _GetRandomAdjustGrid(Vector2Int currentCoord, out bool outJump)
	{
		Vector2Int[] directionGridOffset = CharacterStateBase.DirectionGridOffset4;
		int[] candidateDirections = new int[directionGridOffset.Length];
		int candidateCount = 0;
		bool[] candidateJumps = new bool[directionGridOffset.Length];
		int oppositeIndex = -1;
		for (int i = 0; i < directionGridOffset.Length; i++)
		{
			// Direction i reverses the previous step when its opposite is that step.
			if (this.beforeDirectionIndex == CharacterStateBase.OppsiteDirectionIndex[i])
			{
				oppositeIndex = i;
			}
			else
			{
				Vector2Int nextCoord = currentCoord + directionGridOffset[i];
				bool jump = false;
				if (nextCoord.x < 11 || nextCoord.x > 16 || nextCoord.y < 7 || nextCoord.y > 12)
				{
					continue;
				}
				candidateJumps[candidateCount] = jump;
				candidateDirections[candidateCount] = i;
				candidateCount++;
			}
		}
		if (candidateCount == 0)
		{
			if (oppositeIndex != -1)
			{
				candidateJumps[candidateCount] = false;
				candidateDirections[candidateCount] = oppositeIndex;
				candidateCount++;
			}
			else
			{
				outJump = false;
				return Vector2Int.minValue;
			}
		}
		int selected = UnityEngine.Random.Range(0, candidateCount);
		this.beforeDirectionIndex = candidateDirections[selected];
		outJump = candidateJumps[selected];
		return currentCoord + directionGridOffset[this.beforeDirectionIndex];
	}
}
