/*
 * Models one train car that circles on a TrainMini parent, seating riders and choosing a sprite
 * set for its current angle. ResetSitParam must run before seating, since it sets the seat count
 * and the full mask that Assign and Release work with. UpdateTransform moves the car around the
 * ring and stores the wrapped angle that _SetImage, GetCharaInfo and GetSitPoint read.
 * _GetImageDef maps that angle to the nearest ImageDef. Enter and Leave count riders in a set and
 * flatten the layer objects only when nobody is aboard.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Train : MonoBehaviour, IRideSeat<TrainMini.RoutineParam>
{
  public class CharaInfo
  {
    public Vector3    position;
    public CharaAnime anime;
    public bool       turn;
    public bool       front;
  }

  /// <summary>
  /// Riders currently entered; it is a set, so a duplicate Enter or Leave for the same param is
  /// ignored.
  /// </summary>
  HashSet<TrainMini.RoutineParam> counter = new HashSet<TrainMini.RoutineParam>();
  public float firstAngle;
  Vector3 offset;
  [SerializeField]
  public float velocity = 60f;
  public exSprite[] sprites;
  Transform[] slideObjects;
  Vector3[] slideObjectPositions;

  /// <summary>
  /// Scratch list of free seat indices, cleared at the start of each Assign and shared by all
  /// instances.
  /// </summary>
  static List<int> tmp = new List<int>();

  public int Limits
  {
    get; private set;
  }

  int sitBits;
  int allSitBits;
  float sitAngleOffset;
  float sitAngleInc;

  public bool Assign(TrainMini.RoutineParam param)
  {
    if (Full)
    {
      return false;
    }

    param.train = this;

    tmp.Clear();
    for (int i = 0; i < Limits; i++)
    {
      if ((sitBits & (1 << i)) == 0) 
      {
        tmp.Add (i);
      }
    }

    // Full was checked first, so at least one seat is free; the & 31 keeps the shift within an
    // int's 32 bits.
    int index = ArrayUtility_.RandomElement(tmp);
    sitBits |= 1 << (index & 31);
    param.sitIndex = index;
    param.sitAngleOffset = 0;
    return true;
  }

  public void Release(TrainMini.RoutineParam param)
  {
    sitBits &= ~(1 << (param.sitIndex & 31));
  }
  public bool Full
  {
    get { return (sitBits == allSitBits); }
  }

  public bool Empty
  {
    get { return (sitBits == 0); }
  }

  public bool HandshakeEnable
  {
    get; private set;
  }
  Vector2[] defaultScales;
  TrainMini trainmini;

  [SerializeField]
  List<Transform>  layerObjects;

  public void ResetSitParam()
  {
    Limits = UnityEngine.Random.Range(1, 2); // 一度に乗車できる数
    sitBits = 0;
    // One bit per seat, e.g. Limits 1 gives 0b1, which Full compares sitBits against.
    allSitBits = (1 << Limits) - 1;
    sitAngleOffset = UnityEngine.Random.Range(0, 360);

    velocity = ArrayUtility_.RandomElement(trainmini.trainVelocity)
          * Util.SelectRandom(new int[]{1, -1});// 向き

    // A handshake is only possible on slow runs, with a speed of at most 30 in either direction.
    HandshakeEnable = (Mathf.Abs(velocity) <= 30f
      && Util.Percent(trainmini.handShakePersent1));

    if (Util.Percent(50))
    {
      sitAngleInc = Mathf.Min(360, 360 / Limits);
    }
    else
    {
      sitAngleInc = 360 / Limits;
    }
  }

  TrainMini.ImageDef beforeDef;

  void Awake()
  {
    defaultScales = sprites.Select(sprite => sprite.scale).ToArray();

    var parent = transform.parent.parent;
    trainmini  = parent.GetComponent<TrainMini>();
    // Radius vector pre-rotated by firstAngle; UpdateTransform rotates it only by the ring angle,
    // so each car keeps its starting spacing.
    offset     = Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(trainmini.trainMoveRadius, 0, 0);
    slideObjects = layerObjects.ToArray();
    slideObjectPositions = slideObjects.Select(trans => trans.localPosition).ToArray();

  }

  void _Slide(bool enable) {
    // Enabling the slide squashes each layer object's stored local position to a fifth along z;
    // disabling it restores the positions captured in Awake.
    Vector3 scale = (enable)
            ? new Vector3(1,1,0.2f)
            : Vector3.one;
    for (int i = 0; i < slideObjects.Length; i++) {
      slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale);
    }
  }

  public void StartWork() {
    _Slide(false);
    if (sitBits == 0) {
      velocity = 30;
    }
  }

  public void StopWork() {
    if (counter.Count == 0) {
      _Slide(true);
    }
  }

  public void Enter(TrainMini.RoutineParam param) {
    // Only the first rider to enter unfolds the layers; duplicates and later riders return early.
    if (!counter.Add(param) || counter.Count > 1) {
        return;
    }

    _Slide(false);
  }

  public void Leave(TrainMini.RoutineParam param) {
    // Only removing the last rider folds the layers back.
    if (!counter.Remove(param) || counter.Count != 0) {
      return;
    }

    _Slide(true);
  }

  float trainAngle;

  void Start()
  {
    _SetImage(0);
    _Slide (true);
    trainAngle = firstAngle;
  }

  TrainMini.ImageDef _GetImageDef(float angle)
  {
    int index = 0;
    var defs = trainmini.defs;
    // defs must be sorted by ascending angle; angles outside the range clamp to the first or last
    // def.
    if (angle < defs[0].angle)
    {
      // do nothing.
    }
    else
    if (defs[defs.Length -1].angle < angle)
    {
      index = defs.Length-1;
    }
    else
    {
      for (int i = 1; i < defs.Length; i++)
      {
        float angle0 = defs[i-1].angle;
        float angle1 = defs[i].angle;
        if (angle < angle0 || angle1 < angle) { continue; }

        // Picks the nearer of the two bracketing defs by comparing against their midpoint: with
        // angles 0 and 90, an angle of 50 gives 90 < 100 and index 1, while exactly 45 is a tie
        // and stays at index 0.
        if (angle0 + angle1 < angle + angle)
        {
          index = i;
        }
        else
        {
          index = i - 1;
        }
        break;
      }
    }

    return defs[index];
  }

  Quaternion rotate = Quaternion.identity;

  public Vector3 GetTrainCenter()
  { 
    return transform.localPosition + trainmini.trainCenterOffset + trainmini.transform.localPosition;
  }

  public CharaInfo GetCharaInfo(TrainMini.RoutineParam param)
  {
    var rc = new CharaInfo();

    float angle = this.trainAngle;
    TrainMini.ImageDef def = _GetImageDef(angle);
    Quaternion SitOffsetRotate 
          = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);

    Vector3 position 
          = Vector3.Scale(SitOffsetRotate * trainmini.charaSitOffset, trainmini.charaPositionScale)
            + transform.localPosition
            + trainmini.charaPositonOffset + trainmini.transform.localPosition   
            + def.charaOffset;
    rc.anime  = def.charaAnime;
    rc.position = position;

    rc.turn   = def.left;
    rc.front  = def.front;
    return rc;
  }

  public Vector3 GetSitPoint(TrainMini.RoutineParam param)
  {
    Vector3 rotateOffset
      = rotate * offset;
    Quaternion SitOffsetRotate 
          = trainmini.eyeRotate * Quaternion.AngleAxis((trainAngle + param.sitAngleOffset) % 360, Vector3.up);
    Vector3 SitOffset
          = SitOffsetRotate * trainmini.charaSitOffset;
 
    return Vector3.Scale(SitOffset + rotateOffset, trainmini.trainPositionScale)
            + trainmini.rotateCenter;
  }

  public void UpdateTransform(float angle)
  {
    rotate = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
    transform.localPosition
          = Vector3.Scale(rotate * offset, trainmini.trainPositionScale)
                  + trainmini.rotateCenter
                  + trainmini.trainOffset;

    // For example, angle 300 with firstAngle 90 stores 30; this wrapped value selects the image.
    trainAngle = (angle + firstAngle) % 360;
    _SetImage(trainAngle);
  }

  void _SetImage(float angle)
  {
    TrainMini.ImageDef def = _GetImageDef(angle);
    if (beforeDef == def) {
      return;
    }
    beforeDef = def;

    Vector2 turn = (def.turned) ? new Vector2(-1, 1) : new Vector2(1,1);
    for (int i = 0; i < sprites.Length; i++)
    {
      exSprite sprite = sprites[i];
      if (string.IsNullOrEmpty(def.imageName[i]))
      {
        sprite.GetComponent<Renderer>().enabled = false;
        // Clearing beforeDef makes the next call reapply this def instead of skipping it.
        beforeDef = null;
        continue;
      }

      sprite.GetComponent<Renderer>().enabled = true;
      sprite.scale              = Vector2.Scale(turn, defaultScales[i]);
      sprite.transform.localPosition 
                                = def.position[i];

      sprite.CancelLoad();
      SpriteUtility.SetSpriteFromName(sprite, def.imageName[i], ItemMaterialType.Default);
      sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

      DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite);
    }
  }
}
