/*
 * Takes a character to a seat at a ryotei part and back. When the part reports CloseRyouteiStand,
 * it shows anger instead and toggles that flag. On the normal path it walks the threshold
 * waypoints, sits down at sitPoint, and stays while the facility is cooking and has waiting items,
 * up to a random time limit. It then stands and walks the same waypoints in reverse to the entry
 * point. OnFinished calls the part's Finish with useMask once the routine has stored its
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Ryotei : CharacterState_DecopartsBase
{
	/** パラメータ */
	private Ryotei.RoutineParam m_RoutineParam = null;

	/** 宴会芸 */
	private Ryotei m_Ryotei = null;

	private Vector3 m_BasePosition = Vector3.zero;
	private Vector3 m_EntryPosition = Vector3.zero;
	private Vector3 m_SitPosition = Vector3.zero;
	/// <summary>
	/// Filled from threthouldPoints as offsets from the part's position. It is reversed in place on
	/// the way out, so the list is left in reverse order after the routine.
	/// </summary>
	private List<Vector3> m_ThreshouldPositions = new List<Vector3>();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Ryotei(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Ryotei) { }

	/// <summary>
	/// ステート終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null 
			&& m_RoutineParam != null)
		{
			((Ryotei)decoparts).Finish(m_RoutineParam.useMask);
		}
	}

	/// <summary>
	/// ルーチンワークをオーバーライド
	///
	/// 戻り値について。
	/// trueに設定することでルーチン終了後、直ちに次のステートに移行できます。
	/// falseに設定するとCharacterStateBase.normalizeWaitの秒数分だけ余韻を残してから次のステートに移行します
	/// ステート側で時間制御をしたい時はfalseを設定すると良いです。
	///
	/// 召喚やProtagonist、BigGirl等の特殊状態に移行すると"強制的に"ステート終了するので、
	/// dontInterruptをtrueに設定している場合は必ず制御を返すルーチンワークを書くこと。
	/// さもないとステート終了処理が行われなくなり、製作は非常に困難になります。
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_RoutineParam = (Ryotei.RoutineParam)param_;
		m_Ryotei = (Ryotei)decoparts;

		m_BasePosition = decoparts.transform.localPosition;

		// 出発点座標
		m_EntryPosition = m_BasePosition + m_RoutineParam.entryPoint;

		// 座る地面の座標
		m_SitPosition = m_BasePosition + m_RoutineParam.sitPoint;

		foreach(Vector3 p in m_RoutineParam.threthouldPoints)
		{
			m_ThreshouldPositions.Add(m_BasePosition + p);
		}

		int index = m_RoutineParam.index;

		//居酒屋が近くにある時は、座らない状態で近づかない
		if (m_Ryotei.CloseRyouteiStand)
		{
			this.PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			//フラグは切り替わるようにする
			m_Ryotei.ChangeRyouteiStandFlag();
		}
		else
		{
			// 移動
			GotoWalkLinerNoNormalize(m_ThreshouldPositions.ToArray());
			yield return null;

			// 入り口に来て指定方向向いて、アニメ変更して、移動しながら
			SetLookDirection(m_EntryPosition);
			// Sitdown2 moves the character from the last waypoint to the sit point over sitTime
			// seconds; the sit position is then set directly.
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_SitPosition, m_RoutineParam.sitTime);
			yield return null;

			// 座ったことにしとく。でアニメ変更
			SetPosition(this.m_SitPosition);
			SetLookDirection(decoparts.GetCenter());
			animeManager.PlayLoop(CharaAnime.Sit2);
			float limitActionTime = UnityEngine.Random.Range(this.m_RoutineParam.minActionTime, this.m_RoutineParam.maxActionTime);
			float actionTime = 0;
			// The seat is held only while there is no abort request, cooking has started
			// (m_CookingStartTime above 0), the wait list is not empty and the random limit has
			// not run out. If any of these is false at the start, the character gets up at once.
			while(!this.RequestingAbort() && this.m_RoutineParam.facility.m_CookingStartTime > 0 && this.m_RoutineParam.facility.GetWaitItemList().Count > 0 && limitActionTime > actionTime)
			{
				//料理が来てなくても3~5くらいで終わらないと、延々と止まりかねない
				//ふらーっといってる時とかも、ずっとこのままだと変だよねってコトで
				actionTime += Time.deltaTime;
				yield return null;
			}
			// Index 0 stays seated while GetSits reports two or more; any other index goes
			// straight on.
			if (index == 0)
			{
				while (m_Ryotei.GetSits() >= 2)
				{
					//最大人数だったら移動しないって事
					yield return null;
				}
			}
			
			// 立ってるとこまで戻って。
			m_ThreshouldPositions.Reverse();
			SetLookDirection(m_EntryPosition);
			// After the Reverse, element 0 is the waypoint walked last on the way in, so Situp2
			// returns to it. The walk below then runs the waypoints in the opposite order before
			// the final walk to the entry point.
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_ThreshouldPositions[0], m_RoutineParam.sitTime);
			yield return null;

			//移動する
			SetPosition(this.m_ThreshouldPositions[0]);
			GotoWalkLinerNoNormalize(this.m_ThreshouldPositions.ToArray());
			yield return null;

			// ここで入り口に移動
			GotoWalkLinerNoNormalize(m_EntryPosition, null, 1.0f);
			yield return null;
		}
	}
}
