/*
 * Places one horse of a MerryGoround each time the ride calls UpdateTransform. It takes its
 * rotated position from the parent, bobs its anchor at a speed scaled by the ride's
 * VelocityPersent, and looks up the RotateDef for its own angle plus the ride's. From that entry
 * it sets the rider's position, facing and animation and swaps its sprites. The direct parent
 * transform must carry the MerryGoround.
 */
using UnityEngine;


public class MerryGoroundHorse : MonoBehaviour
{
    // IEditable.csで使用するのでアクセス許可
    [HideInInspector] public Vector3 PositionOffset = Vector3.zero;

    [SerializeField] private string spritePrefix = string.Empty;

    [SerializeField] private float height = .3f;
    [SerializeField] private float interval = 3f;

    [SerializeField] private AnimationCurve updownCurve;

    /// <summary>
    /// The horse's place on the ring in degrees, added to the ride's Angle when choosing a
    /// RotateDef.
    /// </summary>
    [SerializeField] private float angle = 0f;

    private MerryGoround merryGoround;

    private Transform anchor;

    private float time = 0f;

    /// <summary>
    /// One instance reused every frame; GetCharaTransform hands out this same object.
    /// </summary>
    private CharaTransform charaTransform = new CharaTransform();

    // Use this for initialization
    void Awake()
    {
        this.merryGoround = this.transform.parent.GetComponent<MerryGoround>();

        this.anchor = this.transform.FindChild("offset/anchor");

        // Negating the angle matches Unity's yaw direction. With radius 2, angle 90 gives (0, 0,
        // -2), which is where a 90-degree ride turn would carry the angle-0 horse.
        float radian = -angle * Mathf.Deg2Rad;
        this.PositionOffset = new Vector3(
            Mathf.Cos(radian),
            0f,
            Mathf.Sin(radian)
        ) * this.merryGoround.houseMoveRadius;

        // A random start within one full bob cycle keeps the horses out of step.
        this.time = Random.Range(0f, this.interval + this.interval);

        this.horseSprites = this.transform.FindChild("offset").GetComponentsInChildren<exSprite>(true);
        this.currentIndeies = new int[this.horseSprites.Length];
        for (int i = 0; i < this.currentIndeies.Length; i++)
        {
            // Marks each slot as not yet applied before the first _SetSprite.
            this.currentIndeies[i] = int.MinValue;
        }
    }

    void Start()
    {
        // Forces one update so the anchor is placed even while the ride is stopped.
        this._UpdateUpDownMotion(true);
    }

    /// <summary>
    /// Time advances by deltaTime times VelocityPersent, wrapped to two intervals, and PingPong
    /// folds it into 0 to interval and back. With interval 3 and time 4.5 the fraction is 0.5,
    /// which samples the curve halfway to its last key; the result is scaled by height.
    /// </summary>
    void _UpdateUpDownMotion(bool force = false)
    {
        if ((force == false) && (this.merryGoround.VelocityPersent <= 0f))
        {
            return;
        }

        this.time = (this.time + Time.deltaTime * merryGoround.VelocityPersent) % (this.interval + this.interval);

        float persent = Mathf.Clamp01(Mathf.PingPong(this.time, this.interval) / this.interval);

        float end = this.updownCurve[this.updownCurve.length - 1].time;
        this.anchor.localPosition = new Vector3(0f, this.updownCurve.Evaluate(persent * end) * this.height, 0f);
    }

    private exSprite[] horseSprites;
    private int[] currentIndeies;

    public bool christmasFlag = false;
    public bool valentine2015 = false;
    public bool valentine2015bench = false;
    public bool valentine2017 = false;
    public bool valentine2017bench = false;

    void _SetSprite(MerryGoround.RotateDef def)
    {
        // The flags below replace the prefix-based name; they are checked in order and the first
        // true one wins. With an empty prefix and spriteIndex 3, the base name is "horse03_".
        var name = string.Format(this.spritePrefix + "horse{0:D2}_", def.spriteIndex);
        if (this.christmasFlag) {
            name = string.Format("christmas_horse{0:D2}_", def.spriteIndex);
        }
        else if (this.valentine2015) {
          name = string.Format("3122_VALENTINE15MERRYGOROUND_pony{0:D1}_", def.spriteIndex);
        }
        else if (this.valentine2015bench) {
          name = string.Format("3122_VALENTINE15MERRYGOROUND_bench{0:D1}_", def.spriteIndex);
        }
        else if (this.valentine2017) {
          name = string.Format("4001_VALENTINEN17MERRYGOROUND_pony{0:D1}_", def.spriteIndex);
        }
        else if (this.valentine2017bench) {
          name = string.Format("4001_VALENTINEN17MERRYGOROUND_bench{0:D1}_", def.spriteIndex);
        }

        Vector2 scale = this.horseSprites[0].scale;
        // The def's flip and the part's own turn cancel each other when both are set; a remaining
        // flip gives a negative X scale.
        var turn = def.turn ^ this.merryGoround.IsTurned();
        scale.x = turn ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        var atlas = this.horseSprites[0].atlas;
        for (int i = 0; i < this.horseSprites.Length; i++)
        {
            var sprite = this.horseSprites[i];
            var spriteName = name + sprite.name;

            var index = atlas.GetIndexByName(spriteName);
            // Skips any sprite whose index and scale already match the cached state.
            if ((this.currentIndeies[i] == index) && (sprite.scale == scale))
            {
                continue;
            }

            this.currentIndeies[i] = index;

            // A name the atlas does not hold hides that sprite's renderer.
            if (index < 0)
            {
                sprite.GetComponent<Renderer>().enabled = false;
            }
            else
            {
                sprite.GetComponent<Renderer>().enabled = true;
                sprite.scale = scale;
                sprite.CancelLoad();
                SpriteUtility.SetSpriteFromName(sprite, spriteName, ItemMaterialType.Default);
                sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
                DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, spriteName);
            }
        }
    }

    private CharaAnime charaAnime;

    public CharaAnime GetCharaAnime()
    {
        return this.charaAnime;
    }

    public CharaTransform GetCharaTransform()
    {
        return this.charaTransform;
    }

    public void UpdateTransform()
    {
        var horsePosition = merryGoround.GetHorsePosition(this);

        this.transform.localPosition = horsePosition;
        this._UpdateUpDownMotion();

        var def = merryGoround.GetRotateDef(merryGoround.Angle + angle);

        // The rider's position includes the anchor's bob, so riders rise and fall with the horse.
        this.charaTransform.position = merryGoround.transform.localPosition +
            horsePosition +
            merryGoround.RevisionTurn(def.charaOffset) +
            this.anchor.localPosition;
        if (merryGoround.IsTurned())
        {
            this.charaTransform.direction = Character.FlipLR(def.charaDirection);
        }
        else
        {
            this.charaTransform.direction = def.charaDirection;
        }

        this.charaAnime = def.charaAnime;

        this._SetSprite(def);
    }
}
