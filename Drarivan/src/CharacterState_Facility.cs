/*
 * Drives a character through one work session at a processing facility. The character walks to an
 * entry point, then repeats a cycle while the facility reports it is creating: run or jump inside,
 * optionally sit, play the work animations, then come back out. Facilities with an `ExtendGoPath`
 * add a walked route between the map entry coordinate and the facility target, built forward or
 * reversed by `_GenerateExtendPath`. Positions inside the facility are computed from the facility
 * transform each time they are used. On resume, the walk-in steps are replaced with position
 * warps, and `resumed` is cleared after the first cycle so later cycles animate fully.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterState_Facility : CharacterStateBase
{
    ProcessingFacilityManager m_Facility;
    Transform facilityTransform;
    ObjectManager objManager;
    /// <summary>
    /// This stays zero except for the two named factories, where it is set to the facility's
    /// grandparent local position so that positions computed from the facility's local position end
    /// up in the grandparent's space.
    /// </summary>
    Vector3 facilityOffset = Vector3.zero;

    public CharacterState_Facility(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Facility, CharacterStateType.Work)
    { }

    bool _HasExtendPath()
    {
        return (m_Facility.ExtendGoPath != null) && (m_Facility.ExtendGoPath.Length > 0);
    }

    /// <summary>
    /// `ExtendGoPath` entries are offsets from the facility position, and `nearCoord` is the map
    /// coordinate nearest the first one. Forward, path[0] is left out because the character reaches
    /// it through `nearCoord`, and the last slot becomes the target: with 3 offsets the result is
    /// [base+p1, base+p2, target]. Reversed, all offsets are used back to front: [base+p2, base+p1,
    /// base+p0]. Both arrays have the same length as `ExtendGoPath`.
    /// </summary>
    Vector3[] _GenerateExtendPath(bool reverse, out Vector2Int nearCoord)
    {
        var path = m_Facility.ExtendGoPath;
        Vector3[] points;
        var basePosition = m_Facility.transform.position;
        nearCoord = MapController.sInstance.GetNearCoord(basePosition + path[0], 0.5f, 0.5f);
        if (!reverse)
        {
            points = new Vector3[m_Facility.ExtendGoPath.Length];
            for (int i = 0; i < path.Length - 1; ++i)
                points[i] = basePosition + path[i + 1];
            // The target is `GoCatTarget` taken relative to the facility, converted by subtracting
            // the position of the object named "Game".
            points[path.Length - 1] = m_Facility.GoCatTarget + m_Facility.transform.position - GameObject.Find("Game").transform.position;
        }
        else
        {
            points = new Vector3[m_Facility.ExtendGoPath.Length];
            for (int i = 0; i < path.Length; ++i)
                points[path.Length - i - 1] = basePosition + path[i];
        }
        return points;
    }

    Vector3 _GetFacilityPosition()
    {
        return facilityTransform.localPosition + facilityOffset;
    }

    /// <summary>
    /// The work point is scaled by the facility's local scale, so a facility with x scale -1
    /// mirrors it: a work point at (2,0) lands 2 units left of the facility.
    /// </summary>
    Vector3 _GetWorkPosition()
    {
        var tr = facilityTransform;
        var basePosition = tr.localPosition;
        return basePosition + Vector3.Scale(tr.localScale, m_Facility.m_WorkPoint.localPosition) + facilityOffset;
    }

    bool _IsTurned()
    {
        return objManager.HasTurned;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        GameObject facilityObject = (GameObject)param;
        m_Facility = facilityObject.GetComponent<ProcessingFacilityManager>();
        facilityTransform = m_Facility.transform;
        objManager = facilityObject.GetComponent<ObjectManager>();

        // For these two facilities the offset has to be set before the resumed warp, because
        // `_GetWorkPosition` adds it.
        if (facilityObject.name == "FISHBAITFACTORY" || facilityObject.name == "SCOOPFACTORY")
        {
            facilityOffset = facilityObject.transform.parent.parent.localPosition;
            if (resumed)
                SetPosition(_GetWorkPosition());
        }

        if (objManager != null)
            while (!objManager.IsReady())
                yield return null;

        if (objManager != null)
            while (!objManager.IsReady())
                yield return null;

        if (objManager != null)
            while (!objManager.IsReady())
                yield return null;

        RegisterMoveTarget(objManager);

        Vector3[] extendPath = null;
        Vector2Int entryCoord;
        // `entryCoord` is the map cell where the facility path starts: the facility's own
        // coordinate, or the cell nearest the first extend-path offset.
        if (!_HasExtendPath())
        {
            entryCoord = objManager.m_Coord;
        }
        else
        {
            extendPath = _GenerateExtendPath(false, out entryCoord);
        }

        if (!resumed)
        {
            if (!_HasExtendPath())
            {
                // 通常の施設に行く
                GotoRunning(objManager, m_Facility.GoCatTarget);
                yield return null;
            }
            else
            {
                // 延長パスのある施設
                GotoRunning(entryCoord);
                yield return null;
            }
        }
        else
        {
            // On resume the character is placed at the entry cell, and the loop below then warps
            // it further in.
            SetPosition(MapController.sInstance.GetPositionByCoord(entryCoord));
        }
        UnregisterMoveTarget();

        // This stays true only if the facility was not creating at all, so the character falls
        // back to default walking after the loop.
        var nonBaking = true;
        while (m_Facility.IsCreating)
        {
            nonBaking = false;
            // The extend path is walked only on a fresh cycle; a resumed cycle has already been
            // placed at the finish point by `_GotoRunFinishPoint`.
            if (!resumed && _HasExtendPath())
            {
                GotoRunningLiner(extendPath, false, true);
                yield return null;
            }
            // Creating can stop during the walk along the extend path, so this check prevents
            // entering the building for finished work.
            if (!m_Facility.IsCreating)
            {
                character.DefaultWalk();
                yield return null;
                break;
            }

            // Each door is opened before the move that passes through it and closed after it, both
            // on the way in and on the way out.
            if (m_Facility.IsOpeningDoor)
                m_Facility.OpenDoor();
            RunAsyncAndBlockedResume(_GotoRunFinishPoint(resumed));
            yield return null;

            if (m_Facility.IsOpeningDoor)
                m_Facility.CloseDoor();
            RunAsyncAndBlockedResume(_PlayWorkAnimation(resumed));
            yield return null;

            if (m_Facility.IsOpeningDoor)
                m_Facility.OpenDoor();
            RunAsyncAndBlockedResume(_BackToEntry());
            yield return null;
            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.CloseDoor();
            }

            // Only the first cycle after a resume skips the animations; later cycles walk and sit
            // normally.
            resumed = false;
        }
        if (nonBaking)
        {
            character.DefaultWalk();
        }
    }

    /// <summary>
    /// `begin` and `end` are offsets from the facility, while the middle points are already full
    /// positions. In the jump case the end is moved by `m_NewWorkPoint`, and middle points are not
    /// used.
    /// </summary>
    IEnumerator _GotoRunFinishPoint(bool isResumed)
    {
        List<Vector3> middle = null;
        Vector3 begin, end;
        if (m_Facility.m_jump)
        {
            begin = m_Facility.m_RunStartPoint.localPosition;
            end = m_Facility.m_RunFinishPoint.localPosition + m_Facility.m_NewWorkPoint;
        }
        else
        {
            begin = m_Facility.m_RunStartPoint.localPosition;
            end = m_Facility.m_RunFinishPoint.localPosition;
            if ((m_Facility.m_RunMiddlePoint != null) && (m_Facility.m_RunMiddlePoint.Length > 0))
            {
                middle = new List<Vector3>();
                foreach (var t in m_Facility.m_RunMiddlePoint)
                    middle.Add(_GetFacilityPosition() + t.localPosition);
            }
        }
        var basePosition = _GetFacilityPosition();

        SetPosition(basePosition + begin);
        if (isResumed)
        {
            SetPosition(basePosition + end);
            yield return null;
        }
        else if (m_Facility.m_jump)
        {
            character.Direction = _GetJumpDirection();
            // Passing `_GetFacilityPosition` as a function, not a value, lets the jump target be
            // recomputed from the facility while the motion runs.
            PlayJumpMotionToDynamicObjectAsync(_GetFacilityPosition, end);
            yield return null;
        }
        else if (middle != null)
        {
            GotoRunningLinerNoNormalize(middle.ToArray(), false);
            yield return null;
            GotoRunningLinerNoNormalize(basePosition + end, false);
            yield return null;
        }
        else
        {
            // The duration uses only x and y distance: an offset of (3,4) with a running speed of
            // 5 takes 1 second.
            var time = ((Vector2)(end - begin)).magnitude / character.RunningSpeed;
            SetLookDirection(basePosition + end);
            animeManager.UpdateImage();
            PlayAnimeAndMoveAsync(CharaAnime.Run, _GetFacilityPosition, end, time);
            yield return null;
        }
    }

    void _SetWorkingDirection()
    {
        character.Direction = Character.IfLRTurn(m_Facility.m_workingDirection, _IsTurned());
    }

    IEnumerator _PlayWorkAnimation(bool isResumed)
    {
        if (!isResumed)
        {
            if (m_Facility.m_IsSitEnable)
            {
                // The sit-down direction is looked at first, then the sit direction once seated.
                SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDownDirection.localPosition);
                PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, _GetWorkPosition(), m_Facility.m_SitSettings.m_SitDownTime);
                yield return null;

                SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDirection.localPosition);
                animeManager.PlayLoop(CharaAnime.Sit2, false);
                yield return new WaitForSeconds(m_Facility.m_SitSettings.m_SitWaitTime);
            }
            // 作業前アニメがあれば再生
            if (m_Facility.m_PreWorkAnime != CharaAnime.None)
            {
                PlayAnimeAndMoveAsync(m_Facility.m_PreWorkAnime, _GetWorkPosition, Vector3.zero, -1);
                yield return null;
            }
        }

        // 作業開始通知
        m_Facility.StartWorking();

        bool turned = _IsTurned();

        _SetWorkingDirection();
        // Every work animation except the last plays once at the work position, and the last one
        // loops until creating ends; an empty array plays nothing.
        for (int i = 0; i < m_Facility.m_workAnimes.Length; ++i)
            if (i < m_Facility.m_workAnimes.Length - 1)
            {
                PlayAnimeAndMoveAsync(m_Facility.m_workAnimes[i], _GetWorkPosition, Vector3.zero, -1);
                yield return null;
            }
            else
                animeManager.PlayLoop(m_Facility.m_workAnimes[i], false);

        // The position is reset to the work point every frame so the character follows the
        // facility if its transform changes.
        while (m_Facility.IsCreating)
        {
            // When the facility's turned state changes, the working direction is recomputed, and
            // for the sushi shop and dressmaker the first work animation is restarted.
            if (turned != _IsTurned())
            {
                _SetWorkingDirection();
                turned = _IsTurned();
                if (m_Facility.name == ItemList.SUSHISHOP.ToString() || m_Facility.name == ItemList.DRESSMAKER.ToString())
                {
                    _PlayFirstAnime();
                }
            }
            SetPosition(_GetWorkPosition());
            yield return null;
        }

        // 作業終了通知
        m_Facility.FinishWorkingCat();

        // After work ends, the pre-work animation plays again, and the sitting steps run in
        // reverse order, ending at the run finish point.
        if (m_Facility.m_PreWorkAnime != CharaAnime.None)
        {
            PlayAnimeAndMoveAsync(m_Facility.m_PreWorkAnime, _GetWorkPosition, Vector3.zero, -1);
            yield return null;
        }

        if (m_Facility.m_IsSitEnable)
        {
            SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDirection.localPosition);
            animeManager.PlayLoop(CharaAnime.Sit2, false);
            yield return new WaitForSeconds(m_Facility.m_SitSettings.m_SitWaitTime);

            SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDownDirection.localPosition);
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetFacilityPosition() + m_Facility.m_RunFinishPoint.localPosition, m_Facility.m_SitSettings.m_SitDownTime);
            yield return null;

        }
        yield break;
    }

    void _PlayFirstAnime()
    {
        // `ElementAtOrDefault` on an empty array returns the enum's default value instead of
        // throwing.
        var firstAnime = m_Facility.m_workAnimes.ElementAtOrDefault(0);
        if (firstAnime != CharaAnime.None)
        {
            animeManager.PlayLoop(firstAnime, true);
        }
    }

    Character.DIRECTION _GetJumpDirection()
    {
        return Character.IfLRTurn(m_Facility.m_jumpDirection, _IsTurned());
    }

    /// <summary>
    /// Mirrors `_GotoRunFinishPoint`: start and end are swapped, middle points are reversed, the
    /// jump faces the opposite way, and walking speed sets the duration. The character then leaves
    /// through the reversed extend path, or snaps to the normalized target.
    /// </summary>
    IEnumerator _BackToEntry()
    {
        List<Vector3> middle = null;
        Vector3 toMapPosition = Vector3.zero;
        Vector3[] extendPath = null;
        Vector3 begin, end;
        var basePosition = _GetFacilityPosition();
        if (m_Facility.m_jump)
        {
            begin = m_Facility.m_RunFinishPoint.localPosition + m_Facility.m_NewWorkPoint;
            end = m_Facility.m_RunStartPoint.localPosition;
        }
        else
        {
            begin = m_Facility.m_RunFinishPoint.localPosition;
            end = m_Facility.m_RunStartPoint.localPosition;
            if ((m_Facility.m_RunMiddlePoint != null) && (m_Facility.m_RunMiddlePoint.Length > 0))
            {
                middle = new List<Vector3>();
                foreach (var t in m_Facility.m_RunMiddlePoint.Reverse())
                    middle.Add(basePosition + t.localPosition);
            }
        }

        if (_HasExtendPath())
        {
            Vector2Int cood;
            extendPath = _GenerateExtendPath(true, out cood);
        }
        else
        {
            // Without an extend path there is no walk back out; the character is placed directly
            // at the normalized target after leaving the building.
            toMapPosition = NormalizePosition(basePosition + m_Facility.GoCatTarget);
        }
        // As on the way in, only x and y count: a (6,8) offset with walk speed 2 gives 5 seconds.
        var time = ((Vector2)(end - begin)).magnitude / character.WalkSpeed;

        SetPosition(basePosition + begin);
        SetLookDirection(basePosition + end);
        animeManager.UpdateImage();

        if (m_Facility.m_jump)
        {
            character.Direction = Character.Turn(_GetJumpDirection());
            PlayJumpMotionToDynamicObjectAsync(_GetFacilityPosition, end);
            yield return null;
        }
        else if ((middle != null) && (middle.Count > 0))
        {
            GotoRunningLinerNoNormalize(middle.ToArray(), false);
            yield return null;
            GotoRunningLinerNoNormalize(basePosition + end, false);
            yield return null;
            if (m_Facility.IsOpeningDoor)
                m_Facility.CloseDoor();
        }
        else
        {
            PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, basePosition + end, time);
            yield return null;
        }

        if (_HasExtendPath())
        {
            GotoWalkLiner(extendPath);
            yield return null;
            // The extend path ends at base+path[0], so this normalizes the final position back
            // onto the map grid.
            SetNormalizePosition();
        }
        else
        {
            SetPosition(toMapPosition);
        }
    }
}
