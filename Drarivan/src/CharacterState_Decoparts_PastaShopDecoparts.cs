/*
 * Seats a character at a pasta shop while the facility is creating. The character walks to the
 * entry and along the threshold points, then sits on the seat with the pasta shown and its shadow
 * hidden. If the facility is not playable, it only plays an angry reaction and calls Finish.
 * Leaving retraces the threshold points in reverse back to the entry. OnFinished hides the pasta,
 * restores the shadow and calls Finish whenever the facility was bound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PastaShopDecoparts : CharacterState_DecopartsBase
{
    PastaShopDecoparts.RoutineParam m_RoutineParam;
    PastaShopDecoparts m_Facility;

    Vector3 m_EntryPosition = Vector3.zero;
    /// <summary>
    /// After DecopartsRoutine this holds the param's own list reference, so the in-place Reverse in
    /// _SitDown also reorders the param's list.
    /// </summary>
    List<Vector3> m_ThreshouldPositions = new List<Vector3>();
    Vector3 m_SitPosition = Vector3.zero;


    public CharacterState_Decoparts_PastaShopDecoparts(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastaShopDecoparts)
    {
    }
    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Facility != null) m_Facility.HidePasta();

        RestoreShadow();

        if (m_Facility != null) 
        {
            m_Facility.Finish();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_RoutineParam = (PastaShopDecoparts.RoutineParam)param_;
        m_Facility = (PastaShopDecoparts)decoparts;

        m_EntryPosition = m_RoutineParam.entryPoint;
        m_ThreshouldPositions = m_RoutineParam.threthouldPoints;
        m_SitPosition = m_RoutineParam.sitPoint;


        if (m_Facility.IsFacilityPlayable())
        {
            RunAsyncAndBlockedResume(_SitDown());
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;

            m_Facility.Finish();
            yield break;
        }
    }

    private IEnumerator _SitDown()
    {
        GotoWalkLinerNoNormalize(m_EntryPosition);
        yield return null;

        GotoWalkLinerNoNormalize( m_ThreshouldPositions.ToArray());
        yield return null;

        SetLookDirection(m_EntryPosition);

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_SitPosition, m_Facility.m_SitTime);
        yield return null;

        SetPosition(m_SitPosition);

        m_Facility.ShowPasta(); //●パスタを表示

        HideShadow();

        SetLookDirection(m_Facility.transform.localPosition);

        animeManager.PlayLoop(CharaAnime.Sit2);

        float waitTime = Random.Range(m_Facility.m_MinSitTime, m_Facility.m_MaxSitTime);
        float waitDeltaTime = 0;

        // Sitting continues only while no abort is requested, the facility manager is creating,
        // and the random time has not run out; if it is not creating at the start, the character
        // stands up at once.
        while (!RequestingAbort() && (m_Facility.GetFacilityManager().IsCreating && waitDeltaTime < waitTime))
        {
            waitDeltaTime += Time.deltaTime;

            animeManager.PlayLoop(CharaAnime.Sit2);
            WaitForSecondWithRequestingAbort( 1f );
            yield return null;

            //さりげなくアニメも再生してあげる
            if (40 < Random.Range(0, 100))
            {
                PlayAnimeAsync(CharaAnime.SitShake, Random.Range(2, 5));
                yield return null;
            }
        }
        // After reversing, index 0 is the last threshold point walked before sitting; the list
        // needs at least one point for the index below.
        m_ThreshouldPositions.Reverse();

        m_Facility.HidePasta();

        RestoreShadow();

        SetLookDirection(m_EntryPosition);

        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_ThreshouldPositions[0], m_Facility.m_SitTime);
        yield return null;

        SetPosition(m_ThreshouldPositions[0]);

        GotoWalkLinerNoNormalize(m_ThreshouldPositions.ToArray());
        yield return null;

        GotoWalkLinerNoNormalize(m_EntryPosition);
        yield return null;

    }

}
