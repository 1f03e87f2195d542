/*
 * Sends a character onto the Aniv3rdPilePyramid decoration to sleep or sit, walking along the
 * param path to its last point, then back again. DecopartsRoutine casts the param, fetches the
 * decoration component and dispatches on the action type. OnDecopartsMoving and OnFinished both
 * release the slot by calling Finish with the param index.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Aniv3rdPilePyramid : CharacterState_DecopartsBase
{
    private Aniv3rdPilePyramid m_deco;
    private Aniv3rdPilePyramid.RoutineParam m_param;

	readonly Vector3 defaultPosition = Vector3.zero;

	// 生成
	public CharacterState_Decoparts_Aniv3rdPilePyramid(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Aniv3rdPilePyramid)
	{
	}

	// 移動処理
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;

        // m_param is assigned before m_deco in DecopartsRoutine, so a non-null m_deco always has
        // its parameters available.
        if (m_deco != null) m_deco.Finish(m_param.index);

		yield return null;
	}

	// 終了
	public override void OnFinished()
	{
		base.OnFinished();
        if (m_deco != null) m_deco.Finish(m_param.index);
	}

	// サブルーチン実体
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
        m_param = (Aniv3rdPilePyramid.RoutineParam)param_;

        m_deco = decoparts.GetComponent<Aniv3rdPilePyramid>();

        // Types other than SLEEP and SIT start no sub-routine, and the state just ends.
        switch (m_param.type)
        {
            case Aniv3rdPilePyramid.ActionType.SLEEP:
                {
                    RunAsyncAndBlockedResume(SleepRoutine(m_param, resumed));
                    yield return null;
                }
                break;

            case Aniv3rdPilePyramid.ActionType.SIT:
                {
                    RunAsyncAndBlockedResume(SitRoutine(m_param, resumed));
                    yield return null;
                }
                break;
        }
	}


    private IEnumerator SleepRoutine(Aniv3rdPilePyramid.RoutineParam param, bool resumed)
    {
        GotoRunningLinerNoNormalize(param.path, true, 1.0f);
        yield return null;
        PlayLoop(CharaAnime.Wait);
        if (!decoparts.IsTurned())
            character.Direction = Character.DIRECTION.Right;
        else
            character.Direction = Character.DIRECTION.Left;
        yield return null;
        // Lies down at the last path point lowered by half a unit, and faces right unless the
        // decoration is turned.
        PlayAnimeAndMoveAsync(CharaAnime.Sleeping, param.path[param.path.Length - 1] - Vector3.up * 0.5f, 0.3f);
        yield return null;

        PlayLoop(CharaAnime.Sleeping);
        float time = Random.Range(10.0f, 15.0f);
        while (time > 0.0f)
        {
            // Random.Range(0, 100) yields 0 to 99, so roughly one frame in a hundred plays
            // CatPlay, which also takes an extra 0.5 s off the sleep time.
            if (Random.Range(0, 100) <= 0)
            {
                PlayAnimeAsync(CharaAnime.CatPlay);
                yield return null;
                PlayLoop(CharaAnime.Sleeping);
                time -= 0.5f;
            }

            time -= Time.deltaTime;
            yield return null;
        }

        PlayLoop(CharaAnime.SleepingOpenEye);
        yield return null;
        time = 1.0f;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // Turns to the opposite side before getting up, to head back out.
        if (!decoparts.IsTurned())
            character.Direction = Character.DIRECTION.Left;
        else
            character.Direction = Character.DIRECTION.Right;
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Situp, param.path[param.path.Length - 1], 0.5f);
        yield return null;
        // Walks the path in reverse, from its last point down to the first.
        for(int i = param.path.Length - 1; i >= 0; --i)
        {
            GotoWalkLinerNoNormalize(param.path[i], null, 1.0f);
            yield return null;
        }
    }

    private IEnumerator SitRoutine(Aniv3rdPilePyramid.RoutineParam param, bool resumed)
    {
        // Runs to the first two points. With a 4-point path the character runs to 0 and 1, sits at
        // 3, stands at 2 and walks back to 1 and 0, so the path needs at least two points.
        for (int i = 0; i < 2; ++i)
        {
            GotoRunningLinerNoNormalize(param.path[i], true, 1.0f);
            yield return null;
        }

        if (!decoparts.IsTurned())
            character.Direction = Character.DIRECTION.Right;
        else
            character.Direction = Character.DIRECTION.Left;
        // The shadow stays hidden only while seated and is restored after standing up.
        HideShadow();
        PlayAnimeAndMoveAsync(CharaAnime.Sit, param.path[param.path.Length - 1], 0.5f);
        yield return null;

        PlayLoop(CharaAnime.Sit);
        float time = Random.Range(5.0f, 10.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        PlayAnimeAndMoveAsync(CharaAnime.Situp, param.path[param.path.Length - 2], 0.5f);
        yield return null;
        RestoreShadow();

        for (int i = param.path.Length - 3; i >= 0; --i)
        {
            GotoWalkLinerNoNormalize(param.path[i], null, 1.0f);
            yield return null;
        }
    }
}
