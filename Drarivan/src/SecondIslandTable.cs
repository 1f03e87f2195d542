/*
 * Builds a fixed 31 by 31 grid of obstacle codes for the second island once, in the static
 * constructor, and maps a grid cell to the ItemList value placed there. The constructor writes
 * each (x, y, type) row into an otherwise zero grid, so every unlisted cell means NONE. Both
 * GetObstacle overloads read that grid and translate its code through OBSTACLE_TYPE.
 */
using System;
using UnityEngine;

// Token: 0x02000360 RID: 864
public static class SecondIslandTable
{
	/// <summary>
	/// Runs once before the first use of the class, so ObstacleTable is filled before either
	/// GetObstacle overload reads it.
	/// </summary>
	static SecondIslandTable()
	{
		// Each row: x, y, obstacle type.
		int[,] placements = new int[,]
		{
			{ 0, 17, 1 }, { 0, 20, 1 }, { 0, 22, 1 }, { 0, 25, 1 }, { 0, 27, 3 },
			{ 1, 13, 1 }, { 1, 18, 2 }, { 1, 24, 2 }, { 1, 28, 4 },
			{ 2, 3, 2 }, { 2, 7, 2 }, { 2, 15, 1 }, { 2, 18, 1 }, { 2, 19, 2 }, { 2, 20, 2 }, { 2, 24, 2 }, { 2, 27, 2 }, { 2, 29, 3 },
			{ 3, 4, 2 }, { 3, 13, 2 }, { 3, 15, 2 }, { 3, 17, 2 }, { 3, 20, 1 }, { 3, 21, 2 }, { 3, 24, 1 }, { 3, 25, 4 },
			{ 4, 25, 2 }, { 4, 28, 4 },
			{ 5, 7, 2 }, { 5, 14, 2 }, { 5, 17, 2 }, { 5, 26, 1 }, { 5, 27, 2 },
			{ 6, 17, 1 }, { 6, 19, 2 }, { 6, 20, 1 }, { 6, 22, 1 }, { 6, 28, 3 }, { 6, 29, 2 },
			{ 7, 17, 2 }, { 7, 23, 1 }, { 7, 24, 4 },
			{ 8, 3, 2 }, { 8, 13, 1 }, { 8, 16, 2 }, { 8, 22, 2 }, { 8, 28, 4 },
			{ 9, 12, 2 }, { 9, 17, 2 }, { 9, 19, 1 }, { 9, 23, 6 }, { 9, 25, 1 }, { 9, 28, 2 },
			{ 10, 12, 1 }, { 10, 17, 1 }, { 10, 19, 2 }, { 10, 29, 3 },
			{ 11, 17, 2 }, { 11, 19, 1 }, { 11, 21, 2 }, { 11, 24, 1 }, { 11, 27, 4 },
			{ 12, 2, 1 }, { 12, 3, 2 }, { 12, 4, 1 }, { 12, 20, 2 }, { 12, 22, 1 }, { 12, 24, 2 }, { 12, 25, 4 },
			{ 13, 20, 1 }, { 13, 22, 2 }, { 13, 25, 2 },
			{ 14, 27, 3 }, { 14, 28, 4 },
			{ 15, 20, 2 }, { 15, 23, 4 }, { 15, 25, 1 },
			{ 16, 2, 1 }, { 16, 17, 1 }, { 16, 18, 2 }, { 16, 20, 2 }, { 16, 29, 3 },
			{ 17, 2, 2 }, { 17, 19, 2 }, { 17, 20, 1 }, { 17, 21, 2 },
			{ 18, 22, 1 }, { 18, 23, 2 }, { 18, 24, 4 }, { 18, 28, 4 },
			{ 19, 2, 1 }, { 19, 13, 1 }, { 19, 14, 2 }, { 19, 21, 2 }, { 19, 25, 1 }, { 19, 26, 2 }, { 19, 27, 2 }, { 19, 28, 3 },
			{ 21, 5, 1 }, { 21, 14, 1 }, { 21, 16, 2 }, { 21, 17, 1 }, { 21, 18, 2 }, { 21, 25, 4 }, { 21, 27, 4 },
			{ 22, 2, 1 }, { 22, 3, 2 }, { 22, 11, 2 }, { 22, 17, 2 }, { 22, 18, 2 }, { 22, 21, 1 }, { 22, 27, 3 },
			{ 23, 7, 1 }, { 23, 18, 1 }, { 23, 20, 2 }, { 23, 28, 4 },
			{ 24, 3, 2 }, { 24, 4, 1 }, { 24, 11, 1 }, { 24, 12, 2 }, { 24, 19, 2 }, { 24, 20, 1 }, { 24, 24, 1 }, { 24, 25, 4 },
			{ 25, 6, 1 }, { 25, 24, 2 },
			{ 26, 3, 1 }, { 26, 12, 1 }, { 26, 15, 1 }, { 26, 19, 1 }, { 26, 21, 1 }, { 26, 23, 2 }, { 26, 25, 1 }, { 26, 28, 4 },
			{ 27, 7, 1 }, { 27, 15, 2 }, { 27, 19, 2 }, { 27, 23, 2 }, { 27, 29, 3 },
			{ 28, 5, 1 }, { 28, 8, 2 }, { 28, 11, 2 }, { 28, 18, 2 }, { 28, 19, 1 }, { 28, 20, 2 }, { 28, 21, 4 }, { 28, 25, 4 },
			{ 29, 3, 1 }, { 29, 6, 2 }, { 29, 11, 1 }, { 29, 14, 2 }, { 29, 15, 1 }, { 29, 17, 2 }, { 29, 23, 1 }, { 29, 25, 2 }, { 29, 26, 3 }, { 29, 27, 2 }, { 29, 28, 4 }
		};
		// Cells default to 0, which is OBSTACLE_TYPE.NONE. The listed x values run from 0 to 29
		// with no row for x = 20, so that column stays empty, and no row uses type 5 (WOODWORK).
		int[,] table = new int[31, 31];
		for (int i = 0; i < placements.GetLength(0); i++)
		{
			// A coordinate listed twice would keep the type of its last row. Example: row { 9, 23,
			// 6 } sets table[9, 23] to 6, which GetObstacle later returns as DRESSMAKER.
			table[placements[i, 0], placements[i, 1]] = placements[i, 2];
		}
		SecondIslandTable.ObstacleTable = table;
	}

	// Token: 0x02000361 RID: 865
	public enum OBSTACLE_TYPE
	{
		// Token: 0x040016F7 RID: 5879
		NONE,
		// Token: 0x040016F8 RID: 5880
		TREE1,
		// Token: 0x040016F9 RID: 5881
		ROCK1,
		// Token: 0x040016FA RID: 5882
		BIG_TREE1,
		// Token: 0x040016FB RID: 5883
		BIG_ROCK1,
		// Token: 0x040016FC RID: 5884
		WOODWORK,
		// Token: 0x040016FD RID: 5885
		DRESSMAKER
	}

	// Token: 0x06001A53 RID: 6739 RVA: 0x0000BE81 File Offset: 0x0000A081
	public static ItemList GetObstacle(Vector2Int p)
	{
		// Forwards to the int overload, so the same bounds check and code mapping apply.
		return SecondIslandTable.GetObstacle(p.x, p.y);
	}

	// Token: 0x06001A54 RID: 6740 RVA: 0x0000BE94 File Offset: 0x0000A094
	public static ItemList GetObstacle(int x, int y)
	{
		// Only upper bounds are checked, against a grid size of 31 in each direction; for example
		// x = 31 logs an error and returns NONE instead of throwing.
		if (SecondIslandTable.ObstacleTable.GetLength(0) <= x || SecondIslandTable.ObstacleTable.GetLength(1) <= y)
		{
			Debug.LogError("GetObstacle() Index Over!");
			return ItemList.NONE;
		}
		// Codes are matched by their numeric enum value, so the case order does not matter: 4
		// (BIG_ROCK1) gives ROCKBIG5 and 3 (BIG_TREE1) gives TREEBIG5.
		switch (SecondIslandTable.ObstacleTable[x, y])
		{
		case (int)SecondIslandTable.OBSTACLE_TYPE.NONE:
			return ItemList.NONE;
		case (int)SecondIslandTable.OBSTACLE_TYPE.TREE1:
			return ItemList.TREE1;
		case (int)SecondIslandTable.OBSTACLE_TYPE.ROCK1:
			return ItemList.ROCK;
		case (int)SecondIslandTable.OBSTACLE_TYPE.BIG_ROCK1:
			return ItemList.ROCKBIG5;
		case (int)SecondIslandTable.OBSTACLE_TYPE.BIG_TREE1:
			return ItemList.TREEBIG5;
		case (int)SecondIslandTable.OBSTACLE_TYPE.WOODWORK:
			return ItemList.WOODWORK;
		case (int)SecondIslandTable.OBSTACLE_TYPE.DRESSMAKER:
			return ItemList.DRESSMAKER;
		}
		// Any code outside 0 to 6 also yields NONE.
		return ItemList.NONE;
	}

	// Token: 0x040016FA RID: 5882
	private static int[,] ObstacleTable;
}
