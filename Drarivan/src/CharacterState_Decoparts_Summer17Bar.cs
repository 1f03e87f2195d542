/*
 * Runs a character as either the clerk or one of three guests at a bar decoration, picked from the
 * routine parameter's action type. The clerk runs along path[0] to path[3], then loops: it walks
 * to a random station among path[4] to path[6], faces it and plays a random action, then waits. It
 * stops only after at least ten rounds once CheckGuest returns false, then leaves by path[3] and
 * path[2]. A guest runs along path[0] and path[1] and sits at path[2] for 15 to 20 seconds, with
 * its shadow hidden. It then gets down toward path[1] and walks out to path[0]. Every facing is
 * mirrored when the decoration is turned.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Summer17Bar : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine and used by the routines for IsTurned and CheckGuest.
	/// </summary>
	Summer17Bar nyankoStatue = null;
	private Summer17Bar.RoutineParam routineParam = null;
	private Summer17Bar.RouteParam routeParam = null;
	Summer17Bar.ActionType actionType = Summer17Bar.ActionType.NUM;
	
	public CharacterState_Decoparts_Summer17Bar( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Summer17Bar )
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		
		// Finish is skipped when DecopartsRoutine never stored routineParam.
		if( this.decoparts != null && this.routineParam != null )
		{
			( (Summer17Bar)this.decoparts ).Finish( this.routineParam.useFlag, this.character, this.routineParam.index );
		}

		base.OnFinished();
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		
	    if( this.decoparts != null )
	    {
	        // The bar's scale and rotation are reset before the base moving routine runs.
	        this.decoparts.transform.localScale = Vector3.one;
	        this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
	    }
	    
	    this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
	    yield return null;	// 終了を待つ
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.routineParam = (Summer17Bar.RoutineParam)param_;
		
		nyankoStatue = this.decoparts.GetComponent<Summer17Bar>();
		
		// GUEST_LEFT passes side true. GUEST_RIGHT1 passes side false with option true, and
		// GUEST_RIGHT2 passes side false with option false, which is the front-seat variant. Any
		// other type ends at once.
		switch(routineParam.actionType)
		{
		case Summer17Bar.ActionType.CLERK:
			this.RunAsyncAndBlockedResume( ClerkRoutine(routineParam, resumed) );	// 実行終了を待つ
			yield return null;
			break;
		case Summer17Bar.ActionType.GUEST_LEFT:
			this.RunAsyncAndBlockedResume( GuestRoutine(routineParam, true, true) );	// 実行終了を待つ
			yield return null;
			break;
		case Summer17Bar.ActionType.GUEST_RIGHT1:
			this.RunAsyncAndBlockedResume( GuestRoutine(routineParam, false, true) );	// 実行終了を待つ
			yield return null;
			break;
		case Summer17Bar.ActionType.GUEST_RIGHT2:
			this.RunAsyncAndBlockedResume( GuestRoutine(routineParam, false, false) );	// 実行終了を待つ
			yield return null;
			break;
		}
		yield break;
	}
	
	private IEnumerator ClerkRoutine(Summer17Bar.RoutineParam param, bool resumed)
	{
		// path[0] to path[3] form the approach and path[4] to path[6] are the stations, so the
		// path needs at least seven points.
		var length = 4;

		GotoRunningLiner(param.entryPoint);
		yield return null;

		for( int i = 0; i < length; i++ )
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// The loop cannot exit before count reaches 0, which takes at least ten rounds. After that
		// it keeps going while CheckGuest is still true.
		int count = 10;
		while(true)
		{
			if(nyankoStatue.CheckGuest() == false && count <= 0){
				break;
			}

			// Range(0, 3) on ints yields 0, 1 or 2. Station 0 faces back toward the chest, while
			// stations 1 and 2 face opposite sides of the table.
			int random = UnityEngine.Random.Range(0, 3);

			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[length + random]));
			yield return null;

			if(random == 0){
				if(nyankoStatue.IsTurned() == false){
					this.character.Direction = Character.DIRECTION.BackRight;
				}else{
					this.character.Direction = Character.DIRECTION.Back;
				}
				BackChest();
				yield return null;
			}
			if(random == 1){
				if(nyankoStatue.IsTurned() == false){
					this.character.Direction = Character.DIRECTION.Right;
				}else{
					this.character.Direction = Character.DIRECTION.Left;
				}
				FrontTable();
				yield return null;
			}
			if(random == 2){
				if(nyankoStatue.IsTurned() == false){
					this.character.Direction = Character.DIRECTION.Left;
				}else{
					this.character.Direction = Character.DIRECTION.Right;
				}
				FrontTable();
				yield return null;
			}
			
			PlayLoop(CharaAnime.Wait);
			// Each round waits 0.5 to 1 second, plus one extra frame.
			float time = UnityEngine.Random.Range(0.5f, 1.0f);
			while(time > 0.0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			yield return null;
			count --;
		}
		// The clerk leaves by retracing path[3] and then path[2].
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[length - 1]));
		yield return null;
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[length - 2]));
		yield return null;
	}

	private IEnumerator GuestRoutine(Summer17Bar.RoutineParam param, bool side, bool option = true)
	{
		GotoRunningLiner(param.entryPoint);
		yield return null;

		for( int i = 0; i < 2; i++ )
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		
		// The shadow stays hidden while the guest is seated, until RestoreShadow.
		HideShadow();

		// 手前席用の追加要素
		// Z座標を変更
		// 向き変更
		if(side == false && option == false){
			// In the front seat, the z is set to the seat point's z before the sit move starts,
			// and the guest faces back.
			Vector3 tempPos = GetPosition();
			tempPos.z = TransformPoint(param.param.path[2]).z;
			SetPosition(tempPos);
			
			if (nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.Back;
			}else{
				this.character.Direction = Character.DIRECTION.BackRight;
			}

			PlayLoop(CharaAnime.Sit2);
			PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(param.param.path[2]), -1);
			yield return null;
		}else{
			PlayLoop(CharaAnime.Situp);
			PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[2]), -1);
			yield return null;
		}

		// Seated facing: side true gives Back when not turned and BackRight when turned; side
		// false swaps them.
		PlayLoop( CharaAnime.Sit2 );
		if(side == true){
			if(nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.Back;
			}else{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
		}else{
			if(nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.BackRight;
			}else{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		yield return null;

		float time = UnityEngine.Random.Range(15.0f, 20.0f);
		bool fallow = true;
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			// Once 3 seconds or less remain, SitShakeBack plays once; fallow keeps it from
			// repeating.
			if(time <= 3.0f){
				if(fallow == true){
					fallow = false;
					PlayAnimeAsync(CharaAnime.SitShakeBack, 2);
					yield return null;

					PlayLoop(CharaAnime.Sit2);
				}
			}
			yield return null;
		}

		PlayLoop(CharaAnime.Sitdown);
		// The dismount differs by seat. The left seat faces Left and uses Sitdown, the front seat
		// faces back and uses Sitdown2, and the other right seat faces Right and uses Sitdown.
		// Each is mirrored when turned.
		if(side == true){
			if(nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.Left;
			}else{
				this.character.Direction = Character.DIRECTION.Right;
			}
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1]), -1);
			yield return null;
		}else if(side == false && option == false){
			if(nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.Back;
			}else{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(param.param.path[1]), -1);
			yield return null;
		}else{
			if(nyankoStatue.IsTurned() == false){
				this.character.Direction = Character.DIRECTION.Right;
			}else{
				this.character.Direction = Character.DIRECTION.Left;
			}
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1]), -1);
			yield return null;
		}

		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
	}


	private void FrontTable()
	{
		// Range(0, 4) picks one of four table actions.
		var rand = UnityEngine.Random.Range(0, 4);

		PlayLoop(CharaAnime.Wait);

		if(rand == 0){
			PlayAnimeAsync(CharaAnime.Sing);
		}
		if(rand == 1){
			PlayAnimeAsync(CharaAnime.ToyWorkShopFront);
		}
		if(rand == 2){
			PlayAnimeAsync(CharaAnime.Battledore);
		}
		if(rand == 3){
			PlayAnimeAsync(CharaAnime.GachaMukHandclap);
		}
	}

	private void BackChest()
	{
		// Range(0, 5) picks one of five chest actions.
		var randBack = UnityEngine.Random.Range(0, 5);
		
		PlayLoop(CharaAnime.Wait);
		
		if(randBack == 0){
			PlayAnimeAsync(CharaAnime.Pickup);
		}
		if(randBack == 1){
			PlayAnimeAsync(CharaAnime.PaintNonBlush);
		}
		if(randBack == 2){
			PlayAnimeAsync(CharaAnime.Touch);
		}
		if(randBack == 3){
			PlayAnimeAsync(CharaAnime.Put);
		}
		if(randBack == 4){
			PlayAnimeAsync(CharaAnime.Lottery);
		}
	}
}
