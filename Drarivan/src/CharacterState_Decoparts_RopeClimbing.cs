/*
 * Runs a character up a rope-climbing part and back down in one pass. DecopartsRoutine copies
 * route points from the RoutineParam into fields and climbs the toActionPoints list with random
 * slips back. It then walks to the action point for two pose sequences with sound, and finally
 * runs _JumpFrom, which arcs down to the entry point with the shadow hidden. OnFinished and
 * OnDecopartsMoving both restore the shadow. OnFinished also calls the part's Finish with the
 * stored useFlag, which can happen only once the routine has set m_Decoparts and m_Param.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class CharacterState_Decoparts_RopeClimbing : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both are set at the start of DecopartsRoutine and null before it, which is what the check in
	/// OnFinished tests. m_Decoparts is taken with as, so it is null for a part of another type.
	/// </summary>
	private RopeClimbing m_Decoparts = null;
	private RopeClimbing.RoutineParam m_Param = null;
	private Vector3 m_EntryPosition = default(Vector3);
	private Vector3[] m_ToActionPositions = null;
	private Vector3 m_ActionPosition = default(Vector3);
	private Vector3[] m_ToExitPositions = null;
	private Vector3 m_StartSlidePosition = default(Vector3);
	private Vector3 m_ExitPosition = default(Vector3);

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_RopeClimbing(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RopeClimbing) { }

	/// <summary>
	/// ステート終了
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if (this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useFlag);
		}
	}

	/// <summary>
	/// 移動遷移時あった場合の処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// Resets the part's scale and rotation to identity and lets the part react to the move
			// before the base handling runs.
			m_Decoparts.OnDecopartsMoving();
		}

		// 継続実行
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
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
		this.m_Decoparts = this.decoparts as RopeClimbing;
		this.m_Param = (RopeClimbing.RoutineParam)param_;
		this.m_EntryPosition = this.m_Param.entryPoint;
		this.m_ToActionPositions = this.m_Param.toActionPoints;
		this.m_ActionPosition = this.m_Param.actionPoint;
		this.m_StartSlidePosition = this.m_Param.startSlidePoint;
		this.m_ExitPosition = this.m_Param.exitPoint;
		RopeClimbing.CLIMBING_DIRECTION m_direction = this.m_Param.direction;
		this.playing = true;
		bool climbed = false;
		int index = 0;
		// Facing table: BackRight when the direction is RIGHT and the part is not turned, or when
		// it is any other direction and the part is turned; Back in the two remaining cases.
		if (m_direction == RopeClimbing.CLIMBING_DIRECTION.RIGHT)
		{
			if (!this.m_Decoparts.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		else if (!this.m_Decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		// Success climbs with the RopeClimbing clip; failure moves with FunassyiWaitBack and is
		// used for the slip back by one point.
		Action<Vector3> climbSuccess = delegate(Vector3 target)
		{
			GotoLinerAssignedCharaAnime(target, CharaAnime.RopeClimbing);
		};
		Action<Vector3> climbFailed = delegate(Vector3 target)
		{
			GotoLinerAssignedCharaAnime(target, CharaAnime.FunassyiWaitBack);
		};
		// The first point is reached by running, and the loop starts from index 1.
		GotoRunningLiner(this.m_ToActionPositions[index]);
		yield return null;
		index++;
		Action<Vector3> action = climbSuccess;
		while (!climbed)
		{
			// charaTrans is the character's offset from the part. The target's z is lowered by a
			// tenth of that height; example: standing 4 units above the part takes 0.4 off z.
			Vector3 charaTrans = this.character.transform.localPosition - this.decoparts.transform.localPosition;
			// ElementAtOrDefault returns Vector3.zero past the end. A point equal to zero ends the
			// climb, as does reaching the last index.
			Vector3 pos = this.m_ToActionPositions.ElementAtOrDefault(index);
			if (pos != default(Vector3))
			{
				pos.z = pos.z - charaTrans.y * 0.1f;
				action(pos);
				yield return null;
			}
			else
			{
				climbed = true;
			}
			if (index >= this.m_ToActionPositions.Length - 1)
			{
				climbed = true;
			}
			// After each move there is a 30 percent chance, once index is above 1, of slipping
			// back one point; otherwise the next point is one higher. Failures only step back, so
			// index never drops below 1, and the last point is always reached by a success step.
			// Example with four points: the climb may visit 1, 2, 1, 2, 3, and reaching 3 ends the
			// loop.
			if (UnityEngine.Random.Range(0f, 100f) < 30f && index > 1)
			{
				action = climbFailed;
				index--;
			}
			else
			{
				action = climbSuccess;
				index++;
			}
		}
		// Lifts the character by 0.3 before walking to the action point, then snaps it there
		// exactly.
		Vector3 offset = new Vector3(0f, 0.3f, 0f);
		this.SetPosition(this.GetPosition() + offset);
		this.GotoWalkLinerNoNormalize(this.m_ActionPosition, null, 1f);
		yield return null;
		SetPosition(m_ActionPosition);
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		// The action sound plays with the GachaMukPose loop for one clip length. Five seconds
		// facing front follow, and half the time the pose and sound repeat.
		EL_Singleton<SoundManager>.GetInstance().Play(m_Decoparts.m_actionSE, -1);
		animeManager.PlayLoop(CharaAnime.GachaMukPose);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GachaMukPose));
		yield return null;
		this.character.SetFront();
		this.animeManager.PlayLoop(CharaAnime.Wait);
		this.WaitForSecond(5f);
		yield return null;
		if (UnityEngine.Random.Range(0f, 100f) < 50f)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(m_Decoparts.m_actionSE, -1);
			animeManager.PlayLoop(CharaAnime.GachaMukPose);
			WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GachaMukPose));
			yield return null;
		}
		// An abortable two-second wait before the jump down.
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		RunAsyncAndBlockedResume(_JumpFrom());
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		// The shadow stays hidden for the whole arc and is restored only after landing on the
		// entry point.
		HideShadow();
		SetPosition(m_ActionPosition);

		// The control point is the midpoint plus three times Character.JumpVector, a larger offset
		// than the twice used for the house roof jump.
		Bezier2 bezier = new Bezier2(m_ActionPosition, (m_ActionPosition + m_EntryPosition) * 0.5f + Character.JumpVector * 3.0f, m_EntryPosition);
		// Both branches pick Right when the entry point has the larger x and Left when it has the
		// smaller. They differ only when the x values are equal: a turned part then gives Left and
		// an unturned one gives Right.
		if(m_Decoparts.IsTurned())
		{
			character.Direction = (Character.DIRECTION.Front | ((m_EntryPosition.x > m_ActionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left));
		}
		else
		{
			character.Direction = (Character.DIRECTION.Front | ((m_EntryPosition.x < m_ActionPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right));
		}

		// ジャンプ2
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;

		if (m_Decoparts.IsTurned())
		{
			character.Direction = (Character.DIRECTION.Front | ((m_EntryPosition.x > m_ActionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left));
		}
		else
		{
			character.Direction = (Character.DIRECTION.Front | ((m_EntryPosition.x < m_ActionPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right));
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0.0f;
		// The ratio is read before now grows, so the last sample stays below 1; the SetPosition
		// after the loop lands the character exactly on m_EntryPosition.
		while (now < limit)
		{
			// 終点到達
			SetPosition(bezier.GetPointAtTime(now / limit));

			// 進行
			now += Time.deltaTime;

			yield return null;
		}

		SetPosition(m_EntryPosition);
		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
