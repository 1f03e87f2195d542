/*
 * Drives one figure on a MerryGoround2 parent. UpdateTransform places the figure at the parent's
 * horse position and advances its bobbing along updownCurve at the parent's speed. It then picks a
 * rotation definition from the parent angle plus this figure's own angle, and uses it to set a
 * rider's position, facing and animation (read through GetCharaTransform and GetCharaAnime) and to
 * swap the sprites. Dynamically loaded sprites stay hidden in loadWait until their load and blit
 * finish, which Update checks every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DynamicAtlas;

/// <summary>
/// メリーゴーランドの馬の演出.
/// </summary>
public class MerryGoroundHorse2 : MonoBehaviour
{
    /// <summary>
    /// Prepended to the generated sprite name.
    /// </summary>
    [SerializeField]
    private string spritePrefix = string.Empty;
    [SerializeField]
    private AnimationCurve updownCurve;

    /// <summary>
    /// メリーゴーランドの高さ.
    /// </summary>
    [SerializeField]
    private float height = 0.3f;

    /// <summary>
    /// 上下演出の片道時間.
    /// </summary>
    [SerializeField]
    private float interval = 3f;

    /// <summary>
    /// Set by Clear as a point on a circle of the parent's houseMoveRadius at this figure's angle.
    /// </summary>
    [HideInInspector]
    public Vector3 PositionOffset = Vector3.zero;

    /// <summary>
    /// 馬の角度.
    /// </summary>
    [SerializeField]
    private float angle = 0.0f;

    /// <summary>
    /// バレンタイン用演出.
    /// </summary>
    public bool valentine2017 = false;

    /// <summary>
    /// ベンチ演出.
    /// </summary>
    public bool valentine2017bench = false;

    public GameObject benchFrontObj = null;

    /// <summary>
    /// 回転制御.
    /// </summary>
    private MerryGoround2 merryGoround;

    /// <summary>
    /// Child that is moved vertically to show the bob.
    /// </summary>
    private Transform anchor;

    /// <summary>
    /// 現在の時間.
    /// </summary>
    private float time;

    /// <summary>
    /// 馬のスプライト.
    /// </summary>
    private List<exSprite> horseSprites;

    /// <summary>
    /// 現在のインデックス.
    /// </summary>
    private int[] currentIndeies;

    /// <summary>
    /// 再描画待ち.
    /// </summary>
    private List<exSprite> loadWait = new List<exSprite>();

    //--------------------------------------------------------
    // ANIMATION
    //--------------------------------------------------------

    /// <summary>
    /// キャラクターに適用したい演出.
    /// </summary>
    private CharaTransform charaTransform = new CharaTransform();

    /// <summary>
    /// アニメ.
    /// </summary>
    private CharaAnime charaAnime;

    private void Awake()
    {
        // Needs a MerryGoround2 on the parent, plus "offset" and "offset/anchor" children.
        this.merryGoround = this.transform.parent.GetComponent<MerryGoround2>();
        this.anchor = this.transform.FindChild("offset/anchor");
        this.horseSprites = this.transform.FindChild("offset").GetComponentsInChildren<exSprite>().ToList();
        var shadow = this.transform.FindChild("shadow");
        if (shadow != null)
        {
            var sp = shadow.GetComponent<exSprite>();
            if (sp != null)
            {
                // The shadow sprite goes last and takes part in the same name-based sprite swap.
                this.horseSprites.Add(sp);
            }
        }
        // One cached atlas index per sprite, in the same order as horseSprites.
        this.currentIndeies = new int[this.horseSprites.Count];
        this.Clear();
    }

    public void Clear()
    {
        var rot = -this.angle * Mathf.Deg2Rad;
        // For example, angle 90 gives rot −π/2, so the offset is (0, 0, −1) times the radius.
        this.PositionOffset = new Vector3(Mathf.Cos(rot), 0.0f, Mathf.Sin(rot)) * this.merryGoround.houseMoveRadius;
        // A random phase in [0, 2 * interval) keeps figures from bobbing in step.
        this.time = UnityEngine.Random.Range(0.0f, interval + interval);
        for (int i = 0; i < this.currentIndeies.Length; i++)
        {
            // Forces the next _SetSprite to treat each sprite as changed, unless the atlas returns
            // int.MinValue itself.
            this.currentIndeies[i] = int.MinValue;
        }
        // Forced, so the height is applied even while the ride is stopped.
        this._UpdateUpDownMotion(true);
    }

    private void Start()
    {
        this._UpdateUpDownMotion(true);
    }

    private void Update()
    {
        for (int i=0; i < this.loadWait.Count; i++)
        {
            // Keeps the renderer hidden each frame while the load is pending.
            this.loadWait[i].GetComponent<Renderer>().enabled = false;
            if (this.loadWait[i].IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(this.loadWait[i]))
            {
                this.loadWait[i].GetComponent<Renderer>().enabled = true;
                // Stepping i back after the removal keeps the next element from being skipped.
                this.loadWait.RemoveAt(i);
                --i;
            }
        }
    }
    
    private void _UpdateUpDownMotion(bool force = false)
    {
        // When not forced and the parent's velocity is 0 or less, the figure holds its current
        // height.
        if (force == false && this.merryGoround.VelocityPersent <= 0.0f) { return; }
        // Time advances scaled by the velocity and wraps at one full up-and-down cycle of 2 *
        // interval.
        this.time = (this.time + Time.deltaTime * this.merryGoround.VelocityPersent) % (interval + interval);
        // PingPong rises and falls between 0 and interval. For example, with interval 3 and time
        // 4, PingPong gives 2, so rate is 0.667.
        var rate = Mathf.Clamp01(Mathf.PingPong(this.time, interval) / interval);
        // rate is scaled to the curve's last key time, so the curve may span any duration; height
        // scales the curve's value.
        var endTime = this.updownCurve[this.updownCurve.length - 1].time;
        this.anchor.localPosition = new Vector3(0.0f, this.updownCurve.Evaluate(rate * endTime) * this.height, 0.0f);
    }

    private void _SetSprite(MerryGoround2.RotateDef def)
    {
        // With an empty prefix and spriteIndex 3 the name is "horse03_", and each sprite's object
        // name is appended later. Either event flag replaces this with its own fixed prefix and a
        // one-digit index.
        var name = string.Format(this.spritePrefix + "horse{0:D2}_", def.spriteIndex);
        if (this.valentine2017)
        {
            name = string.Format("4001_VALENTINEN17MERRYGOROUND_pony{0:D1}_", def.spriteIndex);
        }
        else if (this.valentine2017bench)
        {
            name = string.Format("4001_VALENTINEN17MERRYGOROUND_bench{0:D1}_", def.spriteIndex);
        }

        var scale = this.horseSprites[0].scale;
        // XOR flips a definition's own turn when the whole merry-go-round is turned; true makes x
        // negative.
        var turn = def.turn ^ this.merryGoround.IsTurned();
        scale.x = turn ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        var atlas = this.horseSprites[0].atlas;
        for (int i = 0; i < this.horseSprites.Count; i++)
        {
            var sp = this.horseSprites[i];
            var spriteName = name + sp.name;
            var index = atlas.GetIndexByName(spriteName);
            // Shadow offsets are mirrored in x when turned.
            if (valentine2017 && sp.name.Equals("shadow"))
            {
                var offset = def.horseShadowOffset;
                if (turn) { offset.x = offset.x * -1.0f;}
                sp.offset = offset;
            }
            if (valentine2017bench && sp.name.Equals("shadow"))
            {
                var offset = def.benchShadowOffset;
                if (turn) { offset.x = offset.x * -1.0f; }
                sp.offset = offset;
            }
            // Scale is applied to every sprite, even one whose index is unchanged.
            sp.scale = scale;
            if (this.currentIndeies[i] == index)
            {
                continue;
            }
            this.currentIndeies[i] = index;
            // A negative index is recorded, but nothing is loaded.
            if (index < 0)
            {
                continue;
            }
            // Cancels any pending load before the sprite changes.
            sp.CancelLoad();
            SpriteUtility.SetSpriteFromName(sp, spriteName, ItemMaterialType.Default);
            sp.LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH);
            // The sprite is shown at once if it is already ready. Otherwise it is queued once for
            // Update.
            if (sp.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(sp, spriteName))
            {
                sp.GetComponent<Renderer>().enabled = true;
            }
            else if (this.loadWait.Contains(sp) == false)
            {
                this.loadWait.Add(sp);
            }
        }
    }

    public CharaAnime GetCharaAnime() { return this.charaAnime; }
    public CharaTransform GetCharaTransform() { return this.charaTransform; }

    public void UpdateTransform()
    {
        var pos = this.merryGoround.GetHorsePosition(this);
        if (this.valentine2017bench)
        {
            // The bench variant sits 0.45 lower.
            pos -= Vector3.up * 0.45f;
        }
        this.transform.localPosition = pos;
        this._UpdateUpDownMotion();

        var rotDef = this.merryGoround.GetRotateDef(this.merryGoround.Angle + this.angle);

        if (this.benchFrontObj != null)
        {
            this.benchFrontObj.SetActive(rotDef.benchFrontActive);
        }

        if (this.valentine2017)
        {
            // The rider's position is the parent position plus the figure position, plus the
            // turned offset, plus the current bob height.
            this.charaTransform.position = this.merryGoround.transform.localPosition + pos + this.merryGoround.RevisionTurn(rotDef.charaOffset) + this.anchor.localPosition;
        }
        if (this.valentine2017bench)
        {
            this.charaTransform.position = this.merryGoround.transform.localPosition + pos + this.merryGoround.RevisionTurn(rotDef.benchCharaOffset) + this.anchor.localPosition;
        }
        // Facing is mirrored when the merry-go-round is turned.
        if (this.merryGoround.IsTurned())
        {
            this.charaTransform.direction = Character.FlipLR(rotDef.charaDirection);
        }
        else
        {
            this.charaTransform.direction = rotDef.charaDirection;
        }
        this.charaAnime = rotDef.charaAnime;
        // The sprites are swapped last, using the same rotation definition.
        this._SetSprite(rotDef);
    }
}
