/*
 * Models one spinning cup of a CoffeeCup ride. ResetSitParam rolls the seat count, seat spacing
 * and spin speed; Assign and Release hand out seats through the sitBits mask; and Update advances
 * cupAngle each frame. UpdateTransform places the cup on its orbit from an angle the caller
 * supplies, while GetSitPoint and GetCharaInfo turn a rider's seat offset plus cupAngle into a
 * position and pose. Enter and Leave track riders in counter and flatten or restore six child
 * objects when the first rider arrives or the last one leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Cup : MonoBehaviour, IRideSeat<CoffeeCup.RoutineParam>
{
  public float firstAngle;
  /// <summary>
  /// The cup's resting offset from the ride centre: the ride radius along x, turned by firstAngle
  /// about the y axis.
  /// </summary>
  private Vector3 offset;

  public exSprite[] sprites;

  /* 椅子の初期化 */
  private Transform[] slideObjects;
  private Vector3[] slideObjectPositions;
  /// <summary>
  /// Bit i set means seat i is taken. allSitBits has one bit per seat, so 3 seats give 0b111.
  /// </summary>
  private int sitBits;
  private int allSitBits;
  private float sitAngleOffset;
  private float sitAngleInc;
  private Vector2[] defaultScales;

  /// <summary>
  /// Riders that have called Enter and not yet Leave; its size drives the slide state.
  /// </summary>
  private HashSet<CoffeeCup.RoutineParam> counter = new HashSet<CoffeeCup.RoutineParam>();


  /* 椅子割り当て */
  public int Limits { get; private set; }
  /// <summary>
  /// Static scratch list shared by every Cup and refilled on each Assign.
  /// </summary>
  static List<int> tmp = new List<int>();

  public bool Assign(CoffeeCup.RoutineParam param)
  {
    if (Full)
    {
      return false;
    }

    // Full returned false above, so at least one free index exists for RandomElement.
    param.cup = this;
    tmp.Clear();
    for (int i = 0; i < Limits; i++)
    {
      if ((sitBits & (1 << i)) == 0)
      {
        tmp.Add(i);
      }
    }

    int sitIndex = tmp.RandomElement();
    sitBits |= 1 << sitIndex;
    param.sitIndex = sitIndex;
    // For example, an offset of 200 with a step of 120 and seat 2 gives (200 + 240) % 360 = 80
    // degrees.
    param.sitAngleOffset = (sitAngleOffset + sitAngleInc * sitIndex) % 360;
    return true;
  }

  public void Release(CoffeeCup.RoutineParam param)
  {
    // There is no check that the seat was taken; clearing a bit that is already clear leaves
    // sitBits unchanged.
    sitBits &= ~(1 << param.sitIndex);
  }

  public bool Full { get { return sitBits == allSitBits; } }
  public bool Empty { get { return sitBits == 0; } }
  public bool HandshakeEnable { get; private set; }
  /////////////

  private Quaternion rotate = Quaternion.identity;
  private float cupAngle;

  private CoffeeCup coffeecup;

  [SerializeField]
  public float velocity = 60;

  public void ResetSitParam()
  {
    // どんな椅子が何人座れるか決める
    Limits = UnityEngine.Random.Range(1, 5);
    sitBits = 0;
    allSitBits = (1 << Limits) - 1;
    sitAngleOffset = UnityEngine.Random.Range(0, 360);
    velocity = coffeecup.CupVelocity.RandomElement() * Util.SelectRandom(1, -1);
    HandshakeEnable = Mathf.Abs(velocity) <= 30 && Util.Percent(coffeecup.handShakePersent1);
    if (Util.Percent(50))
    {
      // 半分の確立でLimitsが 2,3,4 の場合は座席同士の距離をくっつく
      sitAngleInc = Mathf.Min(360 / 4, 360 / Limits);
    }
    else
    {
      // Integer division: 3 seats give 120 degrees, and 1 seat gives 360.
      sitAngleInc = 360 / Limits;
    }
  }

  void Awake()
  {
    // scaleをあらかじめ記録しておく
    defaultScales = sprites.Select(sprite => sprite.scale).ToArray();

    // Expects the CoffeeCup on the grandparent; the offset below and ResetSitParam read its
    // settings.
    coffeecup = transform.parent.parent.GetComponent<CoffeeCup>();
    offset = Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(coffeecup.cupMoveRadius, 0, 0);

    var list = new List<Transform>();
    list.Add(transform.FindChild("back"));
    list.Add(transform.FindChild("back2"));
    list.Add(transform.FindChild("front"));
    list.Add(transform.FindChild("front2"));
    list.Add(transform.FindChild("star"));
    list.Add(transform.FindChild("stand"));
    slideObjects = list.ToArray();
    // Positions are recorded once so _Slide rescales from them instead of compounding.
    slideObjectPositions = slideObjects.Select(trans => trans.localPosition).ToArray();
  }

  void _Slide(bool enable)
  {
    // Enabled squeezes z to a fifth of the recorded position; disabled restores it.
    var scale = enable ? new Vector3(1, 1, 0.2f) : Vector3.one;
    for (int i = 0; i < slideObjects.Length; i++)
    {
      slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale);
    }
  }

  public void StartWork()
  {
    _Slide(false);
    if (sitBits == 0)
    {
      velocity = 30;
    }
  }

  public void StopWork()
  {
    // Flattens only when no rider has entered, so the cup stays expanded while riders remain.
    if (counter.Count == 0)
    {
      _Slide(true);
    }
  }

  public void Enter(CoffeeCup.RoutineParam param)
  {
    if (!counter.Add(param))
    {
      // もうエントリしてるので何もしない
      return;
    }

    // Only the first rider restores the layout; later riders just join counter.
    if (counter.Count > 1)
    {
      // entryしたのは最初の一体だけでOK
      return;
    }

    _Slide(false);
  }

  public void Leave(CoffeeCup.RoutineParam param)
  {
    if (!counter.Remove(param))
    {
      return;
    }

    if (counter.Count != 0)
    {
      return;
    }

    _Slide(true);
  }

  void Start()
  {
    SetImage(0);
    _Slide(true);
  }

  CoffeeCup.ImageDef _GetImageDef(float angle)
  {
    int def = 0;
    var defs = coffeecup.defs;
    // Assumes defs are sorted by ascending angle. An angle below the first picks index 0, one
    // above the last picks the last index, and otherwise the nearer of the two bracketing entries
    // wins. With defs at 0 and 90, angle 50 gives 90 < 100, so index 1; angle 45 ties and picks
    // index 0.
    if (angle < defs[0].angle)
    {
      // ただしい
      ;
    }
    else if (defs[defs.Length-1].angle < angle)
    {
      def = defs.Length - 1;
    }
    else
    {
      for (int i = 1; i < defs.Length; i++)
      {
        var before = defs[i - 1].angle;
        var after = defs[i].angle;
        if ((before <= angle) && (after >= angle))
        {
          if ((before + after) < (angle + angle))
          {
            def = i;
          }
          else
          {
            def = i - 1;
          }
          break;
        }
      }
    }
    return defs[def];
  }

  public Vector3 GetCupCenter()
  {
    return transform.localPosition + coffeecup.cupCenterOffset + coffeecup.transform.localPosition;
  }

  public class CharaInfo
  {
    public Vector3 position;
    public CharaAnime anime;
  }

  public CharaInfo GetCharaInfo(CoffeeCup.RoutineParam param)
  {
    var ret = new CharaInfo();

    // The seat's facing is the cup's spin plus the seat's fixed offset, kept in 0 to 360.
    var angle = (cupAngle + param.sitAngleOffset) % 360;
    var def = _GetImageDef(angle);

    var rot = coffeecup.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
    var sit = Vector3.Scale(rot * coffeecup.charaSitOffset, coffeecup.charaPositionScale);

    var position = sit + this.transform.localPosition + coffeecup.charaPositonOffset + coffeecup.transform.localPosition + def.charaOffset;

    ret.anime = def.charaAnime;
    ret.position = position;
    return ret;
  }

  public Vector3 GetSitPoint(CoffeeCup.RoutineParam param)
  {
    // Uses rotate from the last UpdateTransform, so the sit point follows the cup's orbit
    // position.
    var offset = this.rotate * this.offset;

    var line = coffeecup.eyeRotate * Quaternion.AngleAxis((cupAngle + param.sitAngleOffset) % 360, Vector3.up);
    var centerOffset = line * coffeecup.charaSitOffset;
    return Vector3.Scale(centerOffset + offset, coffeecup.cupPositionScale) + coffeecup.rotateCenter;
  }

  // Transformをアニメに合わせる
  public void UpdateTransform(float angle)
  {
    rotate = coffeecup.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
    transform.localPosition = Vector3.Scale(rotate * offset, coffeecup.cupPositionScale) + coffeecup.rotateCenter + coffeecup.cupOffset;
    // The image follows the spin angle cupAngle, not the orbit angle passed in.
    SetImage(cupAngle);
  }

  void Update()
  {
    cupAngle += Time.deltaTime * velocity * coffeecup.VelocityPersent;
    // Adding 360 before the modulo keeps a small negative step in range, so -5 becomes 355.
    cupAngle = (cupAngle + 360) % 360;
  }

  CoffeeCup.ImageDef beforeDef;

  void SetImage(float angle)
  {
    var def = _GetImageDef(angle);
    // An unchanged def skips the sprite reload.
    if (beforeDef == def)
    {
      return;
    }
    beforeDef = def;

    Vector2 flip = def.turned ? new Vector2(-1, 1) : new Vector2(1, 1);
    for (int i = 0; i < sprites.Length; i++)
    {
      exSprite spr = sprites[i];

      if (string.IsNullOrEmpty(def.imageName[i]))
      {
        spr.GetComponent<Renderer>().enabled = false;
        // Clearing the cache makes the next call reapply this def in full.
        beforeDef = null;
        continue;
      }

      spr.GetComponent<Renderer>().enabled = true;
      spr.scale = Vector2.Scale(flip, defaultScales[i]);

      spr.transform.localPosition = def.position[i];
      spr.CancelLoad();
      SpriteUtility.SetSpriteFromName(spr, def.imageName[i], ItemMaterialType.Default);
      spr.LoadDynamicSprite();
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(spr);
    }
  }
}
