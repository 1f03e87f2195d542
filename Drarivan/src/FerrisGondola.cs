/*
 * Tracks one gondola of the Ferris wheel: its seats, its riders and how many laps it has made.
 * Seats are bits in useSeat, one for each entry of the parent Ferris's pointsOnGondora;
 * AcquireSeat claims a random free seat, and ReleaseSeat or GetOff clears it. Update counts one
 * lap each time Ferris.EnabledGetOff turns true for this gondola, and allows getting off once laps
 * reach the count set by SetGetOffLaps; GetOn resets the count. Ferris polls IsEmpty, OnChara and
 * ExistGladChara to schedule boarding and to drive its own flags.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ゴンドラ
/// </summary>
public class FerrisGondola : MonoBehaviour
{

	public class Seat
	{
		public Vector3				offset;
		public int					index;
		public bool					front;
		public bool					left;
	}

	private Ferris					ferris;
	[SerializeField]
	private float					angle;
	/// <summary>
	/// Bit i set means seat i of Ferris.pointsOnGondora is occupied.
	/// </summary>
	private int						useSeat;
	private List<CharacterState_Decoparts_Ferris>	charas
		= new List<CharacterState_Decoparts_Ferris>();
	private bool					enableGetOff;
	[SerializeField]
	private int						getOffLaps = 1;
	private int						laps;
	private bool					beforeGetOff;

	//---------------------------------

	/// <summary>
	/// 乗車中のキャラがいるか
	/// </summary>
	public bool OnChara {
		get {
			return 0 < charas.Count;
		}
	}

	//---------------------------------

	void Awake ()
	{
		// The parent transform must carry the Ferris component that supplies the seat and exit
		// data.
		ferris = transform.parent.GetComponent<Ferris> ();
	}

	public void SetSpriteScale(Vector2 scale)
	{
		foreach (var sprite in GetComponentsInChildren<exSprite>(true))
		{
			sprite.scale = scale;
		}
	}

	/// <summary>
	/// ゴンドラが1周で何度回転しているかを設定
	/// </summary>
	public float Angle {
		get {
			return angle;
		}
		set {
			// For example, 370 is stored as 10.
			angle = value % 360f;
		}
	}

	/// <summary>
	/// キャラクターの待機ポジションを獲得
	/// </summary>
	/// <returns></returns>
	public Seat AcquireSeat ()
	{
		var sitsOnGondola = ferris.pointsOnGondora;
		// Collects the indexes of free seats; for example, with three seats and useSeat = 0b011,
		// only seat 2 is collected and chosen.
		var index = new int[sitsOnGondola.Length];
		var used = 0;
		for (int i = 0; i < sitsOnGondola.Length; i++) {
			if (((useSeat >> i) & 1) == 0) {
				index [used++] = i;
			}
		}
		if (used <= 0) {
			return null;
		}
		var select = index [Random.Range (0, used)];
		useSeat |= 1 << (select & 31);
		var seat = new Seat ();
		seat.offset = ferris.RevisionTurn (sitsOnGondola [select]);
		seat.index = select;
		seat.front = Character.IsFront (ferris.sitDirection [select]);
		// The XOR flips the left flag when the Ferris is turned.
		seat.left = Character.IsLeft (ferris.sitDirection [select]) ^ ferris.IsTurned ();
		return seat;
	}

	/// <summary>
	/// キャラクターの位置情報を開放
	/// </summary>
	/// <param name="seat"></param>
	public void ReleaseSeat (Seat seat)
	{
		useSeat &= ~(1 << (seat.index & 31));
	}

	/// <summary>
	/// 乗車
	/// </summary>
	/// <param name="chara"></param>
	public void GetOn (CharacterState_Decoparts_Ferris chara)
	{
		// Every boarding resets the lap count for the whole gondola.
		laps = 0;
		charas.Add (chara);
	}

	/// <summary>
	/// 降車
	/// </summary>
	/// <param name="chara"></param>
	public void GetOff (CharacterState_Decoparts_Ferris chara, Seat seat)
	{
		// The seat is freed only if the character was actually aboard.
		if (charas.Remove (chara) && seat != null)
		{
			ReleaseSeat (seat);
		}
	}

	/// <summary>
	/// 少なくとも１人のキャラクターが乗っている
	/// </summary>
	public bool ExistGladChara { get; private set; }
	void Update ()
	{
		var enableGetOff = ferris.EnabledGetOff (this);
		// This is a rising-edge test, so a lap is counted once per entry into the alighting
		// window, not once per frame inside it.
		if (enableGetOff && !beforeGetOff)
		{
			laps++;
		}
		beforeGetOff = enableGetOff;
		// For example, with getOffLaps of 2, the first pass through the window gives laps = 1 and
		// getting off stays disabled; the second pass gives 2 and enables it.
		this.enableGetOff = enableGetOff && !(laps < getOffLaps);
		var existGlad = false;
		foreach (var chara in charas)
		{
			existGlad |= chara.IsGlad;
			if (existGlad)
			{
				break;
			}
		}
		ExistGladChara = existGlad;
	}

	/// <summary>
	/// 降りることを許可されているか
	/// </summary>
	/// <returns></returns>
	public bool EnabledGetOff()
	{
		return enableGetOff;
	}

	public void SetGetOffLaps(int getOfflaps)
	{
		// The lap count is clamped to at least one.
		getOffLaps = Mathf.Max(1, getOfflaps);
	}

	public bool IsEmpty()
	{
		return charas.Count == 0;
	}
}
