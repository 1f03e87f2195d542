/*
 * Drives one seat of a rotating ride. UpdateTransform places the seat on a circle from the given
 * angle, bobs it through an anchor child along updownCurve, and swaps sprites, pole and strut to
 * the image def nearest the resulting angle. Assign and Release manage seats as bits in sitBits.
 * Enter and Leave keep a set of riders, so the layered objects are compressed in depth while that
 * set is empty. Until ResetSitParam runs, Limits and allSitBits are zero, so Full is true and
 * Assign refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Ride : MonoBehaviour, IRideSeat<NyankoRide.RoutineParam>
{
	#region INSPECTOR
	public float firstAngle;
	public exSprite[] sprites;
	public exSprite[] poleSprites;

	/// <summary>
	/// Seat position at angle zero, set in Awake: rideMoveRadius along x, turned by firstAngle
	/// about the up axis.
	/// </summary>
	Vector3 offset;
	#endregion

	#region PRIVATE
	Transform[] slideObjects;
	Vector3[] slideObjectPositions;
	Transform strutTransform;

	[SerializeField] float height = 0.3f;
	[SerializeField] float interval = 3.0f;
	[SerializeField] AnimationCurve updownCurve;
	Transform anchor;
	float time;
	/// <summary>
	/// Bit i set means seat i is taken; allSitBits has the low Limits bits set.
	/// </summary>
	int sitBits;
	int allSitBits;

	Vector2[] defaultScales;
	Vector2[] defaultPoleScales;
	#endregion

	#region PUBLIC

	[SerializeField] NyankoRide nyankoride;
	[SerializeField] List<Transform> layerObjects;
	[SerializeField] Transform strutObject;

	NyankoRide.ImageDef beforeDef;
	NyankoRide.ImageDef poleBeforeDef;
	#endregion
	#region IMPLEMENT
	/// <summary>
	/// Riders currently inside; Enter and Leave use it so only the first entry and the last exit
	/// change the slide state.
	/// </summary>
	HashSet<NyankoRide.RoutineParam> counter = new HashSet<NyankoRide.RoutineParam>();

	//---[BEGIN..]------------------------------->
	//新しい椅子で
	public int Limits { get; private set; }
	static List<int> tmp = new List<int>();

	public bool Assign (NyankoRide.RoutineParam param)
	{
		if (Full)
			return false;

		param.ride = this;

		tmp.Clear ();
		// Collects every free seat index; Full was checked first, so at least one index is free.
		for (int index = 0; index < Limits; index++) {
			if ((sitBits & 1 << index) != 0) {
				continue;
			}
			tmp.Add (index);
		}
		int sitIndex = tmp.RandomElement ();
		sitBits = sitBits | (1 << sitIndex);
		param.sitIndex = sitIndex;
		param.sitAngleOffset = 0;
		return true;
	}

	public void Release (NyankoRide.RoutineParam param)
	{
		sitBits = sitBits & ~(1 << param.sitIndex);
	}

	public bool Full {
		get { return sitBits == allSitBits;}
	}

	public bool Empty {
		get { return sitBits == 0; }
	}

	public bool HandshakeEnable { get; private set; }

	public void ResetSitParam ()
	{
		// Random.Range with int arguments excludes the maximum, so Limits is always 1 and
		// allSitBits is 1.
		Limits = UnityEngine.Random.Range (1, 2);
		sitBits = 0;
		allSitBits = (1 << Limits) - 1;

		// Speed is a random rideVelocity entry with a random sign; handshakes need a magnitude of
		// at most 30 and a true result from Util.Percent on handShakePersent1.
		velocity = nyankoride.rideVelocity.RandomElement () * Util.SelectRandom (1, -1);
		HandshakeEnable = Mathf.Abs (velocity) <= 30 && Util.Percent (nyankoride.handShakePersent1);

	}

	//<---[..END]-------------------------------<<

	void Awake ()
	{
		anchor = transform.FindChild ("anchor");
		defaultScales = sprites.Select (sprite => sprite.scale).ToArray ();
		defaultPoleScales = poleSprites.Select (sprite => sprite.scale).ToArray ();
		offset = Quaternion.AngleAxis (firstAngle, Vector3.up) * new Vector3 (nyankoride.rideMoveRadius, 0, 0);
		// Random start phase within one full up-and-down cycle of length interval * 2.
		time = UnityEngine.Random.Range (-0.0f, interval * 2);
		slideObjects = layerObjects.ToArray ();
		slideObjectPositions = slideObjects.Select (trans => trans.localPosition).ToArray ();
		strutTransform = strutObject;
	}

	void _Slide (bool enable)
	{
		// When enabled, each stored local position keeps x and y but has z multiplied by 0.2, e.g.
		// z 1.0 becomes 0.2.
		Vector3 scale = enable == false ? Vector3.one : new Vector3 (1, 1, 0.2f);
		for (int index = 0; index < slideObjects.Length; index++) {

			slideObjects [index].localPosition = Vector3.Scale (slideObjectPositions [index], scale);
		}
	}

	public void StartWork ()
	{
		_Slide (false);
		if (sitBits == 0) {
			velocity = 30;
		}
	}

	public void StopWork ()
	{
		if (counter.Count == 0) {
			_Slide (true);
		}
	}

	public void Enter (NyankoRide.RoutineParam param)
	{
		if (counter.Add (param) == false || counter.Count > 1) {
			return;
		}
		_Slide (false);
	}

	public void Leave (NyankoRide.RoutineParam param)
	{
		if (counter.Remove (param) == false || counter.Count != 0)
			return;
		_Slide (true);
	}

	void Start ()
	{
		_SetImage (0);
		_SetStrut (0);
		_SetPole (0);
		_UpdateUpDownMotion (true);
		_Slide (true);
		rideAngle = firstAngle;
	}

	[SerializeField] public float velocity = 60;

	NyankoRide.ImageDef _GetImageDef (float angle)
	{
		var defs = nyankoride.defs;
		int index = 0;
		// Expects defs in ascending angle order. Below the first def the first is used and above
		// the last the last is used; otherwise the nearer bracketing def wins, with ties going to
		// the lower one. For example, with defs at 0 and 90, angle 50 picks 90 because 0 + 90 <
		// 100.
		if (angle < defs [0].angle) {
		} else if (defs [defs.Length - 1].angle < angle) {
			index = defs.Length - 1;
		} else {
			for (int n = 1; n < defs.Length; n++) {
				float x0 = defs [n - 1].angle;
				float x1 = defs [n].angle;
				if (angle < x0 || x1 < angle)
					continue;
				if (x0 + x1 < angle + angle) {
					index = n;
				} else {
					index = n - 1;
				}
				break;
			}
		}
		return defs [index];
	}

	public Vector3 GetrideCenter ()
	{
		return transform.localPosition + nyankoride.rideCenterOffset + nyankoride.transform.localPosition;
	}

	float rideAngle;

	public class CharaInfo
	{
		public Vector3 position;
		public CharaAnime anime;
		public bool turn;
		public bool front;
	}

	public CharaInfo GetCharaInfo (NyankoRide.RoutineParam param)
		{
			var info = new CharaInfo ();
			var angle = rideAngle;
			var def = _GetImageDef (angle);


			// The sit offset is rotated by the view rotation and the current seat angle, then
			// scaled and shifted by the seat, the ride, the def offset and the bobbing anchor.
			Quaternion charaRotate = nyankoride.eyeRotate * Quaternion.AngleAxis (angle, Vector3.up);

			Vector3 charaPosition =
			Vector3.Scale (charaRotate * nyankoride.charaSitOffset, nyankoride.charaPositionScale) +
			transform.localPosition +
			nyankoride.charaPositonOffset + nyankoride.transform.localPosition +
			def.charaOffset +
			anchor.localPosition;
		
		info.anime = def.charaAnime;
		info.position = charaPosition;
		info.turn = def.left;
		info.front = def.front;
		return info;
	}



	Quaternion rotate = Quaternion.identity;

	public Vector3 GetSitPoint (NyankoRide.RoutineParam param)
	{

		// Built from the circle rotation stored by the last UpdateTransform plus the sit offset at
		// rideAngle, then scaled by ridePositionScale about rotateCenter.
		var a = rotate * offset;

		//・椅子の回転軸
		var c0 = nyankoride.eyeRotate * Quaternion.AngleAxis ((rideAngle + param.sitAngleOffset) % 360, Vector3.up);

		//・猫のオフセット回転して
		var c1 = c0 * nyankoride.charaSitOffset;
		//・パラメーターのスケール掛けて
		//・パラメーターのオフセット足して



		return Vector3.Scale (c1 + a, nyankoride.ridePositionScale) + nyankoride.rotateCenter;
	}


	//---[BEGIN..]-------------------------
	public void UpdateTransform (float angle)
	{
		rotate = nyankoride.eyeRotate * Quaternion.AngleAxis (angle, Vector3.up);
		transform.localPosition =
			Vector3.Scale (rotate * offset, nyankoride.ridePositionScale) +
			nyankoride.rotateCenter + nyankoride.rideOffset;
		_UpdateUpDownMotion ();
		// rideAngle includes firstAngle and wraps at 360, e.g. angle 300 with firstAngle 90 gives
		// 30; the strut, image and pole are chosen from it.
		rideAngle = (angle + firstAngle) % 360;
		_SetStrut (rideAngle);
		_SetImage (rideAngle);
		_SetPole (rideAngle);
	}

	void _UpdateUpDownMotion (bool force = false)
	{
		if (force == false && nyankoride.VelocityPersent <= 0)
			return;
		// time wraps over one full cycle, and PingPong folds it so x rises from 0 to 1 over
		// interval seconds and falls back. x is then scaled by the last key's time so the whole
		// curve is used.
		time = (time + Time.deltaTime * nyankoride.VelocityPersent) % (interval * 2);
		var x = Mathf.Clamp01 (Mathf.PingPong (time, interval) / interval);
		var i = updownCurve [updownCurve.length - 1].time;
		anchor.localPosition = new Vector3 (0, updownCurve.Evaluate (x * i) * height);
	}
	//<---[..END]-------------------------------<<


	void _SetStrut (float angle)
	{
		var instance = _GetImageDef (angle);
		strutTransform.GetComponent<exSprite> ().scale = instance.strutScale;
		strutTransform.localPosition = instance.strutPosition;
	
		// Each quarter turn maps the angle linearly to a z rotation, e.g. angle 45 gives -75 -
		// 47.5 = -122.5 degrees.
		if (0 <= angle && angle < 90) {
			strutTransform.localEulerAngles = new Vector3 (0, 0, -75 - (angle / 90 * 95));
		} else
		if (90 <= angle && angle < 180) {
			strutTransform.localEulerAngles = new Vector3 (0, 0, 180 - ((angle - 90) / 90 * 105));
		} else
		if (180 <= angle && angle < 270) {
			strutTransform.localEulerAngles = new Vector3 (0, 0, 75 - ((angle - 180) / 90 * 75));
		} else {
			strutTransform.localEulerAngles = new Vector3 (0, 0, -(((angle - 270) / 90 * 75)));
		}
	}

	void _SetPole (float angle)
	{
		if (poleSprites == null)
			return;
		var instance = _GetImageDef (angle);
		// The pole is rebuilt only when the def changes; hiding any pole sprite clears
		// poleBeforeDef, so the next call rebuilds again.
		if (poleBeforeDef == instance)
			return;
		poleBeforeDef = instance;
		Vector2 a = instance.poleTuned
			? new Vector2 (-1, 1)
			: new Vector2 (1, 1);
		for (int index = 0; index < poleSprites.Length; index++) {
			exSprite poleSprite = poleSprites [index];
			if (string.IsNullOrEmpty (instance.poleImageName [index])) {
				poleSprite.GetComponent<Renderer> ().enabled = false;
				poleBeforeDef = null;
				continue;
			}
			poleSprite.GetComponent<Renderer> ().enabled = true;
			poleSprite.scale = Vector2.Scale (a, defaultPoleScales [index]);
			poleSprite.transform.localPosition = instance.polePosition [index];
			poleSprite.CancelLoad ();
			poleSprite.SetSpriteFromName (instance.poleImageName [index], ItemMaterialType.Default);
			poleSprite.LoadDynamicSprite ();
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (poleSprite);
		}
	}


	void _SetImage (float angle)
	{
		var instance = _GetImageDef (angle);
		if (beforeDef == instance)
			return;
		beforeDef = instance;

		Vector2 scale = instance.turned
			? new Vector2 (-1, 1)
			: new Vector2 (1, 1);

		for (int index = 0; index < sprites.Length; index++) {
			exSprite sprite = sprites [index];
			if (string.IsNullOrEmpty (instance.imageName [index])) {
				sprite.GetComponent<Renderer> ().enabled = false;
				// A missing image name hides that sprite and forgets the cached def, so the same
				// def is applied again on the next call.
				beforeDef = null;
				continue;
			}
			sprite.GetComponent<Renderer> ().enabled = true;
			sprite.scale = Vector2.Scale (scale, defaultScales [index]);
			sprite.transform.localPosition = instance.position [index];
			sprite.CancelLoad ();
			sprite.SetSpriteFromName (instance.imageName [index], ItemMaterialType.Default);
			sprite.LoadDynamicSprite ();
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (sprite);
		}
	}
	#endregion

}
