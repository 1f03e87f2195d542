/*
 * Runs a character through a balloon house decoration. The door opens and the character runs in
 * through the threshold points to the wait point. The house then closes, lights up and lifts while
 * the character's height tracks the balloons. Afterwards the character runs out through the
 * threshold points in reverse and plays tumble, heartbroken and farm care animations before the
 * door closes. The house reference is stored when the routine starts, and both cleanup overrides
 * use it with the same LightDown, Finish, ResetAll, CloseDoor order.
 */
using System.Collections;

public class CharacterState_Decoparts_BalloonHouse : CharacterState_DecopartsBase
{
	private BalloonHouse m_Decoparts;
	private BalloonHouse.RoutineParam m_Param;
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

	// コンストラクタ.
	public CharacterState_Decoparts_BalloonHouse(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume )
		: base(
		  chara,
		  anime,
		  CharacterState.Decoparts_BalloonHouse
		 )
	{
	}



    public override void OnFinished()
	{
		base.OnFinished();

		this.playing = false;

		// m_Decoparts is set only when the routine starts, so this cleanup is skipped if the
		// routine never ran.
		if( this.m_Decoparts != null )
		{
			this.m_Decoparts.LightDown();
			this.m_Decoparts.Finish();
			this.m_Decoparts.ResetAll();
			this.m_Decoparts.CloseDoor();
		}
	}

	//! 移動中別パートへ移行.
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume
		(
			base.OnDecopartsMoving()
		);
		this.playing = false;

		if( this.m_Decoparts != null )
		{
			this.m_Decoparts.LightDown();
			this.m_Decoparts.Finish();
			this.m_Decoparts.ResetAll();
			this.m_Decoparts.CloseDoor();
		}

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.m_Decoparts = (BalloonHouse)this.decoparts;
		this.m_Param = (BalloonHouse.RoutineParam)param_;

		this.playing = true;

		// ドアを開く.
		this.m_Decoparts.OpenDoor();

		// 入り口.
		GotoRunningLinerNoNormalize( this.m_Param.thresholdPoint );
		yield return null;

		// 真ん中.
		GotoRunningLinerNoNormalize( this.m_Param.waitPoint );
		yield return null;

		// 待機.
		PlayLoop( CharaAnime.Wait );
		yield return null;

		// ドアを閉める
		this.m_Decoparts.CloseDoor();
		// ライトを付ける.
		this.m_Decoparts.LightUp();
		// 上昇再生
		this.m_Decoparts.PlayLiftAnimation();
		yield return null;

		// アニメ終了するまで回るので回す.
		float time = 0.0f;
		var charadefaultPosition	= GetPosition();
		// Runs once per frame while the lift animation plays; time counts seconds since the lift
		// began.
		while( this.m_Decoparts.IsPlayingLiftAnimation() )
		{
			// The swing restarts whenever it is not playing and time lies strictly between
			// m_SwingStartTime and m_SwingStopTime, so it can repeat inside that window.
			if( !this.m_Decoparts.IsPlayingSwingAnimation() &&
				this.m_Decoparts.m_SwingStartTime < time &&
				time < this.m_Decoparts.m_SwingStopTime )
			{
				// ゆれる
				this.m_Decoparts.PlaySwingAnimation();	// 回転のアニメ
			}

			time += UnityEngine.Time.deltaTime;
			// バルーンの上に乗っかるように上昇させる.

			var newPosition = new UnityEngine.Vector3
			(
				charadefaultPosition.x,
				UnityEngine.Mathf.Clamp( this.m_Decoparts.m_BalloonObjects.transform.position.y + this.m_Decoparts.m_CharaOffsetY, charadefaultPosition.y, this.m_Decoparts.m_BalloonObjects.transform.position.y + 3.0f ),
				charadefaultPosition.z
			);
			// Height follows the balloons plus m_CharaOffsetY but stays between the starting
			// height and 3 above the balloons, so the character never sinks below the floor it
			// stood on.
			SetPosition( newPosition );
			yield return null;
		}

		// ライトを消す
		this.m_Decoparts.LightDown();
		this.m_Decoparts.OpenDoor();

		this.playing = false;

		if( this.m_Decoparts != null )
		{
			this.m_Decoparts.ResetAll();
		}

		// 入り口.
		for( var i = this.m_Param.thresholdPoint.Length - 1; 0 <= i; --i )
		{
			// Walking the threshold points from last to first retraces the way in; with three
			// points the order is index 2, 1, 0.
			GotoRunningLinerNoNormalize( this.m_Param.thresholdPoint[i] );
			yield return null;
		}

		//入口の外 UI away
		GotoRunningLinerNoNormalize( this.m_Param.entryPoint );
		yield return null;

		PlayAnimeAsync( CharaAnime.Tumble, false );
		yield return null;
		PlayAnimeAsync( CharaAnime.Heartbroken, 5, false );
		yield return null;
		PlayAnimeAsync( CharaAnime.FarmCare, false );
		yield return null;

		// ドアを閉める
		this.m_Decoparts.CloseDoor();
	}

}
