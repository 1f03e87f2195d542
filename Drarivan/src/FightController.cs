/*
 * Runs the reel-in minigame once a fish is hooked. Setup stores the fish, cat, rod and UI pieces,
 * switches the music, routes taps to _Tap through the ButtonManager, then starts _Routine.
 * _Routine prepares the path, gauge and camera; each frame while fighting it moves the camera and
 * calls _UpdateMeter. _UpdateMeter changes totalRate by fishRate plus the tap gain that _Tap sets.
 * Crossing WIN_RATE or LOSE_RATE clears fighting through SetWin or SetLose, which ends the loop so
 * the routine tears down the gauge, collider and circle. Star and cross effects chain through
 * iTween callbacks sent by method name back to this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightController : MonoBehaviour {
	[SerializeField]
	float cameraSizeParam = 0.2f;
	/// <summary>
	/// The fight ends when totalRate goes above 0.95 (win) or below 0.05 (lose); each fight starts
	/// at 0.5.
	/// </summary>
	const float WIN_RATE = 0.95f;
	const float LOSE_RATE = 0.05f;
	/// <summary>
	/// Seconds, about a sixth, over which one tap's playerRate is fed into the gauge by
	/// _UpdateMeter.
	/// </summary>
	const float addCountTimer = 0.166667f;
	Fish targetFish;
	Character cat;
	CharacterState_Fishing2 fishingCat;
	FishingRod fishingRod;
	ButtonManager fishingCollider;
	FishingCircleController fishingCircle;
	FishingRodParam.Param rodParam;

	FishPath[] fishPaths;
	Transform CircleBox;
	Vector3[] selectPaths;
	GameObject hitPointer;
	[SerializeField]
	Color hitPointerColor;
	Transform cameraSuport;
	[SerializeField]
	Vector3[] circleEffectScales;
	public bool fighting;
	bool win;
	bool touchWaitFlag;

	exSpriteBorder fishingMeter;
	Transform fishingIcon;

	/// <summary>
	/// Gauge fill from 0 to 1, drawn as the meter's x scale.
	/// </summary>
	float totalRate = 0.5f;
	/// <summary>
	/// Gauge change from the latest tap, spread across addCountTimer and zeroed once that window is
	/// spent.
	/// </summary>
	float playerRate;
	/// <summary>
	/// Per-second gauge change applied every frame; replaced in _SetPath.
	/// </summary>
	float fishRate = -0.001f;
	/// <summary>
	/// Seconds of the current tap window still to be applied.
	/// </summary>
	float addCounter;
	/// <summary>
	/// Colour band last shown by SetGaugeColor; 1 is the yellow band that the starting 0.5 falls
	/// in.
	/// </summary>
	int lastParam = 1;
	/// <summary>
	/// The gauge is looked up under the object named UI, so that object must exist when this runs.
	/// </summary>
	void Start () {
		fishPaths = GetComponentsInChildren<FishPath>(false);
		CircleBox = transform.Find("CircleBox");
		fishingMeter = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishGauge/MeterInner").GetComponent<exSpriteBorder>();
		fishingIcon = fishingMeter.transform.Find("FishIcon");
		cameraSuport = transform.Find("CameraSuport");
	}

	/// <summary>
	/// Every reference stored here is used by the routine and the tap handlers, so this must be
	/// called before any of them run.
	/// </summary>
	public void Setup(Fish fish_,Character cat_,CharacterState_Fishing2 fishingCat_,ButtonManager fishingCollider_,FishingCircleController fishingCircle_,FishingRod fishingRod_){
		fighting = true;
		cat = cat_;
		targetFish = fish_;
		fishingCat = fishingCat_;
		fishingCollider = fishingCollider_;
		fishingCircle = fishingCircle_;
		hitPointer = transform.Find("Point").gameObject;
		fishingRod = fishingRod_;
		rodParam = fishingRod.param;

		// Fades the current music out in 0.1 s, then stops sound effects and fades in the fight
		// track.
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(0.10f, delegate() {
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(0.1f, BGMClips.BGM_FishFight_DL, null);
		});
		fishingCircle.ResetCircleParam();
		_SetCollider();
		// Cancels any earlier fight routine and pending waits on this component before the new
		// routine starts.
		StopAllCoroutines();
		StartCoroutine(_Routine());

	}
	void _StartFishBehave(){
		targetFish.Cat = cat;
		targetFish.Behave(fishingCircle,fishingRod);
	}

	void _SetPath(){
		// Random.Range with ints excludes the upper bound, so every index is valid; an empty array
		// would throw.
		FishPath fp = fishPaths[UnityEngine.Random.Range(0,fishPaths.Length)];
		Vector3[] points = fp.GetPath();
		selectPaths = points;
		UIController.OpenFishingFightGauge();
		transform.Find("FishingCircle").gameObject.SetActive(true);
		fishingMeter.scale = new Vector2(0.5f, 1f);
		fishingIcon.localPosition = new Vector3(500,-3,-3);
		totalRate = 0.5f;
		playerRate = 0;
		addCounter = 0;
		// The drain is the fish's GaugeDec plus the rod's, replaced by LimitGaugeDec when that is
		// smaller than the sum.
		fishRate = Mathf.Min(targetFish.m_FishInfo.GaugeDec + rodParam.GaugeDec,FishingController.sInstance.LimitGaugeDec);
	}
	/// <summary>
	/// Centres the camera on the box spanning a one-unit cube one unit above the cat and the
	/// CameraSuport child, passing -1 instead of the size that _SetCamera computes.
	/// </summary>
	void _UpdateCameraPosition(){
		Camera cam = GameCamera.Get();
		Vector3 catT = cat.transform.position + Vector3.up;
		Bounds catB = new Bounds(catT,Vector3.one);
		catB.Encapsulate(cameraSuport.transform.position);
		Vector3 size = catB.size;
		GameCamera.Move(catB.center,-1,null);
	}

	/// <summary>
	/// _SetPath must run before _SetCamera, because the camera frames selectPaths.
	/// </summary>
	IEnumerator _Routine(){
		float alpha = 1;
		fishingCat.StartFight();
		_SetPath();
		_SetCamera();
		_StartFishBehave();
		_SetCircleTransparent(transform.Find("FishingCircle"),alpha);
		_SetCircleEffect(true);
		// Removes hit effects left over from an earlier fight.
		foreach(Transform hit in transform.FindChild("HitEffectBox")){
			Destroy(hit.gameObject);
		}
		// SetWin or SetLose ends this loop; the flag is checked again after each frame's yield.
		while(fighting){
			_UpdateCameraPosition();
			_UpdateMeter();
			fishingCircle.PlayDefaultAnimation();
			yield return null;
		}
		foreach(Transform hit in transform.FindChild("HitEffectBox")){
			Destroy(hit.gameObject);
		}
		UIController.CloseFishingFightGauge();
		// Unhooks _Tap so taps during the fade-out do nothing.
		_ResetCollider();
		_ResetCircleBox();
		yield return new WaitForSeconds(1); 
		_SetCircleEffect(false);
		// Alpha drops from 1 by 0.05 each frame, about 20 frames, before the circle is hidden.
		while(alpha>0){
			_SetCircleTransparent(transform.Find("FishingCircle"),alpha);
			alpha-=0.05f;
			yield return null;
		}
		transform.Find("FishingCircle").gameObject.SetActive(false);
	}
	/// <summary>
	/// Sets alpha on every exSprite below parent, depth first; the sprite on parent itself is left
	/// unchanged.
	/// </summary>
	void _SetCircleTransparent(Transform parent,float alpha){
		foreach(Transform child in parent){
			exSprite sp = child.GetComponent<exSprite>();
			if(sp!=null){
				sp.color = new Color(sp.color.r,sp.color.g,sp.color.b,alpha);
			}
			_SetCircleTransparent(child,alpha);
		}
	}

	/// <summary>
	/// Children of Circle_0 must be named effect_N, where N indexes circleEffectScales; any other
	/// name makes int.Parse throw. At the start each child grows from zero to its scale in 0.5 s;
	/// at the end it shrinks back to zero.
	/// </summary>
	void _SetCircleEffect(bool isStart){
		Transform effectBox = transform.FindChild("FishingCircle/CircleList/Circle_0");
		foreach(Transform effect in effectBox){
			int effectIndex = int.Parse(effect.name.Replace("effect_",string.Empty));
			effect.transform.localScale = isStart?Vector3.zero:circleEffectScales[effectIndex];
			iTween.ScaleTo(effect.gameObject,iTween.Hash(
				"scale",isStart?circleEffectScales[effectIndex]:Vector3.zero,
				"time",0.5f,
				"easetype","easeOutBack"
				));
		}
	}
	public bool IsFighting(){
		return fighting;
	}
	public bool IsWin(){
		return win;
	}
	/// <summary>
	/// Clearing fighting is what stops _Routine's loop; win keeps the result for IsWin.
	/// </summary>
	public void SetWin(){
		this.win = true;
		this.fighting = false;
	}
	public void SetLose(){
		this.win = false;
		this.fighting = false;
	}

	/// <summary>
	/// Called by name from the ButtonManager set up in _SetCollider. A second tap within 0.5 s,
	/// timed by TouchWaiter, is ignored.
	/// </summary>
	void _Tap(){
		if(touchWaitFlag){
			return ;
		}
		touchWaitFlag = true;
		StartCoroutine(TouchWaiter());

		bool isHit = false;
		Color hitColor = hitPointerColor;
		FishingCircleController fcc = transform.Find("FishingCircle").GetComponent<FishingCircleController>();
		if(fcc!=null){
			// The star count for the fish's place in the circle picks the gain: 0 uses TapBad and
			// counts a miss, 1 TapC, 2 TapB, 3 or more TapA, each summed from fish and rod.
			int hitStarCount = fcc.GetStarCount(targetFish.transform);
			isHit = true;
			_SetHitSound(hitStarCount);
			fishingCircle.HitAnimation(hitStarCount);

			// Opens a fresh window, so _UpdateMeter feeds playerRate in over the next
			// addCountTimer seconds.
			addCounter = addCountTimer;

			switch(hitStarCount){
			case 0:
				playerRate = targetFish.m_FishInfo.TapBad + rodParam.TapBad;
				targetFish.m_MissCount++;
				break;
			case 1:
				playerRate = targetFish.m_FishInfo.TapC + rodParam.TapC;
				break;
			case 2:
				playerRate = targetFish.m_FishInfo.TapB + rodParam.TapB;
				break;
			default:
				playerRate = targetFish.m_FishInfo.TapA + rodParam.TapA;
				break;
			}
			// Skips the star effect when this tap should end the fight. For example, with
			// totalRate 0.8, playerRate 0.2 and fishRate -0.06, the sum is 0.8 + 0.2 - 0.01 =
			// 0.99, which is not below 0.95, so no effect is made.
			if(totalRate + playerRate +  fishRate * addCountTimer < WIN_RATE){
				_CreateHitEffect(hitStarCount);
			}
			if(hitStarCount > 0){
				fishingCat.PullFishingRod();
			}
		}
		// The pointer always gets hitPointerColor.
		_SetHitPointer(isHit,hitColor);
	}

	IEnumerator TouchWaiter(){
		yield return new WaitForSeconds(0.5f);
		touchWaitFlag = false;
	}
	/// <summary>
	/// While a tap window is open, rate is the share of it that this frame used. With deltaTime
	/// 0.05 and a full 0.166667 window, rate is 0.3; the shares over the window sum to 1, so the
	/// whole playerRate is added once. fishRate is applied per second.
	/// </summary>
	void _UpdateMeter(){
		float deltaTime = Time.deltaTime;
		float rate = 0;
		if(addCounter <= 0){
			playerRate = 0;
		}else{
			float remaining =  Mathf.Max(0,addCounter - deltaTime);
			rate = (addCounter - remaining) / addCountTimer;
			addCounter = remaining;
		}
		// Once totalRate reaches 0 it stays pinned at 0, and the lose check below still fires.
		if(totalRate > 0){
			totalRate += fishRate * deltaTime + playerRate * rate;
		}else{
			totalRate = 0;
		}

		// Meter width and icon x both follow totalRate, with the icon spanning 0 to 500.
		fishingMeter.GetComponent<exSpriteBorder>().scale = new Vector2(totalRate, 1f);
		fishingIcon.localPosition = new Vector3(totalRate * 500,-3,-3);
		SetGaugeColor(totalRate);

		// On a win the music fades out over 1 s and the fishing track fades in over 3 s; on a loss
		// it comes back in 0.1 s.
		if(totalRate > WIN_RATE ){
			SetWin();
			EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1, delegate() {
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(3f, BGMClips.BGM_Fishing_DL, null);
			});
		}else if(totalRate < LOSE_RATE){
			SetLose();
			EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1, delegate() {
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(0.1f, BGMClips.BGM_Fishing_DL, null);
			});

		}
	}

	/// <summary>
	/// Bands are 0.3 wide: 0.25 gives 0 (red), 0.45 gives 1 (yellow), and 0.65 or more gives 2 or
	/// higher (green). A 0.5 s colour tween, applied through _ChangeColor, runs only when the band
	/// changes.
	/// </summary>
	void SetGaugeColor(float rate){
		int param = (int)(rate / 0.3f);
		if(lastParam == param) return ;
		Color beforColor = lastParam >= 2?Color.green:(lastParam >= 1?Color.yellow:Color.red);
		Color afterColor = param >= 2?Color.green:(param >= 1?Color.yellow:Color.red);
		iTween.ValueTo(fishingMeter.gameObject,iTween.Hash(
			"from",beforColor,
			"to",afterColor,
			"onupdatetarget",gameObject,
			"onupdate","_ChangeColor",
			"time",0.5f
			));
		lastParam = param;
	}
	/// <summary>
	/// Called by name from the iTween ValueTo in SetGaugeColor.
	/// </summary>
	void _ChangeColor(Color color){
		fishingMeter.GetComponent<exSpriteBorder>().color = color;
	}

	/// <summary>
	/// Routes the button's taps to _Tap on this object by method name.
	/// </summary>
	void _SetCollider(){
		fishingCollider.gameObject.SetActive(true);
		fishingCollider.CallBackClass = this.gameObject;
		fishingCollider.MethodToInvoke = "_Tap";
	}
	void _ResetCollider(){
		fishingCollider.CallBackClass = null;
		fishingCollider.MethodToInvoke = null;
		fishingCollider.gameObject.SetActive(false);
	}
	void _ResetCircleBox(){
		foreach(Transform circle in CircleBox){
			Destroy(circle.gameObject);
		}
	}

	/// <summary>
	/// Starts from a one-unit box near the cat and widens it to every path point. The width is
	/// turned into an equivalent height by the screen aspect, and the larger value is scaled by
	/// cameraSizeParam. For a 10 by 4 box on a 1920 by 1080 screen, max(4, 5.625) × 0.2 gives
	/// 1.125.
	/// </summary>
	void _SetCamera(){
		Bounds b = new Bounds(cat.transform.position + Vector3.one * 2, Vector3.one);
		foreach(Vector3 pos in selectPaths){
			b.Encapsulate(pos);
		}
		Camera cam = GameCamera.Get();
		Vector3 size = b.size;
		float len = Mathf.Max(size.y,size.x * (float)cam.pixelHeight / (float)cam.pixelWidth);
		GameCamera.Move(b.center,len * cameraSizeParam, null);
	}

	/// <summary>
	/// Places the pointer one unit in front of the fish head in z and rewinds PointerAnimation to
	/// its start before showing it.
	/// </summary>
	void _SetHitPointer(bool isHitCircle,Color hitColor){
		if(hitPointer != null){
			hitPointer.GetComponent<exSprite>().color = hitColor;
			hitPointer.transform.position = targetFish.GetHeadTransform().position + new Vector3(0,0,-1);
			hitPointer.transform.GetComponent<Animation>()["PointerAnimation"].time = 0;

			hitPointer.SetActive(true);
		}

	}

	/// <summary>
	/// A count of 4 plays the circle particles and sends one big star 3 units up. Counts of 3, 2
	/// and 1 spread that many small stars above a point one unit over the head. Any other count
	/// spawns a Batsu. Each effect starts at headPos under HitEffectBox and moves to its end
	/// position.
	/// </summary>
	void _CreateHitEffect(int hitCount){
		GameObject template = null;
		List<GameObject> objList = new List<GameObject>();
		List<Vector3> endPosList = new List<Vector3>();
		Vector3 headPos = targetFish.GetHeadTransform().position + new Vector3(0,0,-1);
		Vector3[] poses = null;
		float deg = 361;
		switch(hitCount){
		case 4:
			ParticleSystem particle =  transform.Find("FishingCircle/Particle").GetComponent<ParticleSystem>();
			particle.Play();
			template = transform.FindChild("HitEffectObjects/StarBig").gameObject;
			objList.Add(Instantiate(template));
			endPosList.Add(headPos + new Vector3(0,3,0));
			break;
		case 3:
			headPos += new Vector3(0,1,0);
			template = transform.FindChild("HitEffectObjects/StarSmall").gameObject;
			poses = new Vector3[3]{
				new Vector3(-1,1,0),	new Vector3(0,1.2f,0), new Vector3(1,1,0)
			};
			for(int i=0;i<poses.Length;i++){
				objList.Add(Instantiate(template));
				endPosList.Add(headPos + poses[i]);
			}
			break;
		case 2:
			headPos += new Vector3(0,1,0);
			template = transform.FindChild("HitEffectObjects/StarSmall").gameObject;
			poses = new Vector3[2]{
				new Vector3(-0.7f,1,0),	 new Vector3(0.7f,1,0)
			};
			for(int i=0;i<poses.Length;i++){
				objList.Add(Instantiate(template));
				endPosList.Add(headPos + poses[i]);
			}
			
			break;
		case 1:
			headPos += new Vector3(0,1,0);
			template = transform.FindChild("HitEffectObjects/StarSmall").gameObject;
			objList.Add(Instantiate(template));
			endPosList.Add(headPos + new Vector3(0,1,0));
			break;
		default:
			deg = 360;
			headPos += new Vector3(0,1,0);
			template = transform.FindChild("HitEffectObjects/Batsu").gameObject;
			objList.Add(Instantiate(template));
			endPosList.Add(headPos + new Vector3(0,1,0));
			break;
		}
		for(int i=0;i<objList.Count;i++){
			objList[i].transform.position = headPos;
			objList[i].SetParent(transform.FindChild("HitEffectBox"));
			_SetMoveAnimation(objList[i],endPosList[i],deg);
		}
	}
	/// <summary>
	/// Moves obj over 0.3 s and spins it to deg on z. If obj has a FishingStarAnimation below it,
	/// the last one found goes to _SetUIStar when the spin ends; otherwise _FadeOutStar shrinks and
	/// destroys obj.
	/// </summary>
	void _SetMoveAnimation(GameObject obj,Vector3 endPos,float deg,float delay = 0){
		iTween.MoveTo(obj,iTween.Hash(
			"position",endPos,
			"time",0.3f,
			"delay",delay,
			"easetype","easeOutElastic"
			));
		GameObject uiStar = null;
		foreach(FishingStarAnimation fsa in obj.GetComponentsInChildren<FishingStarAnimation>(true)){
			uiStar = fsa.gameObject;
		}
		if(uiStar != null){
			iTween.RotateTo(obj,iTween.Hash(
				"z",deg,
				"time",0.3f,
				"delay",delay,
				"easetype","easeOutBack",
				"oncomplete","_SetUIStar",
				"oncompletetarget",gameObject,
				"oncompleteparams",uiStar
				));
		}else{
			iTween.RotateTo(obj,iTween.Hash(
				"z",deg,
				"time",0.3f,
				"delay",delay,
				"easetype","easeOutBack",
				"oncomplete","_FadeOutStar",
				"oncompletetarget",gameObject,
				"oncompleteparams",obj
				));
		}
	}
	void _SetUIStar(GameObject obj){
		StartCoroutine(_SetUIStarWait(obj));
	}
	/// <summary>
	/// The null check covers a star destroyed during the wait, such as by the HitEffectBox clearing
	/// in _Routine.
	/// </summary>
	IEnumerator _SetUIStarWait(GameObject obj){
		yield return new WaitForSeconds(0.3f);
		if(obj != null){
			obj.GetComponent<FishingStarAnimation>().SetUp();
		}
	}
	/// <summary>
	/// After a 0.5 s delay the star shrinks to zero over 0.5 s, then _DestroyStar removes it.
	/// </summary>
	void _FadeOutStar(GameObject obj){
		iTween.ScaleTo(obj,iTween.Hash(
			"scale",Vector3.zero,
			"time",0.5f,
			"delay",0.5f,
			"easetype","easeOutElastic",
			"oncomplete","_DestroyStar",
			"oncompletetarget",gameObject,
			"oncompleteparams",obj
			));
	}
	void _DestroyStar(GameObject obj){
		GameObject.Destroy(obj);
	}
	/// <summary>
	/// A count of 4 also plays CoinEnter alongside FishRating1; counts of 1 to 3 play FishRating4;
	/// any other count plays FishRating5.
	/// </summary>
	void _SetHitSound(int hitCount){
		SoundManager.SE seType = SoundManager.SE.FishRating1;
		switch(hitCount){
		case 4:
			seType = SoundManager.SE.FishRating1;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CoinEnter, -1);
			break;
		case 3:
			seType = SoundManager.SE.FishRating4;
			break;
		case 2:
			seType = SoundManager.SE.FishRating4;
			break;
		case 1:
			seType = SoundManager.SE.FishRating4;
			break;
		default:
			seType = SoundManager.SE.FishRating5;
			break;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(seType, -1);
	}
}
