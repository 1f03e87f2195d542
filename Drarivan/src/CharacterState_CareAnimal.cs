/*
 * Runs the character to an animal enclosure and walks it along a generated arc, feeding or
 * watering at points on the way. This continues until every animal reports done, which triggers
 * the interrupt that cheers and quits. If the object moves, the arc is rebuilt and the character
 * goes to the enclosure again. Honey-producing enclosures get watering instead of food and a
 * shorter arc.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_CareAnimal : CharacterStateBase
{
	private DomesticAnimalManager domestic;

	private ObjectManager objManager;

	public CharacterState_CareAnimal(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.CareAnimal, CharacterStateType.Work)
	{
		RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GameObject animal = param as GameObject;
		domestic = animal.GetComponent<DomesticAnimalManager>();
		objManager = animal.GetComponent<ObjectManager>();
		RegisterMoveTarget(objManager);
		int size = objManager.EdgeLength();
		while (true)
		{
			ResetObjectMoved();
			// The point count is four times the edge length plus 5, or plus 1 for honey. For size
			// 2 without honey there are 13 points with bx -2, ex 2 and ty 4. x runs from -2 to 2,
			// and y rises from 3 to 4 at the middle then falls back to 3, before
			// NormalizePosition.
			Vector3[] movePositions = new Vector3[size + size + size + size + (((ItemList)domestic.m_GrowItem != ItemList.HONEY) ? 5 : 1)];
			float bx = (float)(-size - size) + 2f;
			float ex = 0f - bx;
			float ty = size + size;
			for (int ix = 0; ix < movePositions.Length; ix++)
			{
				float t = (float)ix / (float)(movePositions.Length - 1);
				float x = Mathf.Lerp(bx, ex, t);
				float y = ty + ((!(t < 0.5f)) ? (x * -0.5f) : (x * 0.5f));
				movePositions[ix] = NormalizePosition(x, y);
			}
			if (!resumed)
			{
				Vector3 _last = movePositions[movePositions.Length - 1];
				GotoRunning(objManager, new Vector3[] { _last, Vector3.Scale(new Vector3(-1f, 1f, 1f), _last) }, false);
				yield return null;
			}
			Vector3 basePosition = NormalizePosition(objManager.transform.localPosition);
			while (!IsObjectMoved())
			{
				if (!resumed)
				{
					Feed();
					yield return null;
				}
				Vector3 pos = GetPosition();
				// The arc is mirrored on X when the character stands right of the object, so it
				// walks on its own side.
				Vector3 moveScale = (!(pos.x < objManager.transform.localPosition.x)) ? new Vector3(-1f, 1f, 1f) : new Vector3(1f, 1f, 1f);
				int moveOffsetIndex = 1;
				// On resume the character is dropped at a random arc point instead of walking
				// there, and the first feed is skipped.
				if (resumed)
				{
					moveOffsetIndex = Random.Range(1, movePositions.Length);
				}
				for (; moveOffsetIndex < movePositions.Length; moveOffsetIndex++)
				{
					Vector3 offset = Vector3.Scale(movePositions[moveOffsetIndex], moveScale);
					if (resumed)
					{
						SetPosition(basePosition + offset);
						resumed = false;
					}
					else
					{
						GotoWalkLiner(basePosition + offset);
						yield return null;
					}
					if (IsObjectMoved())
					{
						break;
					}
					// No feeding happens within one index of the middle point. For non-honey
					// enclosures, feeding also needs the X offset to pass the SCALE_X spacing
					// test.
					if (Mathf.Abs(moveOffsetIndex - movePositions.Length / 2) > 1)
					{
						float SCALE_X = (float)(size + size) / (float)(size - 1);
						float SCALE_X_HALF = 0.5f;
						if ((ItemList)domestic.m_GrowItem == ItemList.HONEY || !((Mathf.Abs(offset.x) + SCALE_X_HALF) % SCALE_X < SCALE_X_HALF + SCALE_X_HALF))
						{
							// Feed1 and Feed2 are percentages: a roll below Feed1 feeds once,
							// below Feed1+Feed2 twice, otherwise not at all. WipeAfterFeed is the
							// percent chance of a FarmCare afterwards.
							int per = Random.Range(0, 100);
							int count;
							if (per < Param.Feed1)
							{
								count = 1;
							}
							else if (per < Param.Feed1 + Param.Feed2)
							{
								count = 2;
							}
							else
							{
								count = 0;
							}
							for (int i = 0; i < count; i++)
							{
								Feed();
								yield return null;
							}
							if (Random.Range(0, 100) < Param.WipeAfterFeed)
							{
								PlayAnimeAsync(CharaAnime.FarmCare);
								yield return null;
							}
						}
					}
				}
			}
		}
	}

	private void Feed()
	{
		SetLookDirectionLR(objManager, false);
		if ((ItemList)domestic.m_GrowItem == ItemList.HONEY)
		{
			PlayAnimeAsync(CharaAnime.Watering);
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Food);
		}
	}

	private bool _IsCompleted()
	{
		return domestic != null && domestic.AllAnimalStateChack();
	}
}
