/*
 * A work state that walks a character out along a list of positions and map coordinates and then
 * loops farm-work animations at the last point until told to return. Routine reads the parameter
 * object into `param`, records the start position, and on resume warps straight to the final point
 * instead of walking. The interrupt registered in the constructor fires `_GoBack` only after
 * `setPosition` is set. `_GoBack` retraces the route backwards to `m_startPos` and destroys the
 * character. `PathPoint` lets one array mix world positions and map coordinates, which `_Move`
 * walks in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_ExtendCat2 : CharacterStateBase
{
    /// <summary>
    /// Holds exactly one of a world position or a map coordinate; the two implicit conversions let
    /// array initializers mix `Vector3` and `Vector2Int` entries, and a default-constructed value
    /// has neither and is skipped by `_Move`.
    /// </summary>
    public struct PathPoint
    {
        public readonly Vector3? position;
        public readonly Vector2Int? coord;

        public PathPoint(Vector3 p)
        {
            position = p;
            coord = null;
        }

        public PathPoint(Vector2Int p)
        {
            coord = p;
            position = null;
        }

        public bool hasPosition => position != null;

        public bool hasCoord => coord != null;

        public static implicit operator PathPoint(Vector3 p)
        {
            return new PathPoint(p);
        }

        public static implicit operator PathPoint(Vector2Int p)
        {
            return new PathPoint(p);
        }
    }

    public class ab
    {
        public Func<bool> isEnd;
        public List<Vector3> runPosList;
        /// <summary>
        /// Routine and `_GoBack` read indices 0 to 2, so this list needs at least three entries.
        /// </summary>
        public List<Vector2Int> walkPointList;
        public int extendCharacterId;
    }

    CharacterState_ExtendCat2.ab param;
    Vector3 m_startPos;
    /// <summary>座標を設定した</summary>
    bool setPosition;

    public CharacterState_ExtendCat2(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.ExtendCat2, CharacterStateType.Free)
    {
        RegisterInterrupt(_IsQuit, _GoBack);
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        param = (ab)param_;
        // `m_startPos` is taken after normalizing, so the return trip in `_GoBack` ends at the
        // normalized position.
        SetPosition(NormalizePosition(GetPosition()));
        m_startPos = GetPosition();

        // The first two coordinates become world positions shifted down one unit, and the third
        // stays a coordinate, so `_Move` sends it to `GotoRunning` with a 0.1 z offset.
        PathPoint[] path =
        {
            (MapController.sInstance.GetPositionByCoord(param.walkPointList[0]) + new Vector3(0, -1, 0)),
            (MapController.sInstance.GetPositionByCoord(param.walkPointList[1]) + new Vector3(0, -1, 0)),
            param.walkPointList[2]
        };
        if (!resumed)
        {
            foreach (var pos in param.runPosList)
            {
                GotoRunningLiner(pos, false, true);
                yield return null;
            }
            Move(path);
            yield return null;
        }
        else
        {
            // 最後のポイントにワープしてから待ちに入る
            var point = path[path.Length - 1];
            if (point.hasPosition)
            {
                SetPosition(NormalizePosition(point.position.Value) + new Vector3(0, 0, 0.1f));
            }
            else if (point.hasCoord)
            {
                SetPosition(GetPositionByCoord(point.coord.Value) + new Vector3(0, 0, 0.1f));
            }
            character.FlipLR();
            // A random wait of up to one second follows the flip.
            WaitAsync(UnityEngine.Random.value, true);
            yield return null;
        }
        // The interrupt condition checks this flag, so the return trip cannot start before the
        // character has reached or warped to its work spot.
        setPosition = true;

        // ひたすら畑仕事のアニメを繰り返す
        while (true)
        {
            // `Random.Range` with int arguments excludes the upper bound, so this plays 5 to 14
            // times.
            PlayAnimeAsync(CharaAnime.Kuwa, UnityEngine.Random.Range(5, 15), false);
            yield return null;
            PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }
    }

    void Move(PathPoint[] path)
    {
        RunAsyncAndBlockedResume(_Move(path));
    }

    IEnumerator _Move(PathPoint[] path)
    {
        foreach (var point in path)
        {
            if (point.hasPosition)
            {
                GotoRunningLiner(NormalizePosition(point.position.Value), false, false);
                yield return null;
            }
            else if (point.hasCoord)
            {
                GotoRunning(point.coord.Value, false, new Vector3(0, 0, 0.1f));
                yield return null;
            }
        }
    }

    bool _IsQuit()
    {
        // This is false while `param` or its callback is still null and before `setPosition` is
        // set, so `isEnd` is only called once both are present.
        return param?.isEnd != null && setPosition && param.isEnd();
    }

    IEnumerator _GoBack()
    {
        PlayAnimeAsync(CharaAnime.GladMute, 3, false);
        yield return null;

        // This reverses the first two outbound points: coordinate 1 goes to `GotoRunning`, then
        // coordinate 0 becomes a world position shifted down one unit.
        PathPoint[] path =
        {
            param.walkPointList[1],
            (MapController.sInstance.GetPositionByCoord(param.walkPointList[0]) + new Vector3(0, -1, 0))
        };
        Move(path);
        yield return null;
        // Runs the outbound `runPosList` backwards, from the last entry to the first, before the
        // final leg to `m_startPos`.
        for (int i = param.runPosList.Count - 1; i >= 0; i--)
        {
            GotoRunningLiner(param.runPosList[i], false, true);
            yield return null;
        }
        GotoRunningLiner(m_startPos, false, true);
        yield return null;
        character.Destroy();
    }
}
