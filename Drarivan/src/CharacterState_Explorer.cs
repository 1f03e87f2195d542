/*
 * Drives a character through the explorer work cycle. It walks to an entry point beside an
 * ExplorerManager and jumps onto an ExplorerTruck. While the manager stays in EXPLORING, it
 * repeats a ride into the cave, a timed wait and a ride back that ends with a sandbag throw.
 * Routine sets the explorer and truck fields that the helper coroutines read, so those helpers
 * only work once Routine has started. When the state leaves EXPLORING, the character returns to
 * the entry point, plays a glad animation, runs back to the entry coordinate and clears
 * IsWorkingCat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Explorer : CharacterStateBase
{
	/// <summary>
	/// Assigned at the start of Routine from its param and read by every helper coroutine here.
	/// </summary>
	ExplorerManager explorer;
	/// <summary>
	/// The ExplorerTruck on the explorer's TruckParent child; its points, times and offsets drive
	/// both cave rides.
	/// </summary>
	ExplorerTruck truck;

	public CharacterState_Explorer(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Explorer, CharacterStateType.Work)
	{
		// On resume the character is placed at the entry point before Routine runs. The sum is the
		// same one Routine uses: parent position plus the truck offset plus entryPoint.
		if (resume){
			ExplorerManager e = (ExplorerManager)param;
			if (e != null){
				Vector3 basePosition = e.transform.parent.position + e.m_TruckParam.offset;
				Vector3 entryPosition = basePosition + e.m_TruckParam.entryPoint;
				SetNormalizePosition(entryPosition);

			}
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		explorer = (ExplorerManager)param;
		// FindChild looks the name up under the explorer's own transform, so TruckParent must sit
		// there.
		truck = explorer.transform.FindChild("TruckParent").GetComponent<ExplorerTruck>();

		var pos = GetPosition();

		//トラックのモーション設定
		Vector3 basePosition = explorer.transform.parent.position + explorer.m_TruckParam.offset;
		// All route points are offsets from basePosition, so moving the explorer's parent moves
		// the whole route with it.
		Vector3 entryPosition = basePosition + explorer.m_TruckParam.entryPoint;
		Vector3 ridePosition = basePosition + explorer.m_TruckParam.ridePoint;
		Vector3 jumpPosition = basePosition + explorer.m_TruckParam.jumpPoint;
		// The truck gets the character's position from before any movement in this routine.
		truck.Setup(character, pos);

		if (resumed){
			if(explorer == null)
				SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
		}
		
		//初回は本実装どおり
		if(!resumed){
			// A fresh start runs to the entry coordinate and then moves in a straight line to the
			// exact entry position; a resumed start snaps there instead.
			GotoRunning(explorer.m_EntryCoord, false);
			yield return null;
			GotoRunningLiner(entryPosition, false, true);
			yield return null;
		}
		else
		{
			SetNormalizePosition(entryPosition);
		}

		//座標指定を行ってからアクセサリ系に触れる
		SetNormalizePosition(entryPosition);
		// Waits until the HEAD accessory reports loaded, then requests it shown; a reported
		// failure ends the wait rather than looping on.
		if(character != null && character.m_AccessoryManager != null){
			bool isFailed = false;
			while(character.m_AccessoryManager.IsLoadComplete(out isFailed, AccessoryPart.HEAD) == false){
				if(isFailed) break;	//万が一アクセサリロードに致命的エラーがあればロードを待たない
				yield return null;
			}
			character.m_AccessoryManager.ReqVisible();
		}
		
		//帰還
		if(!resumed && explorer.m_ExplorerState != ExplorerManager.ExplorerState.EXPLORING) {
			RunAsyncAndBlockedResume(_FinishExploring(entryPosition));
			yield break;
		}

		animeManager.SetActiveShadow(false);
		SetLookDirection(ridePosition);
		PlayJumpMotionAsync(jumpPosition, 10.4f, 0.8f);
		yield return null;

		//再開できないがリザルト直前なら再開時ここには入らない
		while(explorer.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING)
		{
			// Each round puts the character at ridePosition, rides in, waits truck.roundTime
			// seconds of summed frame time, then rides out.
			SetPosition(ridePosition);
			RunAsyncAndBlockedResume(_IntoCave());
			yield return null;

			float timeCounter = 0.0f;

			float time = truck.roundTime;
			// The state is checked every frame of the wait, so a change ends the round at once
			// with the finish sequence. For example, roundTime 3 at 60 fps means about 180 checks.
			while(timeCounter < time)
			{
				//リザルト
				if(explorer.m_ExplorerState != ExplorerManager.ExplorerState.EXPLORING) {
					RunAsyncAndBlockedResume(_FinishExploring(entryPosition));
					yield break;
				}

				timeCounter += Time.deltaTime;
				yield return null;
			}

			RunAsyncAndBlockedResume(_OutOfCave());
			yield return null;

			// The sandbag is hidden after the throw, before the loop tests the state again.
			truck.SetActiveSandbag(false);
		}

		if(explorer.m_ExplorerState != ExplorerManager.ExplorerState.EXPLORING)
		{
			truck.ResetParam();
		}

		SetLookDirection(entryPosition);
		pos = GetPosition();
		// The character leaves the truck shifted by truck.charaOffset, then jumps to the entry
		// position; the shadow comes back only after landing.
		SetPosition(pos + truck.charaOffset);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 1.2f);
		yield return null;

		animeManager.SetActiveShadow(true);
		PlayAnimeAsync(CharaAnime.Glad, 2, false);
		yield return null;

		//元の座標に戻る
		GotoRunning(explorer.m_EntryCoord, false);
		yield return null;

		explorer.IsWorkingCat = false;
	}

	/// <summary>
	/// Finish used when exploring ends outside a ride. It resets the truck and snaps the character,
	/// unrotated, to pos instead of jumping down, then plays the same glad animation, run back and
	/// IsWorkingCat clear as the end of Routine.
	/// </summary>
	IEnumerator _FinishExploring(Vector3 pos)
	{
		truck.ResetParam();
		SetLookDirection(pos);
		SetRotate(0.0f);
		SetPosition(pos);

		animeManager.SetActiveShadow(true);
		PlayAnimeAsync(CharaAnime.Glad, 2, false);
		yield return null;

		//元の座標に戻る
		GotoRunning(explorer.m_EntryCoord, false);
		yield return null;

		explorer.IsWorkingCat = false;
	}

	/// <summary>
	/// Moves truck and character together over truck.truckSpeed seconds: start to middle in the
	/// first half, middle to target in the rest. The character gets the truck's displacement (diff)
	/// added to its own position, so its offset from the truck is kept.
	/// </summary>
	IEnumerator _IntoCave()
	{
		var pos = GetPosition();
		PlayLoop(CharaAnime.TruckBegin);
		truck.PlayIntoCaveAnimation();
		float timeCounter = 0.0f;
		float time = truck.truckSpeed;

		Vector3 diff = truck.middlePoint - truck.startPoint;

		while(timeCounter < time / 2)
		{
			timeCounter += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp(truck.startPoint, truck.middlePoint, timeCounter / (time / 2));
			SetPosition(Vector3.Lerp(pos, diff + pos, timeCounter / (time / 2)));
			// LerpAngle clamps its factor to 1, so a charaRotateCoefficient above 1 reaches full
			// tilt early; coefficient 2 reaches charaMaxRotate at a quarter of truckSpeed.
			SetRotate(Mathf.LerpAngle(0, truck.charaMaxRotate, (timeCounter / (time / 2)) * truck.charaRotateCoefficient));
			yield return null;
		}

		pos = GetPosition();
		diff = truck.targetPoint - truck.middlePoint;

		while(timeCounter < time)
		{
			timeCounter += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp(truck.middlePoint, truck.targetPoint, timeCounter / time);

			SetPosition(Vector3.Lerp(pos, diff + pos, (timeCounter / time) * truck.charaRotateCoefficient));
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Ride out, going target to middle and then middle to start. The explorer's cave Animation
	/// clip plays first, and its "_Off" variant plays between the two phases.
	/// </summary>
	IEnumerator _OutOfCave()
	{
		//洞窟用アニメーションを再生する
		explorer.transform.GetComponent<Animation>().Play(explorer.GetComponent<Animation>().clip.name);

		//洞窟用アニメーションが再生されるまでにラグがあるので位置調整を行うまで少し待つ
		yield return new WaitForSeconds(2f);

		var pos = GetPosition();
		SetPosition(pos + explorer.m_TruckParam.middlePoint);

		pos = GetPosition();
		PlayLoop(CharaAnime.TruckEnd);
		truck.PlayOutOfCaveAnimation();
		float timeCounter = 0.0f;
		float speed = truck.truckSpeed;

		// diff is the truck's displacement for this phase, applied to the character so both move
		// by the same amount.
		Vector3 diff = truck.middlePoint - truck.targetPoint;

		while(timeCounter < speed / 2)
		{
			timeCounter += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp(truck.targetPoint, truck.middlePoint, timeCounter / (speed / 2));
			SetPosition(Vector3.Lerp(pos, diff + pos, timeCounter / (speed / 2)));
			SetRotate(Mathf.LerpAngle(truck.charaMaxRotate, 0, (timeCounter / (speed / 2)) * truck.charaRotateCoefficient));
			yield return null;
		}

		// throwPoint is added to the position from before the first phase, not to where that phase
		// ended.
		SetPosition(pos + explorer.m_TruckParam.throwPoint);
		pos = GetPosition();

		//洞窟用アニメーションを解除する
		explorer.transform.GetComponent<Animation>().Play(explorer.GetComponent<Animation>().clip.name + "_Off");
		yield return null;

		diff = truck.startPoint - truck.middlePoint;

		// timeCounter carries over from the first loop, so this loop only covers the remaining
		// half of truckSpeed.
		while(timeCounter < speed)
		{
			timeCounter += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp(truck.middlePoint, truck.startPoint, timeCounter / speed);
			SetPosition(Vector3.Lerp(pos, diff + pos, (timeCounter / speed) * truck.charaRotateCoefficient));
			yield return null;
		}

		SetRotate(0.0f);
		PlayAnimeAsync(CharaAnime.TruckThrow, false);
		truck.PlayThrowSandbagAnimation();
		yield return null;

		if(explorer.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING)
		{
			// The manager's sandbag animation only plays while still exploring.
			explorer.PlaySandbagAnimation(true);
		}

		yield return null;
	}

	void PlayJumpWithScoopMotionAsync(Vector3 toPosition, float moveSpeed = 7.2f, float jumpHeight = 3.4f){
		var fromPosition = GetPosition();
		var mid = (fromPosition + toPosition) * 0.5f;
		// The control point sits jumpHeight above the higher end. From y 0 to y 2 with the default
		// 3.4, it is at y 5.4.
		mid.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;
		RunAsyncAndBlockedResume(_PlayJumpMotion(fromPosition, mid, toPosition, moveSpeed));
	}

	IEnumerator _PlayJumpMotion(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed){
		var path = new Bezier2(fromPosition, middlePosition, toPosition);
		
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.JumpWithScoop2, false);

		// Duration is curve length over moveSpeed, so a length of 7.2 at speed 7.2 takes 1 second.
		// a is progress from 0 to 1.
		float time = path.GetLength()/moveSpeed;
		float invTime = 1.0f/time;
		float t = 0;
		var shadowTransform = animeManager.shadow.transform;
		var sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		Vector3 beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + toPosition - fromPosition;
		const float r = 0.2f;
		while(t < time){
			float a = Mathf.Clamp01(t * invTime);
			bool active = false;
			// The shadow fades out over the first 20% of the jump, is hidden in between and fades
			// back in over the last 20%. At a 0.1 the alpha is 0.5, and at 0.9 it is 0.5 again. It
			// is only toggled if it was active when the jump began.
			if(a < r)
			{
				active = true;
				sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - a/r);
			}else if(a > 1.0f - r)
			{
				active = true;
				sprite.color = new Color(1.0f, 1.0f, 1.0f, (a  - 1.0f + r)/r);
			}
			else
			{
				active = false;
			}

			if(beginShadowActived && shadowActived != active)
			{
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}

			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, a);
			SetPosition(path.GetPointAtTime(a));
			t += Time.deltaTime;
			yield return null;
		}

		// Alpha, shadow and position are reset because the last frame can stop short of a = 1.
		sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		SetPosition(toPosition);
		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
	}
}
