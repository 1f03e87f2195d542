/*
 * Fills static lookup tables that tie each cat action (CharaAnime) to its animation data. For each
 * action they hold body clip names by facing, clips for child objects such as hands, masks, tails
 * and tools, sound effects keyed by an id, option-specific clips, and the child object an
 * accessory follows during a given body clip. All of this happens once, in the static constructor,
 * before the type is first used, so every instance of the component reads the same tables.
 * Registration runs in groups: body names, part clips, sounds, options, then accessory parts. Part
 * and accessory entries refer back to body names or to object names that fixedColorObjects also
 * lists.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;


public partial class CharacterAnimeManager : MonoBehaviour
{

    /// <summary>
    /// Body animation names per action. One name means both facings share it; two names are front
    /// then back, e.g. Walk gives "walk" and "backwalk". Several actions may share a name, such as
    /// Pickaxe, PickaxeNoSE and Kuwa all using "destroy".
    /// </summary>
    static Dictionary<CharaAnime, string[]> anime2names = new Dictionary<CharaAnime, string[]>(CharaAnimeComparer.Default);


    /// <summary>
    /// Keyed by an option name such as "Apron". Each list entry pairs an action with the option's
    /// animation names, so one option can cover several actions: Apron covers Wait, Run, Glad and
    /// GladMute.
    /// </summary>
    static Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>> option2anime = new Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>>();

    /// <summary>
    /// Part animations per action. A list, so one action can drive many child objects, and the same
    /// object can appear once for Front and once for Back.
    /// </summary>
    static Dictionary<CharaAnime, List<TOOL_ANIME_DEF>> anime2toolAnimeDef = new Dictionary<CharaAnime, List<TOOL_ANIME_DEF>>(CharaAnimeComparer.Default);

    /// <summary>
    /// Maps (body animation name, accessory part) to the child object name the accessory follows.
    /// For example, ("repair", LeftHand) gives "FishingHand".
    /// </summary>
    static Dictionary<SyncSpecificPartKey, string> m_SyncSpecificPartsTable = new Dictionary<SyncSpecificPartKey, string>(new SyncSpecificPartKeyComparer());
    /// <summary>
    /// One shared key instance. Because SyncSpecificPartKey is a struct, storing it in the
    /// dictionary stores a copy, so later changes to this field never alter stored keys.
    /// </summary>
    static SyncSpecificPartKey s_SearchKey = new SyncSpecificPartKey();

    /// <summary>
    /// An action, an int id and a sound effect. The table below stores the same data as nested
    /// dictionaries.
    /// </summary>
    class SoundDef
    {
        public CharaAnime type;
        /// <summary>
        /// The id a sound is stored under; the registrations below use 0, 6, 3, 9 and 15. An id may
        /// repeat across actions, as 0 does for Angry, ShortAngry and Surprise, so a sound is
        /// picked out by the action and the id together.
        /// </summary>
        public int id;
        public SoundManager.SE se;
    }
    /// <summary>
    /// Action to (id to sound effect). The inner dictionary holds one sound per id, so one action
    /// can carry several sounds only under distinct ids. Chop uses ids 3, 9 and 15.
    /// </summary>
    static Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>> soundDefTable = new Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>>(CharaAnimeComparer.Default);






    /// <summary>
    /// Static, so the setting is shared by every character rather than held per instance.
    /// </summary>
    public static bool PlayRunningSE = false;



    /// <summary>
    /// Keyed by string and static, so entries are shared by all instances of this component.
    /// </summary>
    static Dictionary<string, ChildObjectCache> s_ChildObjectCache = new Dictionary<string, ChildObjectCache>();

    /// <summary>
    /// Child object names drawn in one fixed colour. The key strings must match the object names
    /// used in the part animation registrations, such as "pickax", "kuwa" and "WateringCan". Every
    /// entry except Apron is opaque white, (255,255,255,255); Apron is (30,130,188,255).
    /// </summary>
    static public Dictionary<string, Color32> fixedColorObjects = new Dictionary<string, Color32>{
        {"Water", new Color32(255,255,255,255 ) },
        {"pickax", new Color32(255,255,255,255) },
        {"kuwa", new Color32(255,255,255,255) },
        {"hamme", new Color32(255,255,255,255) },
        {"ax", new Color32(255,255,255,255) },
        {"smokedFan", new Color32(255,255,255,255) },
        {"Torch", new Color32(255,255,255,255) },
        {"kumade", new Color32(255,255,255,255) },
        {"kine", new Color32(255,255,255,255) },
        {"WateringCan", new Color32(255,255,255,255) },
        {"Apron", new Color32(30,130,188,255) },
    };


    /// <summary>
    /// Runs once, before the type is first used, and fills every table above. A new action needs
    /// its body animation registered here; its part animations, sounds, options and accessory parts
    /// are registered separately below.
    /// </summary>
    static CharacterAnimeManager()
    {

        // Heartbroken2 and GiveBambooWait repeat Wait's pair unchanged, and ReflectionWaitFront
        // and ReflectionWaitBack each take one half of it. Heartbroken takes only "waitflont", so
        // it has one name for both facings. Wait is also the first action the Apron option covers,
        // with "APRON_waitfront".
        _RegisterAnime(CharaAnime.Wait, "waitflont", "waitback");
        // Walk and EyeWalk share the back name "backwalk" and differ only in the front name, so in
        // the back view they select the same body clip. HeartbrokenWalk repeats Walk's pair
        // exactly, and its part entries further down copy Walk's clip for clip.
        _RegisterAnime(CharaAnime.Walk, "walk", "backwalk");
        _RegisterAnime(CharaAnime.EyeWalk, "eyewalk", "backwalk");
        // Run's part entries below add HandBackLeft to the front view and Tail to the back view.
        // Walk, by contrast, adds only Tail, and only in the back view. The Apron option also
        // lists Run, with the single name "APRON_runBack".
        _RegisterAnime(CharaAnime.Run, "runFront_01", "runBack_01");
        // All four tumble actions follow one scheme: the front and back names differ only in
        // "Front" against "Back", and the suffix (_00, _01, _02 or _Now) matches the suffix of
        // that action's part clips below. For example, Tumble1 pairs with "tumbleFrontHandLeft_01"
        // and "tumbleBackHandLeft_01".
        _RegisterAnime(CharaAnime.Tumble, "tumbleFront_00", "tumbleBack_00");
        _RegisterAnime(CharaAnime.Tumble1, "tumbleFront_01", "tumbleBack_01");
        _RegisterAnime(CharaAnime.Tumble2, "tumbleFront_02", "tumbleBack_02");
        _RegisterAnime(CharaAnime.TumbleNow, "tumbleFront_Now", "tumbleBack_Now");
        // The sleep names are single, so both facings play the same body clip, and every part
        // entry for these actions further down is Both. ReflectionSleepBegin, ReflectionSleepEnd
        // and ReflectionSleeping reuse these same three names.
        _RegisterAnime(CharaAnime.SleepBegin, "sleepBegin_01");
        _RegisterAnime(CharaAnime.SleepEnd, "sleepEnd_01");
        // Only the begin and end phases have chair variants, each with its own body clip and its
        // own "...Chair..." limb clips. This constructor registers no chair counterpart of
        // Sleeping.
        _RegisterAnime(CharaAnime.SleepChairBegin, "sleepChairBegin_01");
        _RegisterAnime(CharaAnime.SleepChairEnd, "sleepChairEnd_01");
        _RegisterAnime(CharaAnime.Sleeping, "sleeping_01");
        // "farmCare_01" is also an accessory key at the end of the constructor, where the
        // right-hand accessory goes to HandFrontRight. That is the same object FarmCare animates
        // with "farmCareHandFront".
        _RegisterAnime(CharaAnime.FarmCare, "farmCare_01");
        // Each of the three watering actions drives HandMask, HandFrontRight and the "WateringCan"
        // tool, and gets a "Water" entry in the later block of repeated tools. "watering" is also
        // the body name of Torch and StarCake_Front_01, which borrow the hand and mask clips but
        // not the can.
        _RegisterAnime(CharaAnime.Watering, "watering");
        _RegisterAnime(CharaAnime.WateringLong, "wateringlong");
        _RegisterAnime(CharaAnime.WateringRepeat, "wateringrepeat");
        // Only the part and sound entries tell these three apart. Pickaxe and PickaxeNoSE drive
        // the DestroyHand objects and "pickax", and Kuwa drives the same hands with "kuwa". Of the
        // three, only Pickaxe gets a sound registration (RockBreak at id 6).
        _RegisterAnime(CharaAnime.Pickaxe, "destroy");
        _RegisterAnime(CharaAnime.PickaxeNoSE, "destroy");
        _RegisterAnime(CharaAnime.Kuwa, "destroy");
        // "build_02" serves Hammer, HammerNoTool and StarCake_Low_Front_00. HammerNoTool's single
        // part entry is Hammer's hand entry without the "hamme" tool, while StarCake_Low_Front_00
        // copies both of Hammer's entries. "build_02" is also an accessory key that sends the
        // right-hand accessory to HandFrontRight.
        _RegisterAnime(CharaAnime.Hammer, "build_02");
        // "foodbase" has accessory entries for both LeftHand and RightHand, each pointing at
        // "FoodHand". That is the object Food animates with "foodhand", alongside its "Food" and
        // "Rustling" objects.
        _RegisterAnime(CharaAnime.Food, "foodbase");
        // Chop's three sounds all go to this one body clip. Its tool object "ax" is a key in
        // fixedColorObjects and gets its own clip, also named "ax".
        _RegisterAnime(CharaAnime.Chop, "chop_02");
        // Glad and GladMute share this body name and five identical part entries, and the Apron
        // option lists both with "APRON_glad". GladMute2 adds the back name "glad_back_01" with
        // back-only clips, and ReflectionGlad reuses the front clips as Both.
        _RegisterAnime(CharaAnime.Glad, "glad_01");
        _RegisterAnime(CharaAnime.GladMute, "glad_01");
        // Angry and ShortAngry play different body clips but register the same sound, CatTapAngry
        // at id 0. Neither action has part entries in this constructor.
        _RegisterAnime(CharaAnime.Angry, "angry");
        _RegisterAnime(CharaAnime.ShortAngry, "shortangry");
        // Surprise and SurpriseMute share "surprise_01" and the same three part entries on the
        // left hand, right hand and right leg. In this constructor only Surprise registers a sound
        // (CatTap at id 0).
        _RegisterAnime(CharaAnime.Surprise, "surprise_01");
        // The jump names pair front and back by number. JumpWithScoop1 to 3 reuse the same three
        // pairs, and the six reflection jumps split each pair into a separate front action and
        // back action.
        _RegisterAnime(CharaAnime.Jump1, "jumpFront01", "jumpBack01");
        _RegisterAnime(CharaAnime.Jump2, "jumpFront02", "jumpBack02");
        _RegisterAnime(CharaAnime.Jump3, "jumpFront03", "jumpBack03");
        // Sit, Sitdown and Situp have one name each. Sit2, Sitdown2 and Situp2 further down pair
        // the same front names with "...back" names, and SitWithFloat reuses Sit2's pair.
        _RegisterAnime(CharaAnime.Sit, "sit");
        _RegisterAnime(CharaAnime.Sitdown, "sitdown");
        _RegisterAnime(CharaAnime.Situp, "situp");
        // Dive's front view drives the "Head" object and its back view drives "HeadBack", as in
        // the tumble actions. Only the back view adds HandMask and LegMask, whose clips are
        // "diveBack_HandBackMask" and "diveBack_BackHeadMask".
        _RegisterAnime(CharaAnime.Dive, "diveFront", "diveBack");
        // "smoked" is the body of Smoked, TontonBack, Facility_SMOKING and StarCake_Low_Back_00.
        // All four drive Tail and HandFrontRight with "smokedTail" and "smokedHandFront". Smoked
        // adds the "smokedFan" tool, and Facility_SMOKING plays the same fan clip on "SMOKING0".
        _RegisterAnime(CharaAnime.Smoked, "smoked");
        // Almost every fishing phase animates "FishingHand" and "FishingHandR" rather than the
        // usual hand objects. FishingWait is the exception: it drives HandFrontRight with the wait
        // clip "waitFrontHandFront". FishingStart also drives HandFrontLeft, and FishingFailed
        // adds two leg objects.
        _RegisterAnime(CharaAnime.FishingStart, "FishingStart");
        _RegisterAnime(CharaAnime.FishingWait, "FishingWait2");
        _RegisterAnime(CharaAnime.Fishing, "Fishing");
        _RegisterAnime(CharaAnime.Crouch, "crouch");
        _RegisterAnime(CharaAnime.SleepingOpenEye, "sleepingOpenEye_01");
        _RegisterAnime(CharaAnime.FishingFailed, "FishingFailed");
        _RegisterAnime(CharaAnime.FishingSuccess, "FishingSuccess");
        _RegisterAnime(CharaAnime.FishingSuccessWait, "FishingSuccessWait");
        _RegisterAnime(CharaAnime.FishingCatch, "FishingCatch");
        _RegisterAnime(CharaAnime.FishingCatch2, "FishingCatch2");
        _RegisterAnime(CharaAnime.FishingCatching, "FishingCatching");
        // Drum and DrumNoTool share "drum_body", and their part entries differ only in that Drum
        // also drives "BachiLeft" and "BachiRight". FastDrumNoTool has its own "drum_body_fast"
        // and repeats DrumNoTool's two hands with "_fast" clips.
        _RegisterAnime(CharaAnime.Drum, "drum_body");
        _RegisterAnime(CharaAnime.DrumNoTool, "drum_body");
        // Each drum-set action drives the two stick objects and two hands, with clips named after
        // the action plus "_stl", "_str", "_tel" or "_ter". DrumSet_HH also drives LegFrontLeft,
        // and Fill and Flam each add a HandMask clip.
        _RegisterAnime(CharaAnime.DrumSet_HH, "drumset_hh_body");
        _RegisterAnime(CharaAnime.DrumSet_HHSN, "drumset_hhsn_body");
        _RegisterAnime(CharaAnime.DrumSet_Move, "drumset_move_body");
        _RegisterAnime(CharaAnime.DrumSet_Fill, "drumset_Fill_body");
        _RegisterAnime(CharaAnime.DrumSet_Flam, "drumset_Flam_body");
        _RegisterAnime(CharaAnime.DrumSet_Pause, "drumset_Pause_body");
        // "repair" is also the accessory key that maps LeftHand to FishingHand and RightHand to
        // FishingHandR. Those are the objects RepairRod animates with "repairLeftHand" and
        // "repairRightHand", next to its "repairRod" pole.
        _RegisterAnime(CharaAnime.RepairRod, "repair");
        _RegisterAnime(CharaAnime.FishWait, "fishWait");
        // Heartbroken has only the front wait name, and its two part entries are Both with front
        // clips ("waitFrontHandBackMask", "waitFrontHandFront"). Heartbroken2 below instead copies
        // Wait's split by facing, Tail included.
        _RegisterAnime(CharaAnime.Heartbroken, "waitflont");
        // HalfSitting's front parts are a hand and a leg, and its back part is only Tail, with the
        // clip "halfSittingBackShippo". ReflectionHalfSittingBack takes the back name
        // "halfSittingBack" and that same tail clip as a Both entry.
        _RegisterAnime(CharaAnime.HalfSitting, "halfSittingFront", "halfSittingBack");
        _RegisterAnime(CharaAnime.Turn, "turn");
        // Sit2, Sitdown2 and Situp2 pair the plain front names with back names, and their part
        // entries are split by facing. In every case the back view drives Tail and HandMask on top
        // of the front view's hand and leg.
        _RegisterAnime(CharaAnime.Sit2, "sit", "sitback");
        _RegisterAnime(CharaAnime.Sitdown2, "sitdown", "sitdownback");
        _RegisterAnime(CharaAnime.Situp2, "situp", "situpback");
        _RegisterAnime(CharaAnime.GladMute2, "glad_01", "glad_back_01");
        // Both gathering actions drive "kumade", a fixedColorObjects key. The fast variant
        // switches the rake and hand to "_fast" clips and has no mask or leg entries.
        // StarCake_Low_Front_01 later borrows the plain version's mask, leg and hand entries
        // without the rake.
        _RegisterAnime(CharaAnime.Gathering, "gathering");
        _RegisterAnime(CharaAnime.GatheringFast, "gathering_fast");
        _RegisterAnime(CharaAnime.HammerNoTool, "build_02");
        _RegisterAnime(CharaAnime.HeartbrokenWalk, "walk", "backwalk");
        // "kine" is at once this body name, the tool object and the tool's clip, and the tool
        // object is a fixedColorObjects key. Both front hands are animated with "kine_HandRight"
        // and "kine_HandLeft".
        _RegisterAnime(CharaAnime.Kine, "kine");
        // Kone plays the combined "pickupAndPut" body, which is separate from the "pickup" and
        // "put" bodies of Pickup and Put. StarCake_Low_Back_01 reuses this body together with
        // Kone's two part clips, "koneHandFront" and "koneTail".
        _RegisterAnime(CharaAnime.Kone, "pickupAndPut");
        _RegisterAnime(CharaAnime.FastDrumNoTool, "drum_body_fast");
        _RegisterAnime(CharaAnime.FastTurn, "turn_fast");
        // Touch's right-hand and tail clips are copied by StarCake_Back_02, which also takes the
        // "touch" body name, so the two actions hold the same body and part data.
        _RegisterAnime(CharaAnime.Touch, "touch");
        // Dance and FastDance drive the two front hands. The left hand gets the "handback" clip
        // and the right hand the "handfront" clip, and the fast action adds "_fast" to each.
        _RegisterAnime(CharaAnime.Dance, "dance");
        _RegisterAnime(CharaAnime.FastDance, "dance_fast");
        // Sing has one body name, yet each of its two hand entries is registered twice, once Front
        // and once Back, with the same clip. Piano and SitShakeBack follow the same pattern, so
        // both facings end up with identical parts.
        _RegisterAnime(CharaAnime.Sing, "sing");
        _RegisterAnime(CharaAnime.Piano, "piano");
        _RegisterAnime(CharaAnime.SitShakeBack, "SitShakeBack");
        // Heartbroken2 matches Wait in its body pair and in all five part entries, both facings
        // included. Only the Apron option entries below are listed for Wait and not for
        // Heartbroken2.
        _RegisterAnime(CharaAnime.Heartbroken2, "waitflont", "waitback");
        _RegisterAnime(CharaAnime.SurpriseMute, "surprise_01");
        // SitFront and SitBack each have one name and Both part entries. Sit3 joins them: its
        // front name "sit_front" comes with SitFront's three clips as Front entries, and its back
        // name "sit_back" with SitBack's Body and Tail clips as Back entries.
        _RegisterAnime(CharaAnime.SitFront, "sit_front");
        _RegisterAnime(CharaAnime.SitBack, "sit_back");
        // SitSide and SitSide_WithoutTail share "sit_side", and SitSide_ShakeHand and
        // SitSide_ShakeHandWithoutTail share "sit_side_shake_hand". Each WithoutTail action
        // repeats its partner's part entries except the Tail entry. "sit_side_shake_hand" is also
        // the accessory key that sends the right-hand accessory to HandFrontRight.
        _RegisterAnime(CharaAnime.SitSide, "sit_side");
        _RegisterAnime(CharaAnime.Sit3, "sit_front", "sit_back");
        // "facility00body" is also Facility_DAIRY's body. HalloweenPan copies Dairy's four hand
        // and mask clips, and in the later tool block it plays Dairy's spatula clip
        // "facility00spatula" on "HALLOWEENPANROD" instead of "DAIRY1".
        _RegisterAnime(CharaAnime.HalloweenPan, "facility00body");
        _RegisterAnime(CharaAnime.SitSide_ShakeHand, "sit_side_shake_hand");
        _RegisterAnime(CharaAnime.SitSide_WithoutTail, "sit_side");
        _RegisterAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "sit_side_shake_hand");
        // Tamaire drives its own "TamaireTama" object alongside a leg, both front hands and the
        // mask. Every clip carries the "tamaire_" prefix.
        _RegisterAnime(CharaAnime.Tamaire, "tamaire_body");
        // GladPose drives the same five objects as Glad (two hands, the mask and two legs), but
        // with its own "glad_pose_" clips.
        _RegisterAnime(CharaAnime.GladPose, "glad_pose");
        // SwingDownArms and KeepSwingUpArms are front/back pairs. Each front view drives two hands
        // and a mask, and each back view adds Tail and uses a "_Mask" clip in place of
        // "_HandBackMask".
        _RegisterAnime(CharaAnime.SwingDownArms, "swingDownArmFront", "swingDownArmBack");
        _RegisterAnime(CharaAnime.KeepSwingUpArms, "KeepSwingUpArmsFront", "KeepSwingUpArmsBack");
        // TeaPourBegin and TeaPourEnd drive both front hands and a HandMask. TeaPourMiddle drives
        // only the two hands, so it has no mask entry in this table.
        _RegisterAnime(CharaAnime.TeaPourBegin, "tea_pour_body_begin");
        _RegisterAnime(CharaAnime.TeaPourMiddle, "tea_pour_body_middle");
        _RegisterAnime(CharaAnime.TeaPourEnd, "tea_pour_body_end");
        // SigPose drives two hands and a mask, while SigPoseReserve drives only the two hands. The
        // reflection versions repeat these entries exactly and add a "Reflection" clip with the
        // same name as the body.
        _RegisterAnime(CharaAnime.SigPose, "sig_pose");
        _RegisterAnime(CharaAnime.SigPoseReserve, "sig_pose_reserve");
        // SitShake uses the tea body "tea_shake_body" and drives both front hands and a mask with
        // "tea_shake_" clips. It is distinct from SitShakeBack, which has its own body and
        // Front/Back pairs.
        _RegisterAnime(CharaAnime.SitShake, "tea_shake_body");
        // "paint_back" is the body of Paint, PaintNonBlush, HotWaterItaBack and StarCake... no: of
        // Paint, PaintNonBlush and HotWaterItaBack. All three drive HandFrontRight and Tail with
        // "paint_back_hand" and "paint_back_tail". Paint adds the "PaintBrush" tool and, later,
        // "PaintHand". PaintNonBlush has no brush. HotWaterItaBack adds "ITABack" and "PaintHand".
        _RegisterAnime(CharaAnime.Paint, "paint_back");
        // Only the front eat actions have part entries; EatBackBegin, EatBackMiddle and EatBackEnd
        // have a body name and nothing else. EatBegin and EatMiddle drive both hands and a mask,
        // while EatEnd and EatWait drive only the right hand and the mask.
        _RegisterAnime(CharaAnime.EatBegin, "eat_body_front_begin");
        _RegisterAnime(CharaAnime.EatMiddle, "eat_body_front_middle");
        _RegisterAnime(CharaAnime.EatEnd, "eat_body_front_end");
        _RegisterAnime(CharaAnime.EatWait, "eat_body_front_wait");
        _RegisterAnime(CharaAnime.EatBackBegin, "eat_body_back_begin");
        _RegisterAnime(CharaAnime.EatBackMiddle, "eat_body_back_middle");
        _RegisterAnime(CharaAnime.EatBackEnd, "eat_body_back_end");
        _RegisterAnime(CharaAnime.CustomerEatMiddle, "customer_eat_body_front_middle");
        // BackFlip and the other single-name actions that never appear in _RegisterToolAnime, such
        // as Sitdown's neighbours SitShakeBack aside, have no part clips in this constructor.
        // BackFlip is one of them.
        _RegisterAnime(CharaAnime.BackFlip, "backflip");
        // ShopStop's two part entries are Front only, with its own "shopstop" clips on
        // HandFrontRight and HandMask, even though the body name is single. No Back entry is
        // registered for it here.
        _RegisterAnime(CharaAnime.ShopStop, "shopstop");
        // EatFood and EatFoodWait share "bbqbaseNonLoop". EatFood drives the hand and Head with
        // NonLoop clips, while EatFoodWait drives only the hand, with "bbqteWait".
        // "bbqbaseNonLoop" is also an accessory key that sends the right-hand accessory to
        // HandFrontRight.
        _RegisterAnime(CharaAnime.EatFood, "bbqbaseNonLoop");
        _RegisterAnime(CharaAnime.EatFoodWait, "bbqbaseNonLoop");
        // Ride drives both front hands with "ride_hand_left" and "ride_hand_right". The body name
        // is single, so both facings play "ride".
        _RegisterAnime(CharaAnime.Ride, "ride");
        // RingBell and the three SwingWoodenHammer phases use the joya bodies, and their part
        // entries use the joya-style object names described further down. SwingWoodenHammerBegin
        // has no HandLeftBack entry; the other three each drive all five objects, HandTool
        // included.
        _RegisterAnime(CharaAnime.RingBell, "joya");
        // Lay's front view drives a hand on each side, a leg and "Head". Its back view drives
        // "HeadBack", Tail, and a HandMask whose clip is "layBack_HeadMask".
        _RegisterAnime(CharaAnime.Lay, "lay", "layBack");
        _RegisterAnime(CharaAnime.SwingWoodenHammerBegin, "joyaBegin");
        _RegisterAnime(CharaAnime.SwingWoodenHammer, "joya_pre");
        _RegisterAnime(CharaAnime.SwingWoodenHammerAct, "joya_performance");
        // Rickshaw and Standby_Rickshaw have one body name each and drive the same three objects
        // (right hand, right leg, mask) with their own clips.
        _RegisterAnime(CharaAnime.Rickshaw, "rickshaw_anim");
        _RegisterAnime(CharaAnime.Standby_Rickshaw, "standby_rickshaw");
        // LieProne has one body name, but all four of its part entries are Front. This table
        // therefore has no LieProne part clips for the back view.
        _RegisterAnime(CharaAnime.LieProne, "lieprone");
        // Pickup and Put each drive the right hand and the tail. Put's two clips are copied by
        // StarCake_Back_03, which also takes the "put" body.
        _RegisterAnime(CharaAnime.Pickup, "pickup");
        _RegisterAnime(CharaAnime.Put, "put");
        // SkiTurnLeft and SkiTurnRight share "ski_turn", and SkiLeft and SkiRight share
        // "ski_left". With the identical part entries further down, each left action and its right
        // action hold the same data in these tables.
        _RegisterAnime(CharaAnime.SkiTurnLeft, "ski_turn");
        _RegisterAnime(CharaAnime.SkiTurnRight, "ski_turn");
        _RegisterAnime(CharaAnime.SkiJump, "SkiJump");
        // CrawlFront drives Head and CrawlBack drives Tail, each with a hand and a leg. All their
        // entries are Both, since each facing is a separate action here.
        _RegisterAnime(CharaAnime.CrawlFront, "crawlFront");
        _RegisterAnime(CharaAnime.CrawlBack, "crawlBack");
        _RegisterAnime(CharaAnime.SkiLeft, "ski_left");
        _RegisterAnime(CharaAnime.SkiRight, "ski_left");
        // RopeClimbing drives "Body", HandBackRight, LegBackRight and Tail, which makes it one of
        // the few actions here that animate the Body object (SitBack and Sit3's back view are the
        // others).
        _RegisterAnime(CharaAnime.RopeClimbing, "ropeClimbing");
        // The three truck actions drive "TruckHand", "TruckLeg" and "TruckEar" with "_Begin",
        // plain or "_End" clips. Begin and the plain throw also drive "TruckTail"; TruckEnd has no
        // TruckTail entry.
        _RegisterAnime(CharaAnime.TruckThrow, "truck_Base");
        _RegisterAnime(CharaAnime.TruckBegin, "truck_Base_Begin");
        _RegisterAnime(CharaAnime.TruckEnd, "truck_Base_End");
        // These reuse the Jump1 to Jump3 body pairs, but none of their hand, mask or tail entries.
        // Their only part entry is "truck_Scoop" on "TruckScoop". JumpWithScoop3 gets that entry
        // in two places.
        _RegisterAnime(CharaAnime.JumpWithScoop1, "jumpFront01", "jumpBack01");
        _RegisterAnime(CharaAnime.JumpWithScoop2, "jumpFront02", "jumpBack02");
        _RegisterAnime(CharaAnime.JumpWithScoop3, "jumpFront03", "jumpBack03");

        // Reflection actions get one body name each rather than a front/back pair, because each
        // facing is its own action, e.g. ReflectionWaitFront and ReflectionWaitBack.
        _RegisterAnime(CharaAnime.ReflectionWaitFront, "waitflont");
        // Each reflection action's part entries copy the normal action's clips for one facing, as
        // Both. ReflectionWaitBack, for example, gets Wait's three back-view clips, Tail included,
        // plus a "Reflection" clip named after the body.
        _RegisterAnime(CharaAnime.ReflectionWaitBack, "waitback");
        _RegisterAnime(CharaAnime.ReflectionWalkFront, "walk");
        _RegisterAnime(CharaAnime.ReflectionWalkBack, "backwalk");
        _RegisterAnime(CharaAnime.ReflectionGlad, "glad_01");
        _RegisterAnime(CharaAnime.ReflectionCrouch, "crouch");
        // The reflection sleep actions copy the four limb clips of SleepBegin and SleepEnd and the
        // two of Sleeping. Unlike the normal sleep actions, they have no HandMask entry registered
        // here.
        _RegisterAnime(CharaAnime.ReflectionSleepBegin, "sleepBegin_01");
        _RegisterAnime(CharaAnime.ReflectionSleepEnd, "sleepEnd_01");
        _RegisterAnime(CharaAnime.ReflectionSleeping, "sleeping_01");
        _RegisterAnime(CharaAnime.ReflectionSigPose, "sig_pose");
        _RegisterAnime(CharaAnime.ReflectionSigPoseReserve, "sig_pose_reserve");
        // The six reflection jumps each take one half of a Jump1 to Jump3 pair. Their part entries
        // copy that facing's entries from the same jump as Both. For example, ReflectionJumpBack2
        // gets Jump2's back hands and tail.
        _RegisterAnime(CharaAnime.ReflectionJumpFront1, "jumpFront01");
        _RegisterAnime(CharaAnime.ReflectionJumpBack1, "jumpBack01");
        _RegisterAnime(CharaAnime.ReflectionJumpFront2, "jumpFront02");
        _RegisterAnime(CharaAnime.ReflectionJumpBack2, "jumpBack02");
        _RegisterAnime(CharaAnime.ReflectionJumpFront3, "jumpFront03");
        _RegisterAnime(CharaAnime.ReflectionJumpBack3, "jumpBack03");
        _RegisterAnime(CharaAnime.ReflectionHalfSittingBack, "halfSittingBack");

        // Only RopeHangOnFront has part entries. They use the DestroyHandRight and DestroyHandLeft
        // objects that Pickaxe and Kuwa also drive. RopeHangOnBack has a body name only.
        _RegisterAnime(CharaAnime.RopeHangOnFront, "ropeHangOnFront");
        _RegisterAnime(CharaAnime.RopeHangOnBack, "ropeHangOnBack");

        // SitWithFloat takes Sit2's body pair and Sit2's Front and Back part clips one for one. On
        // top of those, the float clip "POOLSTREAM_float" goes on HandTool.
        _RegisterAnime(CharaAnime.SitWithFloat, "sit", "sitback");
        // The back name "SplashEndBack" comes with "SplashEndBack_" hand, leg and tail clips, and
        // the front view uses its own "SitWithBall_Front_" clips. Each facing also drives a ball
        // on HandTool and a "Water" object, which is a fixedColorObjects key.
        _RegisterAnime(CharaAnime.SitWithBall, "SitWithBall_Front_body", "SplashEndBack");
        // The two hand-firework actions have body names only; no part, sound or accessory entry
        // names them.
        _RegisterAnime(CharaAnime.HandFireWork_PrePare, "handfirework_prepare");
        _RegisterAnime(CharaAnime.HandFireWork_Active, "handfirework_active");
        // Torch plays the "watering" body. In the later blocks it also gets Watering's hand and
        // mask clips and its own "Torch" tool, which is a fixedColorObjects key; it has no Water
        // or can entry.
        _RegisterAnime(CharaAnime.Torch, "watering");
        _RegisterAnime(CharaAnime.TontonBack, "smoked");
        // "cookingbase" is the body of Trumpet, Facility_KITCHEN and Facility_MUSHROOMSHOP. All
        // three drive HandFrontLeft and HandFrontRight with "hand_left" and "hand_right", and
        // "cookingbase" has accessory entries sending each hand's accessory to those same objects.
        _RegisterAnime(CharaAnime.Trumpet, "cookingbase");
        // The two referee actions use separate "Fast" bodies, and their part entries follow the
        // slot reuse explained further down, with "Fast" added to each clip name.
        _RegisterAnime(CharaAnime.SumouReferee, "SumoRefereeBody");
        _RegisterAnime(CharaAnime.SumouRefereeFast, "SumoRefereeFastBody");
        // HotWaterItaFront reuses the bread-factory body and its two hand clips, and
        // HotWaterItaBack reuses the paint body with Paint's hand and tail clips. Each adds its
        // own board object, "ITAFront" or "ITABack".
        _RegisterAnime(CharaAnime.HotWaterItaFront, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.HotWaterItaBack, "paint_back");
        // BellHammer's body "bell_pre" comes with joya-style part names further down. It drives
        // the two hands, the leg and the tail, and has no HandTool entry.
        _RegisterAnime(CharaAnime.BellHammer, "bell_pre");
        // Jyareru, JyareruLoop and JyareruLoopWait each drive an arm, a head and a leg object,
        // with clips named by phase ("Loop", "LoopWait").
        _RegisterAnime(CharaAnime.Jyareru, "jyareru");
        _RegisterAnime(CharaAnime.JyareruLoop, "jyareruLoop");
        // PastelBubble uses the "smoothie" body, Facility_SMOOTHIE's two hand slots and its leg
        // clip. In place of Facility_SMOOTHIE's "SMOOTHIE2" entry it has "pastelBubbleAnime".
        _RegisterAnime(CharaAnime.PastelBubble, "smoothie");
        _RegisterAnime(CharaAnime.JyareruLoopWait, "jyareruLoopWait");
        // PauseSuccess has a single part entry, "PauseSuccess_Hand" on "FishingHand", so its other
        // limbs follow the body clip alone.
        _RegisterAnime(CharaAnime.PauseSuccess, "PauseSuccess");
        _RegisterAnime(CharaAnime.DrumsetPauseNoTool, "drumset_Pause_body");
        // PianoPause has a body name but none of Piano's Front/Back hand and tail entries.
        _RegisterAnime(CharaAnime.PianoPause, "pianoPause");
        // PutTop drives the right hand, the right leg and the tail with its own "PutTop" clips.
        _RegisterAnime(CharaAnime.PutTop, "PutTop");

        // The fast eat actions mirror EatFood and EatFoodWait, with "Fast" in every clip name and
        // a shared "bbqbaseFastNonLoop" body. Unlike "bbqbaseNonLoop", that body has no accessory
        // entry.
        _RegisterAnime(CharaAnime.EatFoodFast, "bbqbaseFastNonLoop");
        _RegisterAnime(CharaAnime.EatFoodFastWait, "bbqbaseFastNonLoop");

        // These come in pairs, each with a "_Turn" twin whose body name adds "Turn". None of the
        // eighteen actions from here to the pose-and-headbang twins has a part, sound or accessory
        // entry.
        _RegisterAnime(CharaAnime.FunassyiWaitFront, "FunassyiWaitFront");
        _RegisterAnime(CharaAnime.FunassyiWaitFront_Turn, "FunassyiWaitFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiWaitBack, "FunassyiWaitBack");
        _RegisterAnime(CharaAnime.FunassyiWaitBack_Turn, "FunassyiWaitBackTurn");
        _RegisterAnime(CharaAnime.FunassyiWalkFront, "FunassyiWalkFront");
        _RegisterAnime(CharaAnime.FunassyiWalkFront_Turn, "FunassyiWalkFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiWalkBack, "FunassyiWalkBack");
        _RegisterAnime(CharaAnime.FunassyiWalkBack_Turn, "FunassyiWalkBackTurn");
        _RegisterAnime(CharaAnime.FunassyiRunFront, "FunassyiRunFront");
        _RegisterAnime(CharaAnime.FunassyiRunFront_Turn, "FunassyiRunFrontTurn");
        _RegisterAnime(CharaAnime.FunassyiRunBack, "FunassyiRunBack");
        _RegisterAnime(CharaAnime.FunassyiRunBack_Turn, "FunassyiRunBackTurn");
        _RegisterAnime(CharaAnime.FunassyiJump, "FunassyiJump");
        _RegisterAnime(CharaAnime.FunassyiJump_Turn, "FunassyiJumpTurn");
        _RegisterAnime(CharaAnime.FunassyiPose, "FunassyiPose");
        _RegisterAnime(CharaAnime.FunassyiPose_Turn, "FunassyiPoseTurn");
        _RegisterAnime(CharaAnime.FunassyiHeadBanging, "FunassyiHeadBanging");
        _RegisterAnime(CharaAnime.FunassyiHeadBanging_Turn, "FunassyiHeadBangingTurn");
        // These four are the only actions in this group with part entries. They drive front hands,
        // a front leg and, except the pose action, "Head".
        _RegisterAnime(CharaAnime.FunassyiJumpNyanko, "FunassyiJumpNyanko");
        _RegisterAnime(CharaAnime.FunassyiPoseNyanko, "FunassyiPoseNyanko");
        _RegisterAnime(CharaAnime.FunassyiHeadBangingNyanko, "FunassyiHeadBangingNyanko");
        _RegisterAnime(CharaAnime.FunassyiJumpNyankoSequence, "FunassyiJumpNyankoSequence");
        // These six actions pair front and back names for glad, jump, wait and walk; the sitdown
        // and situp actions have one name each. None of them has part entries here.
        _RegisterAnime(CharaAnime.Rascal_Glad,"RascalGladfront","RascalGladback");
        _RegisterAnime(CharaAnime.Rascal_Jump, "RascalJumpfront", "RascalJumpback");
        _RegisterAnime(CharaAnime.Rascal_Sitdown, "RascalSitFront");
        _RegisterAnime(CharaAnime.Rascal_Situp, "RascalSitup");
        _RegisterAnime(CharaAnime.Rascal_Wait, "RascalWaitfront", "RascalWaitback");
        _RegisterAnime(CharaAnime.Rascal_Walk, "RascalWalkfront", "RascalWalkback");


        // BrideBow drives both front hands and the right leg. Its left-hand object gets the
        // "BrideBow_HandBack" clip.
        _RegisterAnime(CharaAnime.BrideBow, "BrideBow");
        // CatPlay drives the mask, the right hand and the left leg with "catPlay" clips.
        _RegisterAnime(CharaAnime.CatPlay, "catPlay");
        // RainCoat's body and clips are spelled "raincort", so every part name for it has to use
        // that spelling to match its clips.
        _RegisterAnime(CharaAnime.RainCoat, "raincort");
        // Orihiko registers two entries on "Head", "orihikoKira" and "orihikoStar", so two clips
        // target one object for this action, as PANCAKESHOP0 does for Facility_PANCAKESHOP.
        _RegisterAnime(CharaAnime.Orihiko, "orihiko");
        // The three actions here drive arms, "Head" and a leg. The Cossack action drives one arm
        // and no right-hand object, and the handclap action has no Head entry.
        _RegisterAnime(CharaAnime.GachaMukPose, "Gachamuku");
        _RegisterAnime(CharaAnime.GachaMukCossack, "Cossack");
        _RegisterAnime(CharaAnime.GachaMukHandclap, "Handclap");
        // Balloon drives only the two front hands, leaving the rest of the body to "balloonCat".
        _RegisterAnime(CharaAnime.Balloon, "balloonCat");
        // HipDance drives the left hand, "Head", the left leg and the tail.
        _RegisterAnime(CharaAnime.HipDance, "HipDance");
        // SwimStart, SwimLoop and SwimEnd each drive the front-left arm and "Head". Start and End
        // also drive the front-left leg, and Loop adds a water object.
        _RegisterAnime(CharaAnime.SwimStart, "SwimStart");
        _RegisterAnime(CharaAnime.SwimLoop, "SwimLoop");
        _RegisterAnime(CharaAnime.SwimEnd, "SwimEnd");
        _RegisterAnime(CharaAnime.LegSwing, "LegSwing");
        // The splash actions drive a safety-bar object along with a hand, "Head" and a leg.
        // SplashEnd uses "SPLASH_BAR_END" instead of "SPLASH_BAR", and adds a mask and tail but no
        // Head.
        _RegisterAnime(CharaAnime.Splash, "Splash");
        _RegisterAnime(CharaAnime.SplashScared, "SplashScared");
        _RegisterAnime(CharaAnime.SplashEnd, "SplashEnd");
        _RegisterAnime(CharaAnime.SplashBegin, "SplashBegin");
        _RegisterAnime(CharaAnime.SplashMiddle, "SplashMiddle");
        _RegisterAnime(CharaAnime.SplashScaredBegin, "SplashScaredBegin");
        _RegisterAnime(CharaAnime.SplashScaredMiddle, "SplashScaredMiddle");
        // The six roller-coaster phases drive different subsets of hands, legs, Head and tail.
        // Only the scared phases and no calm phase drive "Head".
        _RegisterAnime(CharaAnime.RollerCoasterBegin, "RollerCoasterBegin");
        _RegisterAnime(CharaAnime.RollerCoasterMiddle, "RollerCoasterMiddle");
        _RegisterAnime(CharaAnime.RollerCoasterEnd, "RollerCoasterEnd");
        _RegisterAnime(CharaAnime.RollerCoasterScaredBegin, "RollerCoasterScaredBegin");
        _RegisterAnime(CharaAnime.RollerCoasterScaredMiddle, "RollerCoasterScaredMiddle");
        _RegisterAnime(CharaAnime.RollerCoasterScaredEnd, "RollerCoasterScaredEnd");
        // The two yukata actions share "YukataA" and five of their six part clips. Only the
        // "YUKATA_FAN_PIC" clip differs: "YukataFanPicA" for the goldfish action and
        // "YukataFanPicB" for the firework action.
        _RegisterAnime(CharaAnime.YukataGoldFish, "YukataA");
        _RegisterAnime(CharaAnime.YukataFireWork, "YukataA");
        // Lottery's three clips are copied unchanged by GiveBamboo, which adds the "Bamboograss"
        // object.
        _RegisterAnime(CharaAnime.Lottery, "Lottery");
        // MikoshiBegin and MikoshiEnd drive the same right hand and right leg as Mikoshi, with
        // "Pre" and "PreEnd" clips.
        _RegisterAnime(CharaAnime.Mikoshi, "Mikoshi");
        // Scooping plays "Scooping_Poi" on the "kumade" object, which is a fixedColorObjects key
        // it shares with Gathering's rake.
        _RegisterAnime(CharaAnime.Scooping, "Scooping");
        _RegisterAnime(CharaAnime.MikoshiBegin, "MikoshiBegin");
        _RegisterAnime(CharaAnime.MikoshiEnd, "MikoshiEnd");
        // Unlike Pickaxe and Kuwa, DestroyNoTool drives the ordinary front hands rather than the
        // DestroyHand objects, and no tool.
        _RegisterAnime(CharaAnime.DestroyNoTool, "DestroyNoTool");
        // "Witch" is also PetalFront's body. PetalFront's part entries are Witch's, without
        // "WITCH_OPTION".
        _RegisterAnime(CharaAnime.Witch, "Witch");
        // "bbqbase" serves BBQPotate, SuiteStick and Facility_BBQGRILL. Each drives BBQGRILL0 and
        // BBQGRILL1 with "bbqte" and "bbqme" plus a hand mask, and they differ only in the
        // BBQGRILL2 clip. "bbqbase" is also the accessory key that sends the right hand to
        // BBQGRILL0.
        _RegisterAnime(CharaAnime.BBQPotate, "bbqbase");
        // CycleMove drives BlenderLegRight and HandFrontLeft with the same clips as
        // Facility_BLENDER's first two entries. CycleBegin uses its own "CycleBegin" clips on
        // those objects.
        _RegisterAnime(CharaAnime.CycleBegin, "CycleBegin");
        _RegisterAnime(CharaAnime.CycleMove, "CycleMove");
        _RegisterAnime(CharaAnime.JumpThrough, "JumpThrough");
        _RegisterAnime(CharaAnime.PaintNonBlush, "paint_back");
        // Battledore's mask and hand clips are copied by StarCake_Front_00, which also takes the
        // "battledore" body but not the board on "WateringCan".
        _RegisterAnime(CharaAnime.Battledore, "battledore");
        _RegisterAnime(CharaAnime.StrikeWithHammer, "strikeWithHammer");
        _RegisterAnime(CharaAnime.PairDance, "PairDance");
        // GiveBamboo and BambooBack_NoTool share "Bamboo". Only GiveBamboo has part entries:
        // Lottery's clips plus "Bamboograss".
        _RegisterAnime(CharaAnime.GiveBamboo, "Bamboo");
        // GiveBambooWait takes Wait's pair and Wait's five part entries split by facing, plus
        // "BamboograssWait" as a Both entry.
        _RegisterAnime(CharaAnime.GiveBambooWait, "waitflont", "waitback");
        // HalfSittingStrokeBack's two "NoLoop" clips are copied by StarCake_Low_Back_02, which
        // also uses "smokedNoLoop" as its body.
        _RegisterAnime(CharaAnime.HalfSittingStrokeBack, "smokedNoLoop");

        // Each StarCake action borrows a body name from another action and, in its part entries,
        // some or all of that action's clips. For example, StarCake_Front_00 takes "battledore"
        // with Battledore's mask and hand but not the board.
        _RegisterAnime(CharaAnime.StarCake_Front_00, "battledore");
        _RegisterAnime(CharaAnime.StarCake_Front_01, "watering");
        _RegisterAnime(CharaAnime.StarCake_Front_02, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.StarCake_Back_01, "lure");
        _RegisterAnime(CharaAnime.StarCake_Back_02, "touch");
        _RegisterAnime(CharaAnime.StarCake_Back_03, "put");

        // StarCake_Front_03 uses the candy-maker body with Facility_CANDYMAKER's arms and head,
        // leaving out "CANDYMAKER_CANDY". StarCake_Back_00 likewise takes the bakery body and
        // Facility_BAKERY's hand and tail, without "BAKERY0".
        _RegisterAnime(CharaAnime.StarCake_Front_03, "CandyMakerBase");
        _RegisterAnime(CharaAnime.StarCake_Back_00, "bekary");
        // StarCake_Front_05 uses "ice" with Facility_ICECREAMMAKER's "icehand" and mask, but not
        // its "bowl" entry on ICECREAMMAKER0.
        _RegisterAnime(CharaAnime.StarCake_Front_05, "ice");
        // StarCake_Low_Front_00 copies both of Hammer's entries, the "hamme" tool included.
        // Low_Front_01 takes Gathering's mask, leg and hand entries without "kumade", and
        // Low_Front_02 takes the smoothie hands and leg without SMOOTHIE2.
        _RegisterAnime(CharaAnime.StarCake_Low_Front_00, "build_02");
        _RegisterAnime(CharaAnime.StarCake_Low_Front_01, "gathering");
        _RegisterAnime(CharaAnime.StarCake_Low_Front_02, "smoothie");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_00, "smoked");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_01, "pickupAndPut");
        _RegisterAnime(CharaAnime.StarCake_Low_Back_02, "smokedNoLoop");



        // Each of the four hammer-throw actions drives HandFrontLeft and "HandTool", and the fast
        // ones add "_Fast" to both clips. Front and back are separate actions, so all their
        // entries are Both.
        _RegisterAnime(CharaAnime.HammerThrow_Front_Turn, "HammerThrow_Front_Turn");
        _RegisterAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HammerThrow_Front_Turn_Fast");
        _RegisterAnime(CharaAnime.HammerThrow_Back_Turn, "HammerThrow_Back_Turn");
        _RegisterAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HammerThrow_Back_Turn_Fast");

        // ToyWorkShopFront drives the mask and the right hand with "ToyWorkShopFront" clips.
        _RegisterAnime(CharaAnime.ToyWorkShopFront, "ToyWorkShopFront");

        // BambooBack_NoTool shares GiveBamboo's body name but has no part entries in this
        // constructor.
        _RegisterAnime(CharaAnime.BambooBack_NoTool, "Bamboo");
        _RegisterAnime(CharaAnime.SuiteStick, "bbqbase");

        // StackFront drives the right hand, "Head" and the right leg with "stackFront" clips.
        _RegisterAnime(CharaAnime.StackFront, "stackFront");
        _RegisterAnime(CharaAnime.PetalFront, "Witch");

        _RegisterAnime(CharaAnime.CinderellaDance, "CinderellaDance");
        // The two ring actions each drive the mask and the right hand, with "RingStart_" or
        // "RingWait_" clips.
        _RegisterAnime(CharaAnime.AquaStage_RingStart, "AquaStage_RingStart");
        _RegisterAnime(CharaAnime.AquaStage_RingWait, "AquaStage_RingWait");
        // The "One" clips go with BBQGrill_NoSpit and the plain ones with BBQGrill_NoSpitWait.
        // Both bodies, "SpitBaseOne" and "SpitBase", are accessory keys that send the right hand
        // to BBQGRILL0.
        _RegisterAnime(CharaAnime.BBQGrill_NoSpit, "SpitBaseOne");
        _RegisterAnime(CharaAnime.BBQGrill_NoSpitWait, "SpitBase");

        // Hungry has a single part entry, "HungryArmRight" on HandBackRight.
        _RegisterAnime(CharaAnime.Hungry, "Hungry");

        // SlideFront drives "Head" and SlideBack drives the tail, each along with the right hand
        // and right leg.
        _RegisterAnime(CharaAnime.SlideFront, "slideFront");
        _RegisterAnime(CharaAnime.SlideBack, "slideBack");

        // Worship uses "floristMain". Its part entries are Facility_FLORIST's three limb clips
        // without "FLORIST0".
        _RegisterAnime(CharaAnime.Worship, "floristMain");


        // Most facility bodies are their own, but several share: CAKEOVEN uses ICECREAMMAKER's
        // "ice" and "iceStart", GELATOSHOP uses "oden", SCOOPFACTORY uses "breadfactory_nyan" and
        // MUSHROOMSHOP uses "cookingbase".
        _RegisterAnime(CharaAnime.Facility_BAKERY, "bekary");
        _RegisterAnime(CharaAnime.Facility_DAIRY, "facility00body");
        // Facility_FRYER and Facility_FRYERStart both drive "FRYER0", with "flyerNet" and
        // "flyerNetStart". The start action drives only the left hand besides the net.
        _RegisterAnime(CharaAnime.Facility_FRYER, "flyer");
        _RegisterAnime(CharaAnime.Facility_FRYERStart, "flyerStart");
        _RegisterAnime(CharaAnime.Facility_SMOKING, "smoked");
        _RegisterAnime(CharaAnime.Facility_GRILL, "grill");
        _RegisterAnime(CharaAnime.Facility_BLENDER, "mixer");
        _RegisterAnime(CharaAnime.Facility_POT, "stewpan");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKER, "ice");
        _RegisterAnime(CharaAnime.Facility_ICECREAMMAKERStart, "iceStart");
        _RegisterAnime(CharaAnime.Facility_KITCHEN, "cookingbase");
        _RegisterAnime(CharaAnime.Facility_CAKEOVEN, "ice");
        _RegisterAnime(CharaAnime.Facility_CAKEOVENStart, "iceStart");
        // Facility_TOFUFACTORY drives a dedicated "TofuHandLeft" object rather than HandFrontLeft,
        // alongside the right hand, the left leg and "TOFUFACTORY0".
        _RegisterAnime(CharaAnime.Facility_TOFUFACTORY, "tofu_main");
        _RegisterAnime(CharaAnime.Facility_STEAMER, "destroy_steamer");
        _RegisterAnime(CharaAnime.Facility_HAMBURGERSHOP, "humMain");
        _RegisterAnime(CharaAnime.Facility_PANCAKESHOP, "pancake");
        _RegisterAnime(CharaAnime.Facility_SMOOTHIE, "smoothie");
        _RegisterAnime(CharaAnime.Facility_FISHBAITFACTORY, "lure");
        _RegisterAnime(CharaAnime.Facility_BREADFACTORY, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.Facility_BBQGRILL, "bbqbase");
        _RegisterAnime(CharaAnime.Facility_SUSHISHOP, "sushi");
        _RegisterAnime(CharaAnime.Facility_SANDWICHFACTORY, "sandwich");
        _RegisterAnime(CharaAnime.Facility_ODENSTAND, "oden");
        _RegisterAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "ChoclateFondueBody");
        _RegisterAnime(CharaAnime.Facility_FLORIST, "floristMain");
        _RegisterAnime(CharaAnime.Facility_SCOOPFACTORY, "breadfactory_nyan");
        _RegisterAnime(CharaAnime.Facility_JEWELRYSTUDIO, "jewelry_studio");
        _RegisterAnime(CharaAnime.Facility_RYOTEI, "Ryoutei");
        _RegisterAnime(CharaAnime.Facility_FLOURSHOP, "Okonomiyaki");
        _RegisterAnime(CharaAnime.Facility_CANDYMAKER, "CandyMakerBase");
        _RegisterAnime(CharaAnime.Facility_DONUTSHOP, "donutshop_body");
        _RegisterAnime(CharaAnime.Facility_SOUPSHOP, "soupshop_body");
        _RegisterAnime(CharaAnime.Facility_CREPESHOP, "crepeshop_body");
        _RegisterAnime(CharaAnime.Facility_RAMENSHOP, "ramenshop_body");
        // Facility_DRESSMAKER and Facility_DRESSMAKER_PRE drive the right hand and the tail, and
        // only the main action also drives "Head".
        _RegisterAnime(CharaAnime.Facility_DRESSMAKER, "DressMaker");
        _RegisterAnime(CharaAnime.Facility_DRESSMAKER_PRE, "DressMaker_Pre");
        _RegisterAnime(CharaAnime.Facility_BENTO, "Bento");
        _RegisterAnime(CharaAnime.Facility_PASTASHOP, "PastaShopBody");
        _RegisterAnime(CharaAnime.Facility_GELATOSHOP, "oden");
        _RegisterAnime(CharaAnime.Facility_MUSHROOMSHOP, "cookingbase");


        // Part animations for each action. Front entries apply to the front view, Back entries to
        // the back view, and Both entries to either view.
        _RegisterToolAnime(CharaAnime.Wait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Wait, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.ShopStop, "HandFrontRight", "shopstopHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.ShopStop, "HandMask", "shopstopHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Wait, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Wait, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Wait, "Tail", "waitBackTail", ToolAnimeType.Back);

        // Walk's four clips, split by facing, are copied exactly by EyeWalk and HeartbrokenWalk.
        // ReflectionWalkFront and ReflectionWalkBack copy the front half and the back half as
        // Both.
        _RegisterToolAnime(CharaAnime.Walk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Walk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Walk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Walk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Walk, "Tail", "backwalkTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.EyeWalk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.EyeWalk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.EyeWalk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.EyeWalk, "Tail", "backwalkTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Run, "HandFrontRight", "runFrontHand", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Run, "HandBackLeft", "runFrontHandBackFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Run, "HandMask", "runFrontHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Run, "HandFrontRight", "runBackHand", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Run, "HandMask", "runBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Run, "Tail", "runBackTail", ToolAnimeType.Back);

        // In the tumble front views the head child is "Head"; in the back views it is "HeadBack".
        // Each name must match the object that exists for that facing.
        _RegisterToolAnime(CharaAnime.Tumble, "HandBackLeft", "tumbleFrontHandLeft_00", ToolAnimeType.Front);
        // In the front view all four tumble actions drive the same five objects: left hand, right
        // hand, right leg, Head and Tail, each with its own suffixed clip.
        _RegisterToolAnime(CharaAnime.Tumble, "HandFrontRight", "tumbleFrontHandRight_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "LegFrontRight", "tumbleFrontLegRight_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "Head", "tumbleFrontHeadFront_00", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble, "Tail", "tumbleFrontTail_00", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Tumble1, "HandBackLeft", "tumbleFrontHandLeft_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandFrontRight", "tumbleFrontHandRight_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "LegFrontRight", "tumbleFrontLegRight_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "Head", "tumbleFrontHeadFront_01", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble1, "Tail", "tumbleFrontTail_01", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Tumble2, "HandBackLeft", "tumbleFrontHandLeft_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandFrontRight", "tumbleFrontHandRight_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegFrontRight", "tumbleFrontLegRight_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "Head", "tumbleFrontHeadFront_02", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Tumble2, "Tail", "tumbleFrontTail_02", ToolAnimeType.Front);

        // TumbleNow's front view matches the other tumbles. Its back view has no HandBackLeft or
        // HandMask entry and adds "Water", a fixedColorObjects key.
        _RegisterToolAnime(CharaAnime.TumbleNow, "HandBackLeft", "tumbleFrontHandLeft_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "HandFrontRight", "tumbleFrontHandRight_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "LegFrontRight", "tumbleFrontLegRight_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Head", "tumbleFrontHeadFront_Now", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Tail", "tumbleFrontTail_Now", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.TumbleNow, "HandFrontRight", "tumbleBackHandRight_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "LegFrontRight", "tumbleBackLegRight_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "HeadBack", "tumbleBackHeadFront_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Tail", "tumbleBackTail_Now", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.TumbleNow, "Water", "tumbleBackWater_Now", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Tumble, "HandBackLeft", "tumbleBackHandLeft_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandFrontRight", "tumbleBackHandRight_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "LegFrontRight", "tumbleBackLegRight_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HeadBack", "tumbleBackHeadFront_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "Tail", "tumbleBackTail_00", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble, "HandMask", "tumbleBack_HandBackMask_00", ToolAnimeType.Back);
        // This LegMask entry is filed under Tumble2 although it sits among the Tumble entries.
        // Tumble2 gets three LegMask Back entries in total, with suffixes 00, 01 and 02.
        _RegisterToolAnime(CharaAnime.Tumble2, "LegMask", "tumbleBackHeadMask_00", ToolAnimeType.Back);

        // Tumble1's back view drives six objects: the five shared by every tumble back view plus
        // the HandMask clip "tumbleBack_HandBackMask_01".
        _RegisterToolAnime(CharaAnime.Tumble1, "HandBackLeft", "tumbleBackHandLeft_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandFrontRight", "tumbleBackHandRight_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "LegFrontRight", "tumbleBackLegRight_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HeadBack", "tumbleBackHeadFront_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "Tail", "tumbleBackTail_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble1, "HandMask", "tumbleBack_HandBackMask_01", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegMask", "tumbleBackHeadMask_01", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Tumble2, "HandBackLeft", "tumbleBackHandLeft_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "HandFrontRight", "tumbleBackHandRight_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegFrontRight", "tumbleBackLegRight_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "HeadBack", "tumbleBackHeadFront_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "Tail", "tumbleBackTail_02", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Tumble2, "LegMask", "tumbleBackHeadMask_02", ToolAnimeType.Back);

        // Each sleep phase drives both front hands, both front legs and a HandMask. The mask clip
        // carries the "_01" suffix of the phase's body name, e.g. "sleepBeginHandBackMask_01" for
        // "sleepBegin_01".
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandFrontLeft", "sleepHandLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandFrontRight", "sleepHandRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "LegFrontLeft", "sleepLegLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "LegFrontRight", "sleepLegRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepBegin, "HandMask", "sleepBeginHandBackMask_01", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SleepEnd, "HandFrontLeft", "sleepHandLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "HandFrontRight", "sleepHandRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "LegFrontLeft", "sleepLegLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "LegFrontRight", "sleepLegRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepEnd, "HandMask", "sleepEndHandBackMask_01", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandFrontLeft", "sleepHandLeftChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandFrontRight", "sleepHandRightChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "LegFrontLeft", "sleepLegLeftChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "LegFrontRight", "sleepLegRightChairBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairBegin, "HandMask", "sleepChairBeginHandBackMask_01", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandFrontLeft", "sleepHandLeftChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandFrontRight", "sleepHandRightChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "LegFrontLeft", "sleepLegLeftChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "LegFrontRight", "sleepLegRightChairEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepChairEnd, "HandMask", "sleepChairEndHandBackMask_01", ToolAnimeType.Both);

        // Sleeping and SleepingOpenEye drive only the left hand and the left leg besides the mask,
        // while the begin and end phases drive both sides.
        _RegisterToolAnime(CharaAnime.Sleeping, "HandFrontLeft", "sleepingHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sleeping, "LegFrontLeft", "sleepingLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sleeping, "HandMask", "sleepingHandBackMask_01", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "HandFrontLeft", "sleepingOpenEyeHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "LegFrontLeft", "sleepingOpenEyeLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SleepingOpenEye, "HandMask", "sleepingOpenEyeHandBackMask_01", ToolAnimeType.Both);

        // FarmCare drives the right hand and the mask, and "farmCare_01" also has a right-hand
        // accessory entry pointing at HandFrontRight.
        _RegisterToolAnime(CharaAnime.FarmCare, "HandFrontRight", "farmCareHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FarmCare, "HandMask", "farmCareHandBackMask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Watering, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Watering, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);
        // "WateringCan" is a fixedColorObjects key. Battledore reuses this object for its board
        // with "battledoreBoard".
        _RegisterToolAnime(CharaAnime.Watering, "WateringCan", "wateringcan", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.WateringLong, "HandMask", "wateringlongHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "HandFrontRight", "wateringlongHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "WateringCan", "wateringcanlong", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.WateringRepeat, "HandMask", "wateringrepeatHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "HandFrontRight", "wateringrepeatHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "WateringCan", "wateringcanrepeat", ToolAnimeType.Both);

        // The DestroyHand objects are separate from the ordinary hand objects. RopeHangOnFront
        // drives the same two objects with its own clips.
        _RegisterToolAnime(CharaAnime.Pickaxe, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "pickax", "pickax", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Kuwa, "kuwa", "kuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);

        // Kine drives both front hands and its "kine" tool, all three as Both.
        _RegisterToolAnime(CharaAnime.Kine, "HandFrontRight", "kine_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kine, "HandFrontLeft", "kine_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kine, "kine", "kine", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandFrontRight", "walkHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandMask", "walkHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "HandMask", "backwalkHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.HeartbrokenWalk, "Tail", "backwalkTail", ToolAnimeType.Back);

        // Hammer drives the right hand with "buildHand" and the "hamme" tool, a fixedColorObjects
        // key. The later tool block gives it "hamme" again.
        _RegisterToolAnime(CharaAnime.Hammer, "HandFrontRight", "buildHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hammer, "hamme", "hamme", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Food, "FoodHand", "foodhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Food, "Food", "food", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Food, "Rustling", "rustling", ToolAnimeType.Both);

        // Chop drives its own hand objects, "ChopHandRight" and "ChopHandLeft", plus HandMask with
        // "chopHandLeftMask" and the "ax" tool.
        _RegisterToolAnime(CharaAnime.Chop, "ChopHandRight", "chopHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ChopHandLeft", "chopHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "HandMask", "chopHandLeftMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ax", "ax", ToolAnimeType.Both);

        // Glad's five entries are copied exactly by GladMute, ReflectionGlad and the Front side of
        // GladMute2.
        _RegisterToolAnime(CharaAnime.Glad, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Glad, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.GladMute, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladMute, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Surprise, "HandFrontLeft", "surpriseHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Surprise, "HandFrontRight", "surpriseHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Surprise, "LegFrontRight", "surpriseLegRight", ToolAnimeType.Both);

        // Each jump's front view drives a mask and one or two hands, and Jump2's also drives both
        // legs. The back views drop the mask and add Tail. Jump3 has the fewest entries: one hand
        // plus the mask in front, or the tail at the back.
        _RegisterToolAnime(CharaAnime.Jump1, "HandMask", "jumpFront01_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump1, "HandFrontRight", "jumpFront01_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump1, "HandBackLeft", "jumpFront01_HandLeft", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Jump1, "HandFrontRight", "jumpBack01_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump1, "HandBackLeft", "jumpBack01_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump1, "Tail", "jumpBack01_Tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Jump2, "HandMask", "jumpFront02_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "HandBackLeft", "jumpFront02_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "HandFrontRight", "jumpFront02_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "LegBackLeft", "jumpFront02_LegLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump2, "LegFrontRight", "jumpFront02_LegRight", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Jump2, "HandFrontRight", "jumpBack02_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump2, "HandBackLeft", "jumpBack02_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump2, "Tail", "jumpBack02_Tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Jump3, "HandMask", "jumpFront03_HandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Jump3, "HandFrontRight", "jumpFront03_HandRight", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Jump3, "HandFrontRight", "jumpBack03_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Jump3, "Tail", "jumpBack03_Tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Sitdown, "HandMask", "sitdownHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sitdown, "HandFrontRight", "sitdownHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sitdown, "LegFrontRight", "sitdownLegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Situp, "HandFrontRight", "situpHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Situp, "LegFrontRight", "situpLegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Sit, "HandFrontRight", "sitHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Sit, "LegFrontRight", "sitLegFront", ToolAnimeType.Both);

        // Dive's front and back views each drive the left hand, right hand, right leg, a head
        // object and Tail. The back view adds the two masks.
        _RegisterToolAnime(CharaAnime.Dive, "HandBackLeft", "diveFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "HandFrontRight", "diveFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "LegFrontRight", "diveFront_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "Head", "diveFront_HeadFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Dive, "Tail", "diveFront_Tail", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Dive, "HandBackLeft", "diveBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HandFrontRight", "diveBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "LegFrontRight", "diveBack_LegRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HeadBack", "diveBack_HeadFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "Tail", "diveBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "HandMask", "diveBack_HandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Dive, "LegMask", "diveBack_BackHeadMask", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Smoked, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "smokedFan", "smokedFan", ToolAnimeType.Both);

        // FishingStart is the only fishing phase that also drives an ordinary hand object,
        // HandFrontLeft. FishingFailed adds LegFrontLeft and LegBackRight.
        _RegisterToolAnime(CharaAnime.FishingStart, "FishingHand", "FishingStart_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingStart, "HandFrontLeft", "FishingStart_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Fishing, "FishingHand", "Fishing_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "FishingHand", "FishingFailed_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingSuccess, "FishingHand", "FishingSuccess_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingSuccessWait, "FishingHand", "FishingSuccessWait_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHand", "FishingCatch_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHand", "FishingCatch2_HandL", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHand", "FishingCatching_HandL", ToolAnimeType.Both);
        // The "FishingHandR" entries cover Fishing, FishingFailed, FishingCatch, FishingCatch2,
        // FishingCatching and, further down, FishWait and RepairRod. FishingStart, FishingSuccess
        // and FishingSuccessWait drive only "FishingHand".
        _RegisterToolAnime(CharaAnime.Fishing, "FishingHandR", "Fishing_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "FishingHandR", "FishingFailed_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "LegFrontLeft", "FishingFailed_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingFailed, "LegBackRight", "FishingFailed_LegBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch, "FishingHandR", "FishingCatch_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatch2, "FishingHandR", "FishingCatch2_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishingCatching, "FishingHandR", "FishingCatching_HandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PauseSuccess, "FishingHand", "PauseSuccess_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHand", "fishWaitHandR", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FishWait, "FishingHandR", "fishWaitHandL", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Crouch, "HandFrontRight", "crouch_Hand", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Drum, "BachiLeft", "BachiLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "BachiRight", "BachiRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "HandFrontLeft", "drum_leftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Drum, "HandBackRight", "drum_rightHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumNoTool, "HandFrontLeft", "drum_leftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumNoTool, "HandBackRight", "drum_rightHand", ToolAnimeType.Both);

        // RepairRod drives both fishing-hand objects and a "repairRod" pole with the "repairPole"
        // clip.
        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHand", "repairLeftHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RepairRod, "FishingHandR", "repairRightHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RepairRod, "repairRod", "repairPole", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Heartbroken, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Heartbroken, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.HalfSitting, "HandFrontRight", "halfSittingFrontHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.HalfSitting, "LegFrontRight", "halfSittingFrontLegRight", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.HalfSitting, "Tail", "halfSittingBackShippo", ToolAnimeType.Back);

        // Turn and FastTurn drive only the right hand, with "turn_HandFront" and
        // "turn_fast_HandFront".
        _RegisterToolAnime(CharaAnime.Turn, "HandFrontRight", "turn_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastTurn, "HandFrontRight", "turn_fast_HandFront", ToolAnimeType.Both);

        // Sit2's Front entries equal Sit's two entries. Its Back entries use the "sitback" clips
        // and add the tail and the mask.
        _RegisterToolAnime(CharaAnime.Sit2, "HandFrontRight", "sitHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit2, "LegFrontRight", "sitLegFront", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Sit2, "HandFrontRight", "sitbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "LegFrontRight", "sitbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "Tail", "sitbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit2, "HandMask", "sitbackHandBackMask", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Sitdown2, "HandMask", "sitdownbackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "LegFrontRight", "sitdownbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "HandFrontRight", "sitdownbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sitdown2, "Tail", "sitdownbackTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Sitdown2, "HandFrontRight", "sitdownHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sitdown2, "LegFrontRight", "sitdownLegFront", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Situp2, "HandMask", "situpbackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "LegFrontRight", "situpbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "HandFrontRight", "situpbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Situp2, "Tail", "situpbackTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Situp2, "HandMask", "situpbackHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Situp2, "HandFrontRight", "situpHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Situp2, "LegFrontRight", "situpLegFront", ToolAnimeType.Front);

        // GladMute2's Front entries equal Glad's. Its Back entries use "glad_back_" clips and
        // drive Tail in place of the two legs.
        _RegisterToolAnime(CharaAnime.GladMute2, "HandBackLeft", "gladHandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandFrontRight", "gladHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandMask", "gladHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "LegBackLeft", "gladLegLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GladMute2, "LegFrontRight", "gladLegRight", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.GladMute2, "HandBackLeft", "glad_back_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandFrontRight", "glad_back_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "HandMask", "glad_back_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GladMute2, "Tail", "glad_back_Tail", ToolAnimeType.Back);

        // Gathering registers each Front and Back pair separately even though the names are
        // identical, so each view has its own entry.
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Gathering, "HandFrontRight", "sand_te", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Gathering, "HandFrontRight", "sand_te", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GatheringFast, "HandFrontRight", "sand_te_fast", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GatheringFast, "HandFrontRight", "sand_te_fast", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.HammerNoTool, "HandFrontRight", "buildHand", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Kone, "HandFrontRight", "koneHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kone, "Tail", "koneTail", ToolAnimeType.Both);


        _RegisterToolAnime(CharaAnime.Touch, "HandFrontRight", "touch_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Touch, "Tail", "touch_Tail", ToolAnimeType.Both);

        // FastDrumNoTool repeats DrumNoTool's two hands, HandFrontLeft and HandBackRight, with
        // "_fast" clips.
        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "HandFrontLeft", "drum_leftHand_fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDrumNoTool, "HandBackRight", "drum_rightHand_fast", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Dance, "HandFrontLeft", "dance_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Dance, "HandFrontRight", "dance_handfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDance, "HandFrontLeft", "dance_fast_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FastDance, "HandFrontRight", "dance_fast_handfront", ToolAnimeType.Both);

        // Sing, Piano and SitShakeBack register each part once as Front and once as Back with the
        // same clip, so both facings get identical entries.
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontLeft", "singHandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontLeft", "singHandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontRight", "singHandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sing, "HandFrontRight", "singHandRight", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Piano, "HandFrontRight", "pianoHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Piano, "HandFrontRight", "pianoHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Piano, "Tail", "pianoTail", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Piano, "Tail", "pianoTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.SitShakeBack, "HandFrontRight", "SitShakeBackHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "HandFrontRight", "SitShakeBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "Tail", "SitShakeBackTail", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitShakeBack, "Tail", "SitShakeBackTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Heartbroken2, "Tail", "waitBackTail", ToolAnimeType.Back);

        // DrumSet_HH is the only drum-set action that also drives LegFrontLeft.
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "LegFrontLeft", "drumset_hh_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickLeft", "drumset_hh_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "DrumSetStickRight", "drumset_hh_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "HandFrontLeft", "drumset_hh_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HH, "HandBackRight", "drumset_hh_ter", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickLeft", "drumset_hhsn_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "DrumSetStickRight", "drumset_hhsn_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "HandFrontLeft", "drumset_hhsn_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_HHSN, "HandBackRight", "drumset_hhsn_ter", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickLeft", "drumset_move_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "DrumSetStickRight", "drumset_move_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "HandFrontLeft", "drumset_move_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Move, "HandBackRight", "drumset_move_ter", ToolAnimeType.Both);

        // Fill and Flam each drive five objects, a HandMask included; HH, HHSN, Move and Pause
        // have no mask entry.
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandMask", "drumset_Fill_Mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickRight", "drumset_Fill_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandFrontLeft", "drumset_Fill_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "HandBackRight", "drumset_Fill_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Fill, "DrumSetStickLeft", "drumset_Fill_stl", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandMask", "drumset_Flam_Mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickRight", "drumset_Flam_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandFrontLeft", "drumset_Flam_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "HandBackRight", "drumset_Flam_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Flam, "DrumSetStickLeft", "drumset_Flam_stl", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SurpriseMute, "HandFrontLeft", "surpriseHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SurpriseMute, "HandFrontRight", "surpriseHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SurpriseMute, "LegFrontRight", "surpriseLegRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickLeft", "drumset_Pause_stl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "DrumSetStickRight", "drumset_Pause_str", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "HandFrontLeft", "drumset_Pause_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumSet_Pause, "HandBackRight", "drumset_Pause_ter", ToolAnimeType.Both);

        // DrumsetPauseNoTool shares DrumSet_Pause's body and two hand clips but leaves out the
        // stick objects.
        _RegisterToolAnime(CharaAnime.DrumsetPauseNoTool, "HandFrontLeft", "drumset_Pause_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DrumsetPauseNoTool, "HandBackRight", "drumset_Pause_ter", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitFront, "LegFrontLeft", "sit_front_leg_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitFront, "LegFrontRight", "sit_front_leg_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitFront, "HandFrontLeft", "sit_frontBodyHandFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitBack, "Body", "sit_back_body", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitBack, "Tail", "sit_back_tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitSide, "HandFrontRight", "sit_side_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "LegFrontRight", "sit_side_leg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "LegBackLeft", "sit_side_leg_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide, "Tail", "sit_side_tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Sit3, "LegFrontLeft", "sit_front_leg_left", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit3, "LegFrontRight", "sit_front_leg_right", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Sit3, "HandFrontLeft", "sit_frontBodyHandFront", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Sit3, "Body", "sit_back_body", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Sit3, "Tail", "sit_back_tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandFrontRight", "sitHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "LegFrontRight", "sitLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandFrontRight", "sitbackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "LegFrontRight", "sitbackLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "Tail", "sitbackTail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandMask", "sitbackHandBackMask", ToolAnimeType.Back);

        // The float entry is Both while the other SitWithFloat entries are split by facing, so the
        // float animates in either view.
        _RegisterToolAnime(CharaAnime.SitWithFloat, "HandTool", "POOLSTREAM_float", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontRight", "SitWithBall_Front_hand_right", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontLeft", "SitWithBall_Front_hand_left", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandTool", "POOLSTREAM_ball_front", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SitWithBall, "Water", "SitWithBall_Front_Water", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.SitWithBall, "HandFrontLeft", "SplashEndBack_HandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "LegFrontLeft", "SplashEndBack_LegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "Tail", "SplashEndBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "HandTool", "POOLSTREAM_ball_back", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SitWithBall, "Water", "SitWithBall_Back_Water", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);

        // PickaxeNoSE's three entries are the same as Pickaxe's, and both actions get "pickax"
        // once more in the later block of repeats.
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "DestroyHandRight", "destroyHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "DestroyHandLeft", "destroyHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "pickax", "pickax", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "HandFrontRight", "sit_side_hand_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "LegBackLeft", "sit_side_leg_back_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "LegFrontRight", "sit_side_leg_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHand, "Tail", "sit_side_tail_shake", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "HandFrontRight", "sit_side_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "LegFrontRight", "sit_side_leg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_WithoutTail, "LegBackLeft", "sit_side_leg_back", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "HandFrontRight", "sit_side_hand_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "LegFrontRight", "sit_side_leg_shake", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitSide_ShakeHandWithoutTail, "LegBackLeft", "sit_side_leg_back_shake", ToolAnimeType.Both);

        // Tamaire's "TamaireTama" object appears only in this action's entries.
        _RegisterToolAnime(CharaAnime.Tamaire, "LegFrontRight", "tamaire_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandMask", "tamaire_mask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandFrontLeft", "tamaire_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "HandFrontRight", "tamaire_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Tamaire, "TamaireTama", "tamaire_tm", ToolAnimeType.Both);

        // GladPose's five objects are the same as Glad's, each with a "glad_pose_" clip.
        _RegisterToolAnime(CharaAnime.GladPose, "HandBackLeft", "glad_pose_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "HandFrontRight", "glad_pose_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "HandMask", "glad_pose_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "LegBackLeft", "glad_pose_LegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GladPose, "LegFrontRight", "glad_pose_LegRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandBackLeft", "swingDownArmFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandFrontRight", "swingDownArmFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandMask", "swingDownArmFront_HandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandBackLeft", "swingDownArmBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandFrontRight", "swingDownArmBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "HandMask", "swingDownArmBack_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.SwingDownArms, "Tail", "swingDownArmBack_Tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandBackLeft", "KeepSwingUpArmsFront_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandFrontRight", "KeepSwingUpArmsFront_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandMask", "KeepSwingUpArmsFront_HandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandBackLeft", "KeepSwingUpArmsBack_HandLeft", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandFrontRight", "KeepSwingUpArmsBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "HandMask", "KeepSwingUpArmsBack_Mask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.KeepSwingUpArms, "Tail", "KeepSwingUpArmsBack_Tail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandFrontRight", "tea_pour_ter_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandFrontLeft", "tea_pour_tel_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourBegin, "HandMask", "tea_mask_body_begin", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.TeaPourMiddle, "HandFrontRight", "tea_pour_ter_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourMiddle, "HandFrontLeft", "tea_pour_tel_middle", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandFrontRight", "tea_pour_ter_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandFrontLeft", "tea_pour_tel_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TeaPourEnd, "HandMask", "tea_mask_body_end", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SigPose, "HandFrontRight", "sig_pose_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPose, "HandBackLeft", "sig_pose_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPose, "HandMask", "sig_pose_mask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SigPoseReserve, "HandFrontRight", "sig_pose_reserve_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SigPoseReserve, "HandBackLeft", "sig_pose_reserve_back", ToolAnimeType.Both);

        // SitShake drives both front hands and the mask; its mask clip is "tea_shake_mask".
        _RegisterToolAnime(CharaAnime.SitShake, "HandFrontLeft", "tea_shake_tel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitShake, "HandFrontRight", "tea_shake_ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SitShake, "HandMask", "tea_shake_mask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Paint, "PaintBrush", "paint_back_brush", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "Tail", "paint_back_tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatBegin, "HandFrontRight", "eat_ter_front_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatBegin, "HandFrontLeft", "eat_tel_front_begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatBegin, "HandMask", "eat_mask_front_begin", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatEnd, "HandFrontRight", "eat_ter_front_end", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatEnd, "HandMask", "eat_mask_front_end", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatMiddle, "HandFrontRight", "eat_ter_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatMiddle, "HandFrontLeft", "eat_tel_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatMiddle, "HandMask", "eat_mask_front_middle", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandFrontRight", "customer_eat_ter_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandFrontLeft", "customer_eat_tel_front_middle", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "HandMask", "customer_eat_mask_front_middle", ToolAnimeType.Both);
        // CustomerEatMiddle is the only eat action that adds a food object alongside the hands.
        _RegisterToolAnime(CharaAnime.CustomerEatMiddle, "FacilityFood1", "FacilityFood1", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.TontonBack, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TontonBack, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatWait, "HandFrontRight", "eat_ter_front_wait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatWait, "HandMask", "eat_mask_front_wait", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatFood, "HandFrontRight", "bbqteNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFood, "Head", "bbqmeNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFoodWait, "HandFrontRight", "bbqteWait", ToolAnimeType.Both);

        // Ride's two hand entries are Both, matching its single body name.
        _RegisterToolAnime(CharaAnime.Ride, "HandFrontLeft", "ride_hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Ride, "HandFrontRight", "ride_hand_right", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Lay, "HandBackLeft", "lay_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "HandFrontRight", "lay_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "LegFrontRight", "lay_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.Lay, "Head", "lay_HeadFront", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Lay, "HandFrontRight", "layBack_HandRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "LegFrontRight", "layBack_LegRight", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "HeadBack", "layBack_HeadFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "Tail", "layBack_Tail", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.Lay, "HandMask", "layBack_HeadMask", ToolAnimeType.Back);

        // Rickshaw and Standby_Rickshaw drive the same three objects: right hand, right leg and
        // mask.
        _RegisterToolAnime(CharaAnime.Rickshaw, "HandFrontRight", "rickshaw_handbackfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Rickshaw, "LegFrontRight", "rickshaw_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Rickshaw, "HandMask", "rickshaw_handbackmask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "HandFrontRight", "standby_rickshaw_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "LegFrontRight", "standby_rickshaw_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Standby_Rickshaw, "HandMask", "standby_rickshaw_HandBackMask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.LieProne, "HandBackLeft", "lieprone_HandLeft", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "HandFrontRight", "lieprone_HandRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "LegFrontRight", "lieprone_LegRight", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.LieProne, "Head", "lieprone_HeadFront", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.Pickup, "HandFrontRight", "pickup_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickup, "Tail", "pickup_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Put, "HandFrontRight", "put_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Put, "Tail", "put_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.EatFoodFast, "HandFrontRight", "bbqteFastNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFoodFast, "Head", "bbqmeFastNonLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.EatFoodFastWait, "HandFrontRight", "bbqteFastWait", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.CrawlFront, "HandFrontRight", "crawlFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlFront, "Head", "crawlFrontHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlFront, "LegFrontRight", "crawlFrontLeg", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.CrawlBack, "HandFrontRight", "crawlBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlBack, "Tail", "crawlBackTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CrawlBack, "LegFrontRight", "crawlBackLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "Body", "ropeClimbingBody", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "HandBackRight", "ropeClimbingHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "LegBackRight", "ropeClimbingLegBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeClimbing, "Tail", "ropeClimbingTail", ToolAnimeType.Both);
        // JumpWithScoop3's entry here is the same as the one it gets again beside JumpWithScoop1
        // and JumpWithScoop2 further down.
        _RegisterToolAnime(CharaAnime.JumpWithScoop3, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);


        // The reflection wait entries copy Wait's front and back clips one for one, as Both. The
        // "Reflection" clips for these actions are registered in a later block.
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "HandMask", "waitBackHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "Tail", "waitBackTail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "HandFrontRight", "walkHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "HandMask", "walkHandBackMask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "HandFrontRight", "backwalkHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "HandMask", "backwalkHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "Tail", "backwalkTail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandBackLeft", "gladHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandFrontRight", "gladHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "HandMask", "gladHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "LegBackLeft", "gladLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "LegFrontRight", "gladLegRight", ToolAnimeType.Both);

        // The reflection sleep phases drive both hands and both legs (begin, end) or the left hand
        // and left leg (sleeping), matching the normal phases apart from the mask.
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "HandFrontLeft", "sleepHandLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "HandFrontRight", "sleepHandRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "LegFrontLeft", "sleepLegLeftBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "LegFrontRight", "sleepLegRightBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "HandFrontLeft", "sleepHandLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "HandFrontRight", "sleepHandRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "LegFrontLeft", "sleepLegLeftEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "LegFrontRight", "sleepLegRightEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "HandFrontLeft", "sleepingHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "LegFrontLeft", "sleepingLegLeft", ToolAnimeType.Both);


        // ReflectionSigPose and ReflectionSigPoseReserve copy the entries of SigPose and
        // SigPoseReserve, three and two respectively.
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandFrontRight", "sig_pose_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandBackLeft", "sig_pose_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "HandMask", "sig_pose_mask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "HandFrontRight", "sig_pose_reserve_front", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "HandBackLeft", "sig_pose_reserve_back", ToolAnimeType.Both);

        // ReflectionJumpFront1 copies Jump1's three Front entries as Both, and ReflectionJumpBack1
        // copies its three Back entries the same way.
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandMask", "jumpFront01_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandFrontRight", "jumpFront01_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "HandBackLeft", "jumpFront01_HandLeft", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "HandFrontRight", "jumpBack01_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "HandBackLeft", "jumpBack01_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "Tail", "jumpBack01_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandMask", "jumpFront02_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandBackLeft", "jumpFront02_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "HandFrontRight", "jumpFront02_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "LegBackLeft", "jumpFront02_LegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "LegFrontRight", "jumpFront02_LegRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "HandFrontRight", "jumpBack02_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "HandBackLeft", "jumpBack02_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "Tail", "jumpBack02_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "HandMask", "jumpFront03_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "HandFrontRight", "jumpFront03_HandRight", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "HandFrontRight", "jumpBack03_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "Tail", "jumpBack03_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.ReflectionHalfSittingBack, "Tail", "halfSittingBackShippo", ToolAnimeType.Both);

        // The jump action drives hand, leg and Head; the pose action drives two hands and a leg;
        // the headbanging action drives two hands, a leg and Head; and the sequence action drives
        // hand and Head.
        _RegisterToolAnime(CharaAnime.FunassyiJumpNyanko, "HandFrontRight", "FunassyiJumpNyankoFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpNyanko, "LegFrontRight", "FunassyiJumpNyankoFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpNyanko, "Head", "FunassyiJumpNyankoHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseNyanko, "HandFrontRight", "FunassyiPoseNyankoFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseNyanko, "HandFrontLeft", "FunassyiPoseNyankoBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiPoseNyanko, "LegFrontRight", "FunassyiPoseNyankoFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingNyanko, "HandBackLeft", "FunassyiHeadbangingNyankoBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingNyanko, "HandFrontRight", "FunassyiHeadbangingNyankoFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingNyanko, "LegFrontRight", "FunassyiHeadbangingNyankoFrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiHeadBangingNyanko, "Head", "FunassyiHeadbangingNyankoHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpNyankoSequence, "HandFrontRight", "FunassyiJumpNyankoFrontHandSequence", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.FunassyiJumpNyankoSequence, "Head", "FunassyiJumpNyankoHeadSequence", ToolAnimeType.Both);



        // BrideBow drives three parts, all as Both, matching its single body name.
        _RegisterToolAnime(CharaAnime.BrideBow, "HandFrontRight", "BrideBow_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BrideBow, "HandFrontLeft", "BrideBow_HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BrideBow, "LegFrontRight", "BrideBow_LegFront", ToolAnimeType.Both);

        // CatPlay drives its mask, right hand and left leg.
        _RegisterToolAnime(CharaAnime.CatPlay, "HandMask", "catPlayHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CatPlay, "HandFrontRight", "catPlayHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CatPlay, "LegFrontLeft", "catPlayLegFront", ToolAnimeType.Both);

        // RainCoat drives six objects, the two umbrella layers and its left-hand
        // "raincortHandBack" included.
        _RegisterToolAnime(CharaAnime.RainCoat, "HandMask", "raincortHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "HandFrontRight", "raincortHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "LegFrontRight", "raincortLegFront", ToolAnimeType.Both);
        // Two umbrella layers on separate child objects, one for colour and one for white,
        // animated together.
        _RegisterToolAnime(CharaAnime.RainCoat, "RAINCOAT0", "raincortUmbrellaColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "RAINCOAT1", "raincortUmbrellaWhite", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RainCoat, "HandFrontLeft", "raincortHandBack", ToolAnimeType.Both);

        // Orihiko's two Head entries are "orihikoKira" and "orihikoStar", next to two hands, a
        // mask and a leg.
        _RegisterToolAnime(CharaAnime.Orihiko, "HandFrontRight", "orihikoHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "HandMask", "orihikoHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "HandFrontLeft", "orihikoHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "Head", "orihikoKira", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "LegFrontRight", "orihikoLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Orihiko, "Head", "orihikoStar", ToolAnimeType.Both);

        // FishingWait's only part entry reuses the wait clip "waitFrontHandFront" on
        // HandFrontRight, not one of the fishing-hand objects.
        _RegisterToolAnime(CharaAnime.FishingWait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Both);

        // The pose action here drives both arms, "Head" and a leg; the clip names say "Arm" and
        // "Reg" where the objects say Hand and Leg.
        _RegisterToolAnime(CharaAnime.GachaMukPose, "HandFrontLeft", "GachamukuArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "HandFrontRight", "GachamukuArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "Head", "GachamukuHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukPose, "LegFrontRight", "GachamukuRegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.GachaMukCossack, "HandFrontLeft", "CossackArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukCossack, "Head", "CossackHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukCossack, "LegFrontLeft", "CossackLegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "HandFrontLeft", "HandclapArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "HandFrontRight", "HandclapArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GachaMukHandclap, "LegFrontRight", "HandclapLegFront", ToolAnimeType.Both);

        // Balloon's two entries cover the front hands only.
        _RegisterToolAnime(CharaAnime.Balloon, "HandFrontRight", "balloonHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Balloon, "HandFrontLeft", "balloonHandLeft", ToolAnimeType.Both);

        // HipDance drives four objects, the tail included.
        _RegisterToolAnime(CharaAnime.HipDance, "HandFrontLeft", "HipDanceArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "Head", "HipDanceHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "LegFrontLeft", "HipDanceLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HipDance, "Tail", "HipDanceTail", ToolAnimeType.Both);

        // SwimStart drives the arm, Head and leg; SwimLoop swaps the leg for a water object;
        // SwimEnd drives the arm, leg and Head.
        _RegisterToolAnime(CharaAnime.SwimStart, "HandFrontLeft", "SwimStartArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimStart, "Head", "SwimStartHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimStart, "LegFrontLeft", "SwimStartLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimLoop, "HandFrontLeft", "SwimLoopArmFront", ToolAnimeType.Both);
        // The "WATER" object differs in case from the "Water" key in fixedColorObjects. That
        // dictionary uses the default comparer, which compares strings case-sensitively, so
        // "WATER" does not match that key.
        _RegisterToolAnime(CharaAnime.SwimLoop, "WATER", "SwimLoopWater", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimLoop, "Head", "SwimLoopHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "HandFrontLeft", "SwimEndArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "LegFrontLeft", "SwimEndLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwimEnd, "Head", "SwimEndHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.LegSwing, "HandFrontLeft", "LegSwingArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.LegSwing, "LegFrontLeft", "LegSwingLegFront", ToolAnimeType.Both);

        // Splash and SplashScared drive the same four objects with their own clips, and the Begin
        // and Middle phases of each follow the same four-object set.
        _RegisterToolAnime(CharaAnime.Splash, "HandFrontLeft", "SplashHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "Head", "SplashHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "LegFrontLeft", "SplashLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Splash, "SPLASH_BAR", "SplashSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "HandFrontLeft", "SplashScaredHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "Head", "SplashScaredHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "LegFrontLeft", "SplashScaredLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScared, "SPLASH_BAR", "SplashScaredSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "HandMask", "SplashEndHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "HandFrontLeft", "SplashEndHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "LegFrontLeft", "SplashEndLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashEnd, "Tail", "SplashEndTail", ToolAnimeType.Both);
        // SplashEnd's bar object is "SPLASH_BAR_END", not "SPLASH_BAR", so it is a separate child
        // from the one the other splash phases drive.
        _RegisterToolAnime(CharaAnime.SplashEnd, "SPLASH_BAR_END", "SplashEndSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "HandFrontLeft", "SplashBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "Head", "SplashBeginHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "LegFrontLeft", "SplashBeginLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashBegin, "SPLASH_BAR", "SplashBeginSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "HandFrontLeft", "SplashMiddleHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "Head", "SplashMiddleHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "LegFrontLeft", "SplashMiddleLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashMiddle, "SPLASH_BAR", "SplashMiddleSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "HandFrontLeft", "SplashScaredBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "Head", "SplashScaredBeginHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "LegFrontLeft", "SplashScaredBeginLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredBegin, "SPLASH_BAR", "SplashScaredBeginSafetyBar", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "HandFrontLeft", "SplashScaredMiddleHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "Head", "SplashScaredMiddleHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "LegFrontLeft", "SplashScaredMiddleLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SplashScaredMiddle, "SPLASH_BAR", "SplashScaredMiddleSafetyBar", ToolAnimeType.Both);

        // PairDance drives both front hands and the right leg. The left hand gets the "ArmFront"
        // clip and the right hand "ArmBack".
        _RegisterToolAnime(CharaAnime.PairDance, "HandFrontLeft", "PairDanceArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PairDance, "HandFrontRight", "PairDanceArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PairDance, "LegFrontRight", "PairDanceLegFront", ToolAnimeType.Both);

        // The calm roller-coaster phases drive one hand or none along with legs, and
        // RollerCoasterEnd adds the tail.
        _RegisterToolAnime(CharaAnime.RollerCoasterBegin, "HandFrontLeft", "RollerCoasterBegin_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterBegin, "LegFrontRight", "RollerCoasterBegin_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterMiddle, "LegFrontLeft", "RollerCoasterMiddle_LegFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterMiddle, "LegFrontRight", "RollerCoasterMiddle_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "HandFrontRight", "RollerCoasterEnd_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "LegFrontRight", "RollerCoasterEnd_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterEnd, "Tail", "RollerCoasterEnd_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "HandFrontLeft", "RollerCoasterScaredBegin_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "LegFrontRight", "RollerCoasterScaredBegin_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredBegin, "Head", "RollerCoasterScaredBegin_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "HandFrontLeft", "RollerCoasterScaredMiddle_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "HandFrontRight", "RollerCoasterScaredMiddle_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "LegFrontLeft", "RollerCoasterScaredMiddle_LegFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "LegFrontRight", "RollerCoasterScaredMiddle_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredMiddle, "Head", "RollerCoasterScaredMiddle_Head", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "HandFrontRight", "RollerCoasterScaredEnd_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "LegFrontRight", "RollerCoasterScaredEnd_LegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "Tail", "RollerCoasterScaredEnd_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RollerCoasterScaredEnd, "Head", "RollerCoasterScaredEnd_Head", ToolAnimeType.Both);

        // The two yukata actions drive the same six objects. Only the fan-picture clip differs
        // between them.
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "YUKATA_FAN_COLOR", "YukataFanColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "YUKATA_FAN_PIC", "YukataFanPicA", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandBackRight", "YukataHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandMask", "YukataHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "HandFrontRight", "YukataHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataGoldFish, "LegFrontLeft", "YukataLegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.YukataFireWork, "YUKATA_FAN_COLOR", "YukataFanColor", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "YUKATA_FAN_PIC", "YukataFanPicB", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandBackRight", "YukataHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandMask", "YukataHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "HandFrontRight", "YukataHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.YukataFireWork, "LegFrontLeft", "YukataLegFront", ToolAnimeType.Both);

        // Lottery drives the right hand, the right leg and the tail, the same three entries
        // GiveBamboo copies.
        _RegisterToolAnime(CharaAnime.Lottery, "HandFrontRight", "LotteryHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lottery, "LegFrontRight", "LotteryLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Lottery, "Tail", "LotteryTail", ToolAnimeType.Both);

        // Mikoshi and its Begin and End phases each drive only the right hand and right leg.
        _RegisterToolAnime(CharaAnime.Mikoshi, "HandFrontRight", "MikoshiHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Mikoshi, "LegFrontRight", "MikoshiLegFrontRight", ToolAnimeType.Both);

        // Scooping drives the right hand and puts its scoop clip on "kumade".
        _RegisterToolAnime(CharaAnime.Scooping, "HandFrontRight", "Scooping_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Scooping, "kumade", "Scooping_Poi", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.MikoshiBegin, "HandFrontRight", "MikoshiHandFrontRightPre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiBegin, "LegFrontRight", "MikoshiLegFrontRightPre", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.MikoshiEnd, "HandFrontRight", "MikoshiHandFrontRightPreEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.MikoshiEnd, "LegFrontRight", "MikoshiLegFrontRightPreEnd", ToolAnimeType.Both);
        // DestroyNoTool drives HandFrontRight and HandFrontLeft with "DestroyNoTool_" clips.
        _RegisterToolAnime(CharaAnime.DestroyNoTool, "HandFrontRight", "DestroyNoTool_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.DestroyNoTool, "HandFrontLeft", "DestroyNoTool_HandLeft", ToolAnimeType.Both);

        // Witch drives four objects, the last being "WITCH_OPTION"; PetalFront repeats the first
        // three.
        _RegisterToolAnime(CharaAnime.Witch, "HandFrontLeft", "WitchHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "HandMask", "WitchHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "LegFrontLeft", "WitchLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Witch, "WITCH_OPTION", "WitchOption", ToolAnimeType.Both);

        // BBQPotate's BBQGRILL2 clip is "bbqpotate"; SuiteStick uses "SuiteStick" there and
        // Facility_BBQGRILL uses "bbqbq".
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL0", "bbqte", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL1", "bbqme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "BBQGRILL2", "bbqpotate", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQPotate, "HandMask", "bbqhandbackmask", ToolAnimeType.Both);

        // CycleBegin and CycleMove both drive BlenderLegRight and HandFrontLeft.
        _RegisterToolAnime(CharaAnime.CycleBegin, "BlenderLegRight", "CycleBeginFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleBegin, "HandFrontLeft", "CycleBeginHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleMove, "BlenderLegRight", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CycleMove, "HandFrontLeft", "mixerHandFront", ToolAnimeType.Both);

        // JumpThrough drives both front hands, the right leg and Head.
        _RegisterToolAnime(CharaAnime.JumpThrough, "HandFrontLeft", "JumpThrough_HandFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "HandFrontRight", "JumpThrough_HandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "LegFrontRight", "JumpThrough_LegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpThrough, "Head", "JumpThrough_Head", ToolAnimeType.Both);

        // PaintNonBlush has Paint's hand and tail entries but no "PaintBrush" or "PaintHand"
        // entry.
        _RegisterToolAnime(CharaAnime.PaintNonBlush, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PaintNonBlush, "Tail", "paint_back_tail", ToolAnimeType.Both);

        // Battledore's board goes on "WateringCan" further down; these two lines are the part
        // StarCake_Front_00 copies.
        _RegisterToolAnime(CharaAnime.Battledore, "HandMask", "battledoreHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Battledore, "HandFrontRight", "battledoreHandFront", ToolAnimeType.Both);
        // The board uses the "WateringCan" child object, so it shares that name's fixed colour
        // entry in fixedColorObjects.
        _RegisterToolAnime(CharaAnime.Battledore, "WateringCan", "battledoreBoard", ToolAnimeType.Both);

        // StrikeWithHammer drives both front hands, a mask and a hammer object whose name equals
        // its clip name.
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandFrontRight", "strikeWithHammer_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandFrontLeft", "strikeWithHammer_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "HandMask", "strikeWithHammer_HandLeftMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StrikeWithHammer, "Dharma_Hammer", "Dharma_Hammer", ToolAnimeType.Both);

        // GiveBamboo's first three entries equal Lottery's, so only "Bamboograss" sets the two
        // actions apart in this table.
        _RegisterToolAnime(CharaAnime.GiveBamboo, "HandFrontRight", "LotteryHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "LegFrontRight", "LotteryLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "Tail", "LotteryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GiveBamboo, "Bamboograss", "Bamboograss", ToolAnimeType.Both);

        // GiveBambooWait's Front and Back entries copy Wait's five.
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandFrontRight", "waitFrontHandFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandMask", "waitFrontHandBackMask", ToolAnimeType.Front);

        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandFrontRight", "waitBackHandFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "HandMask", "waitBackHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.GiveBambooWait, "Tail", "waitBackTail", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.GiveBambooWait, "BamboograssWait", "BamboograssWait", ToolAnimeType.Both);


        // PutTop drives the right hand, right leg and tail.
        _RegisterToolAnime(CharaAnime.PutTop, "HandFrontRight", "PutTopHandFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PutTop, "LegFrontRight", "PutTopLegFrontRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PutTop, "Tail", "PutTopTail", ToolAnimeType.Both);

        // HalfSittingStrokeBack's two clips are the "NoLoop" versions of Smoked's hand and tail
        // clips.
        _RegisterToolAnime(CharaAnime.HalfSittingStrokeBack, "HandFrontRight", "smokedHandFrontNoLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HalfSittingStrokeBack, "Tail", "smokedTailNoLoop", ToolAnimeType.Both);

        // StarCake_Front_00 and StarCake_Front_01 each drive HandMask and HandFrontRight, taken
        // from Battledore and Watering respectively.
        _RegisterToolAnime(CharaAnime.StarCake_Front_00, "HandMask", "battledoreHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_00, "HandFrontRight", "battledoreHandFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Front_01, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_01, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Front_02, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_02, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Back_01, "HandFrontLeft", "lureHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_01, "Tail", "lureTail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Back_02, "HandFrontRight", "touch_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_02, "Tail", "touch_Tail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Back_03, "HandFrontRight", "put_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_03, "Tail", "put_Tail", ToolAnimeType.Both);

        // These three candy-maker slots are the ones Facility_CANDYMAKER drives, without its
        // fourth slot "CANDYMAKER_CANDY".
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_ARM_RIGHT", "CandyMakerArmRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_ARM_LEFT", "CandyMakerArmLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_03, "CANDYMAKER_HEAD", "CandyMakerHead", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Back_00, "HandFrontRight", "bekaryHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Back_00, "Tail", "bekaryTail", ToolAnimeType.Both);

        // StarCake_Front_05 drives "ICECREAMMAKER1" with "icehand", a slot that
        // Facility_ICECREAMMAKER also uses.
        _RegisterToolAnime(CharaAnime.StarCake_Front_05, "ICECREAMMAKER1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Front_05, "HandMask", "icehandBackMask", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_00, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_00, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);

        // StarCake_Low_Front_00 repeats both of Hammer's entries, so it also drives the "hamme"
        // tool.
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_00, "HandFrontRight", "buildHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_00, "hamme", "hamme", ToolAnimeType.Both);

        // StarCake_Low_Front_01 registers each entry as a Front and Back pair, like Gathering, but
        // has no rake entry.
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandMask", "sand_kumaHandBackMask", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "LegFrontRight", "sand_kumaLegFront", ToolAnimeType.Back);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandFrontRight", "sand_te", ToolAnimeType.Front);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_01, "HandFrontRight", "sand_te", ToolAnimeType.Back);

        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_01, "HandFrontRight", "koneHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_01, "Tail", "koneTail", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_02, "HandFrontRight", "smokedHandFrontNoLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Back_02, "Tail", "smokedTailNoLoop", ToolAnimeType.Both);

        // StarCake_Low_Front_02 drives "SMOOTHIE0", "SMOOTHIE1" and the leg, the same three
        // entries PastelBubble and Facility_SMOOTHIE share.
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "SMOOTHIE0", "smoothie_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "SMOOTHIE1", "smoothie_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StarCake_Low_Front_02, "LegFrontRight", "smoothie_legfront", ToolAnimeType.Both);

        // HammerThrow_Front_Turn puts "_Hand_Both" on HandFrontLeft and the hammer clip on
        // HandTool.
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn, "HandFrontLeft", "HammerThrow_Front_Turn_Hand_Both", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn, "HandTool", "HammerThrow_Front_Turn_Hammer", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn, "HandFrontLeft", "HammerThrow_Back_Turn_Hand_Both", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn, "HandTool", "HammerThrow_Back_Turn_Hammer", ToolAnimeType.Both);


        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HandFrontLeft", "HammerThrow_Front_Turn_Hand_Both_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Front_Turn_Fast, "HandTool", "HammerThrow_Front_Turn_Hammer_Fast", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HandFrontLeft", "HammerThrow_Back_Turn_Hand_Both_Fast", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HammerThrow_Back_Turn_Fast, "HandTool", "HammerThrow_Back_Turn_Hammer_Fast", ToolAnimeType.Both);

        // Trumpet's two hand entries equal the hand entries of Facility_KITCHEN and
        // Facility_MUSHROOMSHOP, whose body it shares.
        _RegisterToolAnime(CharaAnime.Trumpet, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Trumpet, "HandFrontRight", "hand_right", ToolAnimeType.Both);

        // The sumo referee reuses the BBQGRILL0 and BBQGRILL2 child slots for the hand and the
        // fan.
        _RegisterToolAnime(CharaAnime.SumouReferee, "BBQGRILL0", "SumoRefereeHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouReferee, "BBQGRILL2", "SumoRefereeFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouReferee, "HandMask", "SumoRefereeHandBackMask", ToolAnimeType.Both);

        // SumouRefereeFast uses the same three slots as SumouReferee with "Fast" clips.
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "BBQGRILL0", "SumoRefereeFastHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "BBQGRILL2", "SumoRefereeFastFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SumouRefereeFast, "HandMask", "SumoRefereeFastHandBackMask", ToolAnimeType.Both);

        // HotWaterItaFront's hands use the bread-factory clips, as StarCake_Front_02's do.
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "ITAFront", "HotSpring16HotWaterItaFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaFront, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);

        // HotWaterItaBack plays "paint_back_hand" on both HandFrontRight and "PaintHand", as Paint
        // does.
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "ITABack", "HotSpring16HotWaterItaBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "HandFrontRight", "paint_back_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "Tail", "paint_back_tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.HotWaterItaBack, "PaintHand", "paint_back_hand", ToolAnimeType.Both);

        // ToyWorkShopFront has two entries, the mask and the right hand.
        _RegisterToolAnime(CharaAnime.ToyWorkShopFront, "HandMask", "ToyWorkShopFrontHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ToyWorkShopFront, "HandFrontRight", "ToyWorkShopFrontHandFront", ToolAnimeType.Both);

        // SuiteStick repeats BBQPotate's entries except the BBQGRILL2 clip, "SuiteStick".
        _RegisterToolAnime(CharaAnime.SuiteStick, "BBQGRILL0", "bbqte", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SuiteStick, "BBQGRILL1", "bbqme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SuiteStick, "BBQGRILL2", "SuiteStick", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SuiteStick, "HandMask", "bbqhandbackmask", ToolAnimeType.Both);

        // Jyareru's head object is written "Jyareruhead". The loop actions below write
        // "JyareruHead" for theirs.
        _RegisterToolAnime(CharaAnime.Jyareru, "JyareruArmFront", "jyareruArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Jyareru, "Jyareruhead", "jyareruhead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Jyareru, "JyareruLegFront", "jyareruLegFront", ToolAnimeType.Both);

        // PastelBubble's four entries are Facility_SMOOTHIE's, with "pastelBubbleAnime" in place
        // of the "SMOOTHIE2" entry.
        _RegisterToolAnime(CharaAnime.PastelBubble, "SMOOTHIE0", "smoothie_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PastelBubble, "SMOOTHIE1", "smoothie_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PastelBubble, "pastelBubbleAnime", "pastelBubbleAnime", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PastelBubble, "LegFrontRight", "smoothie_legfront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.JyareruLoop, "JyareruArmFront", "jyareruArmFrontLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JyareruLoop, "JyareruHead", "jyareruHeadLoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JyareruLoop, "JyareruLegFront", "jyareruLegFrontLoop", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.JyareruLoopWait, "JyareruArmFront", "jyareruArmFrontLoopWait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JyareruLoopWait, "JyareruHead", "jyareruHeadLoopWait", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JyareruLoopWait, "JyareruLegFront", "jyareruLegFrontLoopWait", ToolAnimeType.Both);

        // StackFront drives three objects: the right hand, Head and the right leg.
        _RegisterToolAnime(CharaAnime.StackFront, "HandFrontRight", "stackFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StackFront, "Head", "stackFrontHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.StackFront, "LegFrontRight", "stackFrontLeg", ToolAnimeType.Both);
        // PetalFront's three entries are Witch's first three.
        _RegisterToolAnime(CharaAnime.PetalFront, "HandFrontLeft", "WitchHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PetalFront, "HandMask", "WitchHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PetalFront, "LegFrontLeft", "WitchLegFront", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.CinderellaDance, "HandFrontLeft", "CinderellaDanceArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CinderellaDance, "HandFrontRight", "CinderellaDanceArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.CinderellaDance, "LegFrontRight", "CinderellaDanceLegFront", ToolAnimeType.Both);

        // The ring actions each drive the mask and the right hand.
        _RegisterToolAnime(CharaAnime.AquaStage_RingStart, "HandMask", "RingStart_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.AquaStage_RingStart, "HandFrontRight", "RingStart_HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.AquaStage_RingWait, "HandMask", "RingWait_HandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.AquaStage_RingWait, "HandFrontRight", "RingWait_HandFront", ToolAnimeType.Both);

        // BBQGrill_NoSpit drives BBQGRILL0, BBQGRILL1 and the mask, with no BBQGRILL2 entry,
        // unlike the bbqbase actions.
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpit, "BBQGRILL0", "SpitTeOne", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpit, "BBQGRILL1", "SpitMeOne", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpit, "HandMask", "SpitHandbackmaskOne", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpitWait, "BBQGRILL0", "SpitTe", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpitWait, "BBQGRILL1", "SpitMe", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BBQGrill_NoSpitWait, "HandMask", "SpitHandbackmask", ToolAnimeType.Both);


        // Hungry's single part entry is on HandBackRight.
        _RegisterToolAnime(CharaAnime.Hungry, "HandBackRight", "HungryArmRight", ToolAnimeType.Both);

        // SlideFront and SlideBack each drive three objects.
        _RegisterToolAnime(CharaAnime.SlideFront, "HandFrontRight", "slideFrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SlideFront, "Head", "slideFrontHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SlideFront, "LegFrontRight", "slideFrontLeg", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SlideBack, "HandFrontRight", "slideBackHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SlideBack, "Tail", "slideBackTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SlideBack, "LegFrontRight", "slideBackLeg", ToolAnimeType.Both);

        // Worship copies Facility_FLORIST's limb clips but not "FLORIST0".
        _RegisterToolAnime(CharaAnime.Worship, "HandFrontRight", "floristArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Worship, "HandBackLeft", "floristArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Worship, "LegFrontRight", "floristLegFront", ToolAnimeType.Both);

        // Facility actions mix ordinary body objects with slots named after the facility plus an
        // index (BAKERY0, DAIRY1, FRYER0 and so on). A slot name may be reused by another
        // facility, as "DAIRY1" is by Facility_SOUPSHOP.
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "HandFrontRight", "bekaryHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "Tail", "bekaryTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BAKERY, "BAKERY0", "bekaryPeel", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);
        // "DAIRY1" carries "facility00spatula" here and for Facility_SOUPSHOP. HalloweenPan plays
        // the same clip on "HALLOWEENPANROD".
        _RegisterToolAnime(CharaAnime.Facility_DAIRY, "DAIRY1", "facility00spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "HandFrontRight", "flyerHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "HandFrontLeft", "flyerHandBack", ToolAnimeType.Both);
        // Facility_FRYER drives the right hand, the left hand and "FRYER0".
        _RegisterToolAnime(CharaAnime.Facility_FRYER, "FRYER0", "flyerNet", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYERStart, "FRYER0", "flyerNetStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FRYERStart, "HandFrontLeft", "flyerStartHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "HandFrontRight", "smokedHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "Tail", "smokedTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "SMOKING0", "smokedFan", ToolAnimeType.Both);
        // Facility_GRILL plays "grillhand" on HandFrontLeft here, and the last block puts the same
        // clip on "GRILL1".
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "HandFrontLeft", "grillhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "HandMask", "grillhandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL0", "spatula", ToolAnimeType.Both);
        // Facility_BLENDER plays "mixerFoot" on both BlenderLegRight and "BLENDER0"; the later
        // repeat block registers BLENDER0 and BLENDER1 again.
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BlenderLegRight", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "HandFrontLeft", "mixerHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER0", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER1", "mixerPedal", ToolAnimeType.Both);
        // Facility_POT drives the mask, the left hand, the tail and "POT0", and POT0's "wood"
        // entry appears again in the last block.
        _RegisterToolAnime(CharaAnime.Facility_POT, "HandMask", "stewpanHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "HandFrontLeft", "stewpanHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "Tail", "stewpanTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "POT0", "wood", ToolAnimeType.Both);
        // CAKEOVEN0 and CAKEOVEN1 get the same clips as ICECREAMMAKER0 and ICECREAMMAKER1, and the
        // two Start actions match as well, "HandFrontRightStart" included.
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER0", "bowl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "ICECREAMMAKER1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKER, "HandMask", "icehandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "ICECREAMMAKER0", "bowlStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandFrontLeft", "icehandStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandMask", "icehandStartBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ICECREAMMAKERStart, "HandFrontRightStart", "icehandStart1", ToolAnimeType.Both);
        // KITCHEN2 to 4 and MUSHROOM0 to 2 each place a back item, the "knife" clip and a front
        // item, and both facilities use the same two hand clips as Trumpet.
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "HandFrontRight", "hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN2", "potato_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN3", "knife", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_KITCHEN, "KITCHEN4", "potato_flont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN0", "bowl", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "CAKEOVEN1", "icehand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVEN, "HandMask", "icehandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "CAKEOVEN0", "bowlStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandFrontLeft", "icehandStart", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandMask", "icehandStartBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CAKEOVENStart, "HandFrontRightStart", "icehandStart1", ToolAnimeType.Both);
        // Facility_TOFUFACTORY drives four objects: "TofuHandLeft", the right hand, the left leg
        // and "TOFUFACTORY0".
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "TofuHandLeft", "tofu_mainHandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "HandFrontRight", "tofu_mainHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "LegFrontLeft", "tofu_mainLegLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_TOFUFACTORY, "TOFUFACTORY0", "bar", ToolAnimeType.Both);
        // Facility_STEAMER drives both front hands and four steamer slots.
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "HandFrontLeft", "destroy_steamer_HandLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "HandFrontRight", "destroy_steamer_HandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER0", "kuwa_steamer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER1", "firewood_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER2", "firewood_flont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_STEAMER, "STEAMER3", "firewood_scum", ToolAnimeType.Both);
        // Facility_HAMBURGERSHOP drives three slots and the left hand.
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP0", "hb", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP1", "te", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HAMBURGERSHOP2", "hr", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_HAMBURGERSHOP, "HandFrontLeft", "te_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP0", "pancakete", ToolAnimeType.Both);
        // PANCAKESHOP0 gets two entries, "pancakete" and "kaiten", so two animations target the
        // same object for this action.
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP0", "kaiten", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP1", "pancakete", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PANCAKESHOP, "PANCAKESHOP2", "pancake_hera", ToolAnimeType.Both);
        // Facility_SMOOTHIE drives three slots and the right leg.
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE0", "smoothie_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE1", "smoothie_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "SMOOTHIE2", "smoothieAnime", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SMOOTHIE, "LegFrontRight", "smoothie_legfront", ToolAnimeType.Both);
        // Facility_FISHBAITFACTORY drives the left hand, the tail and "FISHBAITFACTORY0".
        // StarCake_Back_01 copies its hand and tail.
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "HandFrontLeft", "lureHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "Tail", "lureTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FISHBAITFACTORY, "FISHBAITFACTORY0", "blush", ToolAnimeType.Both);
        // Facility_BREADFACTORY drives two slots and both hands. The hand clips also serve
        // StarCake_Front_02 and HotWaterItaFront, and as slot clips for Facility_SCOOPFACTORY.
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY0", "pan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "BREADFACTORY1", "men", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "HandFrontRight", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BREADFACTORY, "HandFrontLeft", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL0", "bbqte", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL1", "bbqme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "BBQGRILL2", "bbqbq", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BBQGRILL, "HandMask", "bbqhandbackmask", ToolAnimeType.Both);
        // Facility_SUSHISHOP drives five slots and no ordinary body object.
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP0", "ter", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP1", "tel_Work", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP2", "net", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP3", "sya", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SUSHISHOP, "SUSHISHOP4", "tel_Wait", ToolAnimeType.Both);
        // Facility_SANDWICHFACTORY drives four slots and no ordinary body object; two of them
        // carry hand clips.
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY0", "sandwich_cheese", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY1", "sandwich_cheeseBunch", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY2", "sandwich_handBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SANDWICHFACTORY, "SANDWICHFACTORY3", "sandwich_handFront", ToolAnimeType.Both);
        // Facility_ODENSTAND drives two slots, the mask, the right hand and Head.
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND0", "oden_chikuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "ODENSTAND1", "oden_chopsticks", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "HandMask", "odenHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "HandFrontRight", "odenHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_ODENSTAND, "Head", "oden_eyes", ToolAnimeType.Both);
        // Facility_CHOCOLATEFACTORY drives the mask, the right leg, "CHOCOLATEFACTORY2" and the
        // right hand. Its body "ChoclateFondueBody" is also an accessory key for the right hand.
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "HandMask", "ChoclateFondueHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "LegFrontRight", "ChoclateFondueLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "CHOCOLATEFACTORY2", "ChocolateaFondueFork", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CHOCOLATEFACTORY, "HandFrontRight", "ChocolateaFondueHandFront", ToolAnimeType.Both);
        // Facility_FLORIST drives "FLORIST0" and three limbs, the limbs matching Worship's.
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "FLORIST0", "floristFlower", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "HandFrontRight", "floristArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "HandBackLeft", "floristArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLORIST, "LegFrontRight", "floristLegFront", ToolAnimeType.Both);
        // Facility_SCOOPFACTORY drives four slots, two of which carry the bread-factory hand
        // clips.
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY0", "breadfactory_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY1", "breadfactory_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY2", "plane", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SCOOPFACTORY, "SCOOPFACTORY3", "chip", ToolAnimeType.Both);
        // Facility_JEWELRYSTUDIO plays its hammer clip on "hamme", which is a fixedColorObjects
        // key. "jewelry_studio" has accessory entries sending each hand's accessory to its front
        // hand object.
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "hamme", "jewelry_hammer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_JEWELRYSTUDIO, "HandFrontRight", "jewelry_hand_right", ToolAnimeType.Both);
        // Facility_RYOTEI drives four slots and no ordinary body object.
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI1", "RyouteiSaucer", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI2", "RyouteiHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI3", "RyouteiSalt", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RYOTEI, "RYOTEI4", "RyouteiArm", ToolAnimeType.Both);
        // Facility_FLOURSHOP drives the left hand and five slots.
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "HandFrontLeft", "OkonomiyakiArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_DOUGH", "OkonomiyakiDough", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_HAND2", "OkonomiyakiHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_HAND1", "OkonomiyakiHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_TERNER", "OkonomiyakiTerner", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_FLOURSHOP, "OKONOMIYAKI_TERNER2", "OkonomiyakiTerner2", ToolAnimeType.Both);
        // Facility_CANDYMAKER drives four slots.
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_ARM_RIGHT", "CandyMakerArmRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_ARM_LEFT", "CandyMakerArmLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_HEAD", "CandyMakerHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CANDYMAKER, "CANDYMAKER_CANDY", "CandyMakerCandy", ToolAnimeType.Both);
        // Facility_SOUPSHOP's five entries equal Facility_DAIRY's, although its body
        // "soupshop_body" differs.
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandFrontLeft", "facility00hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandBackLeft", "facility00HandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandMask", "facility00handBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "HandFrontRight", "facility00HandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_SOUPSHOP, "DAIRY1", "facility00spatula", ToolAnimeType.Both);
        // Facility_CREPESHOP drives the right hand and two slots.
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "HandFrontRight", "crepeshop_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "CREPESHOP_CREPE", "crepeshop_crepe", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_CREPESHOP, "CREPESHOP_SPREADER", "crepeshop_spreader", ToolAnimeType.Both);
        // Facility_RAMENSHOP drives both hands, the right leg and two sieve slots.
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "HandFrontLeft", "ramenshop_handback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "HandFrontRight", "ramenshop_handfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "LegFrontRight", "ramenshop_legfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "RAMENSHOP_SIEVE", "ramenshop_sieve", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_RAMENSHOP, "RAMENSHOP_SIEVESPLASH", "ramenshop_sievesplash", ToolAnimeType.Both);
        // Facility_DONUTSHOP drives one slot, both hands and both front legs.
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "DONUTSHOP_DONUT", "donutshop_donut", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "HandFrontLeft", "donutshop_armback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "HandFrontRight", "donutshop_armfront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "LegFrontLeft", "donutshop_legback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DONUTSHOP, "LegFrontRight", "donutshop_legfront", ToolAnimeType.Both);
        // Facility_DRESSMAKER drives the right hand, Head and the tail.
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "HandFrontRight", "DressMakerArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "Head", "DressMakerHead", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER, "Tail", "DressMakerTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER_PRE, "HandFrontRight", "DressMakerArmFront_Pre", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_DRESSMAKER_PRE, "Tail", "DressMakerTail_Pre", ToolAnimeType.Both);
        // Facility_BENTO drives only two dedicated objects, "BentoHandBack" and "BentoHandFront".
        _RegisterToolAnime(CharaAnime.Facility_BENTO, "BentoHandBack", "Bento_handBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BENTO, "BentoHandFront", "Bento_handFront", ToolAnimeType.Both);
        // Facility_PASTASHOP drives two hands, the right leg and "Ladle".
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "HandFrontRight", "PastaShopArmFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "HandBackRight", "PastaShopArmBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "LegFrontRight", "PastaShopLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_PASTASHOP, "Ladle", "PastaShopOtama", ToolAnimeType.Both);
        // Facility_GELATOSHOP reuses the oden hand clip and "oden_eyes" on Head, with
        // "GELATOSHOP_icedisher" on HandTool.
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "HandFrontRight", "odenHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "Head", "oden_eyes", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GELATOSHOP, "HandTool", "GELATOSHOP_icedisher", ToolAnimeType.Both);
        // Facility_MUSHROOMSHOP's hand entries equal Facility_KITCHEN's.
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "HandFrontLeft", "hand_left", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "HandFrontRight", "hand_right", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM0", "mushroom_back", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM1", "knife", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_MUSHROOMSHOP, "MUSHROOM2", "mushroom_flont", ToolAnimeType.Both);



        // These tool entries repeat object and animation pairs already registered above for
        // several of the same actions, e.g. Pickaxe with "pickax".
        _RegisterToolAnime(CharaAnime.Watering, "Water", "water", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringLong, "Water", "waterlong", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.WateringRepeat, "Water", "waterrepeat", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Pickaxe, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.PickaxeNoSE, "pickax", "pickax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Kuwa, "kuwa", "kuwa", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Hammer, "hamme", "hamme", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Chop, "ax", "ax", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Smoked, "smokedFan", "smokedFan", ToolAnimeType.Both);
        // Torch's tool entry is here; its hand and mask entries come later and copy Watering's.
        _RegisterToolAnime(CharaAnime.Torch, "Torch", "Torch", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Gathering, "kumade", "kumade", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.GatheringFast, "kumade", "kumade_fast", ToolAnimeType.Both);
        // HalloweenPan's spatula goes on "HALLOWEENPANROD" rather than "DAIRY1".
        _RegisterToolAnime(CharaAnime.HalloweenPan, "HALLOWEENPANROD", "facility00spatula", ToolAnimeType.Both);
        // "PaintHand" appears for Paint only here, and HotWaterItaBack also drives it.
        _RegisterToolAnime(CharaAnime.Paint, "PaintBrush", "paint_back_brush", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Paint, "PaintHand", "paint_back_hand", ToolAnimeType.Both);

        // The joya and bell actions use the part names HandRightFront, HandLeftBack, LegFront and
        // TailBack instead of HandFrontRight-style names. Each name must match the child objects
        // of the rig in use.
        _RegisterToolAnime(CharaAnime.RingBell, "HandRightFront", "joyaHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "HandLeftBack", "joyaHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "LegFront", "joyaLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "TailBack", "joyaTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RingBell, "HandTool", "joyaRope", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandRightFront", "joyaBeginHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "LegFront", "joyaBeginLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "TailBack", "joyaBeginTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerBegin, "HandTool", "joyaBeginRope", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandRightFront", "joya_preHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandLeftBack", "joya_preHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "LegFront", "joya_preLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "TailBack", "joya_preTail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammer, "HandTool", "joya_preRope", ToolAnimeType.Both);

        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandRightFront", "joyaHandFront_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandLeftBack", "joyaHandBack_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "LegFront", "joyaLegFront_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "TailBack", "joyaTail_performance", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SwingWoodenHammerAct, "HandTool", "joyaRope_performance", ToolAnimeType.Both);



        // SkiTurnLeft drives five ski objects, a plate, a boot, a front arm and two sticks.
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiPlate", "skiPlateLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiBoot", "skiBootLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiArmFront", "skiArmFrontLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickBack", "skiStickBackTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnLeft, "SkiStickFront", "skiStickFrontTurn", ToolAnimeType.Both);
        // Right-side ski actions reuse the left-side animations; SkiTurnRight and SkiRight play
        // the same clips as SkiTurnLeft and SkiLeft.
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiPlate", "skiPlateLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiBoot", "skiBootLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiArmFront", "skiArmFrontLeftTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickBack", "skiStickBackTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiTurnRight, "SkiStickFront", "skiStickFrontTurn", ToolAnimeType.Both);
        // SkiJump drives the same five ski objects as the turns, with "Jump" clips.
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiPlate", "skiPlateJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiBoot", "skiBootJumpTurn", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiArmFront", "skiArmFrontJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickBack", "skiStickBackJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiJump, "SkiStickFront", "skiStickFrontJump", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiPlate", "skiPlateLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiBoot", "skiBootLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiArmFront", "skiArmFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickBack", "skiStickBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiLeft, "SkiStickFront", "skiStickFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiPlate", "skiPlateLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiBoot", "skiBootLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiArmFront", "skiArmFrontLeft", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickBack", "skiStickBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.SkiRight, "SkiStickFront", "skiStickFront", ToolAnimeType.Both);

        // TruckThrow drives four truck objects.
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckHand", "truck_FrontHand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckLeg", "truck_FrontLeg", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckTail", "truck_Tail", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckThrow, "TruckEar", "truck_Ear", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckHand", "truck_FrontHand_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckLeg", "truck_FrontLeg_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckTail", "truck_Tail_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckBegin, "TruckEar", "truck_Ear_Begin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckHand", "truck_FrontHand_End", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckLeg", "truck_FrontLeg_End", ToolAnimeType.Both);
        // TruckEnd's last entry is on "TruckEar"; TruckEnd has no "TruckTail" entry.
        _RegisterToolAnime(CharaAnime.TruckEnd, "TruckEar", "truck_Ear_End", ToolAnimeType.Both);
        // JumpWithScoop1 and JumpWithScoop2 have this one part entry each.
        _RegisterToolAnime(CharaAnime.JumpWithScoop1, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop2, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.JumpWithScoop3, "TruckScoop", "truck_Scoop", ToolAnimeType.Both);


        // The "Reflection" child object plays its own animation alongside the body, chosen per
        // reflection action.
        _RegisterToolAnime(CharaAnime.ReflectionWaitFront, "Reflection", "waitflont", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWaitBack, "Reflection", "waitback", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkFront, "Reflection", "walk", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionWalkBack, "Reflection", "backwalk", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionGlad, "Reflection", "glad_reflection", ToolAnimeType.Both);
        // ReflectionCrouch is the only reflection action whose entries are all in this block, and
        // the only one here that also drives a non-Reflection object, Crouch's hand clip.
        _RegisterToolAnime(CharaAnime.ReflectionCrouch, "HandFrontRight", "crouch_Hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionCrouch, "Reflection", "crouch_with_hand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepBegin, "Reflection", "sleepBegin", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleepEnd, "Reflection", "sleepEnd", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSleeping, "Reflection", "sleeping", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPose, "Reflection", "sig_pose", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionSigPoseReserve, "Reflection", "sig_pose_reserve", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront1, "Reflection", "jumpfront1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack1, "Reflection", "jumpback1", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront2, "Reflection", "jumpfront2", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack2, "Reflection", "jumpback2", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpFront3, "Reflection", "jumpfront3", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionJumpBack3, "Reflection", "jumpback3", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.ReflectionHalfSittingBack, "Reflection", "halfSittingBack", ToolAnimeType.Both);

        // RopeHangOnFront has two entries, and RopeHangOnBack has none.
        _RegisterToolAnime(CharaAnime.RopeHangOnFront, "DestroyHandRight", "ropeHangOnFrontHandRight", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.RopeHangOnFront, "DestroyHandLeft", "ropeHangOnFrontHandLeft", ToolAnimeType.Both);

        // These two entries copy Watering's hand and mask clips for Torch.
        _RegisterToolAnime(CharaAnime.Torch, "HandMask", "wateringHandBackMask", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Torch, "HandFrontRight", "wateringHandFront", ToolAnimeType.Both);

        // BellHammer drives four joya-style objects.
        _RegisterToolAnime(CharaAnime.BellHammer, "HandRightFront", "bell_preHandFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BellHammer, "HandLeftBack", "bell_preHandBack", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BellHammer, "LegFront", "bell_preLegFront", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.BellHammer, "TailBack", "bell_preTail", ToolAnimeType.Both);
        // These repeat the Facility_SMOKING, GRILL, BLENDER and POT entries from the facility
        // block; "GRILL1" is the one object not registered there.
        _RegisterToolAnime(CharaAnime.Facility_SMOKING, "SMOKING0", "smokedFan", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL0", "spatula", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_GRILL, "GRILL1", "grillhand", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER0", "mixerFoot", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_BLENDER, "BLENDER1", "mixerPedal", ToolAnimeType.Both);
        _RegisterToolAnime(CharaAnime.Facility_POT, "POT0", "wood", ToolAnimeType.Both);

        // The second argument is the id in soundDefTable's inner dictionary, so reusing an id for
        // the same action would collide. Angry, ShortAngry and Surprise use id 0. Chop registers
        // three separate sounds at ids 3, 9 and 15.
        _RegisterPlaySound(CharaAnime.Angry, 0, SoundManager.SE.CatTapAngry);
        _RegisterPlaySound(CharaAnime.ShortAngry, 0, SoundManager.SE.CatTapAngry);
        _RegisterPlaySound(CharaAnime.Surprise, 0, SoundManager.SE.CatTap);
        // Pickaxe is the only destroy action with a sound; PickaxeNoSE and Kuwa share its body and
        // have none here.
        _RegisterPlaySound(CharaAnime.Pickaxe, 6, SoundManager.SE.RockBreak);
        _RegisterPlaySound(CharaAnime.Chop, 3, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 9, SoundManager.SE.TreeRemove);
        _RegisterPlaySound(CharaAnime.Chop, 15, SoundManager.SE.TreeRemove);

        // Apron variants. The option name "Apron" is also the key of the Apron entry in
        // fixedColorObjects.
        _RegisterOptionAnime(CharaAnime.Wait, "Apron", "APRON_waitfront");
        _RegisterOptionAnime(CharaAnime.Run, "Apron", "APRON_runBack");
        _RegisterOptionAnime(CharaAnime.Glad, "Apron", "APRON_glad");
        _RegisterOptionAnime(CharaAnime.GladMute, "Apron", "APRON_glad");

        // The first argument is a body animation name as registered through _RegisterAnime. It is
        // compared case-sensitively against that name.
        _RegisterAccessorySpecificSprite("repair", Accessory.SpecificPartType.LeftHand, "FishingHand");
        // "repair" maps both hands, the right hand to "FishingHandR".
        _RegisterAccessorySpecificSprite("repair", Accessory.SpecificPartType.RightHand, "FishingHandR");
        _RegisterAccessorySpecificSprite("sit_side_shake_hand", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        _RegisterAccessorySpecificSprite("farmCare_01", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        _RegisterAccessorySpecificSprite("build_02", Accessory.SpecificPartType.RightHand, "HandFrontRight");

        // "foodbase" sends both hands' accessories to the same "FoodHand" object.
        _RegisterAccessorySpecificSprite("foodbase", Accessory.SpecificPartType.RightHand, "FoodHand");
        _RegisterAccessorySpecificSprite("foodbase", Accessory.SpecificPartType.LeftHand, "FoodHand");

        _RegisterAccessorySpecificSprite("oden", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        _RegisterAccessorySpecificSprite("ChoclateFondueBody", Accessory.SpecificPartType.RightHand, "HandFrontRight");

        // For the bbq and spit bases, the right hand follows the BBQGRILL0 object instead of a
        // hand object, because those animations drive the hand through that slot.
        _RegisterAccessorySpecificSprite("bbqbase", Accessory.SpecificPartType.RightHand, "BBQGRILL0");
        // "bbqbaseNonLoop" sends the right hand to HandFrontRight, the object that EatFood and
        // EatFoodWait drive, while "bbqbase" sends it to BBQGRILL0.
        _RegisterAccessorySpecificSprite("bbqbaseNonLoop", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        _RegisterAccessorySpecificSprite("cookingbase", Accessory.SpecificPartType.LeftHand, "HandFrontLeft");
        _RegisterAccessorySpecificSprite("cookingbase", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        // "jewelry_studio" maps each hand to its own front hand object.
        _RegisterAccessorySpecificSprite("jewelry_studio", Accessory.SpecificPartType.LeftHand, "HandFrontLeft");
        _RegisterAccessorySpecificSprite("jewelry_studio", Accessory.SpecificPartType.RightHand, "HandFrontRight");
        _RegisterAccessorySpecificSprite("SpitBase", Accessory.SpecificPartType.RightHand, "BBQGRILL0");
        _RegisterAccessorySpecificSprite("SpitBaseOne", Accessory.SpecificPartType.RightHand, "BBQGRILL0");
    }
}
