/*
 * Guides the player to grow honey through the ruby dialog. It waits for the "Bee" tutorial to end,
 * shows a cat speech after a delay and moves the camera above the apiary. In WAIT, Update re-aims
 * one arrow every frame. The arrow goes to the ruby dialog's OK button while that dialog is open
 * for a honey animal, and to the grow meter's shortage button while the meter shows honey.
 * Otherwise it points above the first bee. ActiveArrow remembers the last target, so the arrow is
 * rebuilt only when its target changes.
 */
using System;


public class Tutorial_Ruby : TutorialBase2<Tutorial_Ruby> {

    public enum StateList
    {
        WAIT_BEE_TUTORIAL,
        DELAY,
        MSG0,
        MOVE_CAMERA,
        WAIT,
    };

    private enum ArrowType
    {
        Unknown,
        UI,
        Game,
    }


    UnityEngine.Transform bee;
    ArrowType beforeArrowType;
    UnityEngine.Transform arrowParent;
    bool pushOkButton;



    /// <summary>
    /// Does nothing here; Update jumps to DELAY once TutorialController reports the "Bee" tutorial
    /// as ended.
    /// </summary>
    public void WAIT_BEE_TUTORIAL() {
    }

    public void DELAY() {
        // Passes 18.0f as the delay before the next step runs.
        NextTutorial(18.0f);
    }

    public void MSG0() {
        Speech(SpeechCatType.CAT, 19);
    }

    public void MOVE_CAMERA() {

        var apiary = TutorialUtility.GetApiary();
        // Without an apiary there is nothing to point at, so the tutorial quits instead of
        // advancing.
        if (apiary == null) {
            QuitTutorial();
            return;
        }
        // Aims 3 units above the apiary rather than at it.
        MoveCamera(apiary.position + UnityEngine.Vector3.up * 3f);
        NextTutorial();
    }

    public void WAIT() {
        SaveProgress();
        // Takes the first bee returned; _ShowArrowToApiary reads this field and returns early
        // while it is null.
        bee = TutorialUtility.GetBee()[0];
    }


    private void _ShowArrowToApiary() {

        if (bee == null) {
            return;
        }

        // The offset (0, 3, -1) puts the arrow 3 units above the bee and 1 unit lower on z.
        ActiveArrow(ArrowType.Game, null, bee.transform.position + new UnityEngine.Vector3(0, 3, -1), UnityEngine.Quaternion.identity);
    }

    protected override void Update() {
        base.Update();

        if (Progress == (int)StateList.WAIT_BEE_TUTORIAL && TutorialController.IsTutorialEnd("Bee")) {
            MoveTutorial((int)StateList.DELAY, 0f);
            return;
        }

        if (Progress == (int)StateList.WAIT) {


            // 数が足りなかったときのダイアログが開いているかどうか
            var gmBtnUI = UIController.sInstance.m_GrowMeter;
            // With no grow meter UI there is no dialog to inspect, so the arrow falls back to the
            // bee.
            if (gmBtnUI == null) {
                _ShowArrowToApiary();
                return;
            }


            var useRubyDialog = gmBtnUI.transform.parent.FindChild("DialogUseRuby");
            if (useRubyDialog != null && useRubyDialog.gameObject.activeSelf) {
                var ui = useRubyDialog.GetComponent<UseRubyDialog>();
                // A localScale.x of 0.1 or less counts a dialog that is still scaling open as not
                // shown yet. The arrow moves here only when the dialog is for an animal that grows
                // honey.
                if (useRubyDialog.localScale.x > 0.1f && ui != null && ui.Animal != null && ui.Animal.m_GrowItem == ItemList.HONEY) {
                    // The 180 degree turn about z flips the arrow, which sits 100 units below the
                    // OK button.
                    ActiveArrow(ArrowType.UI, ui.transform.FindChild("SkipTimeButtonList/ButtonOK"), new UnityEngine.Vector3(0, -100, -5), UnityEngine.Quaternion.Euler(0, 0, 180));
                    return;
                }
            }

            // A meter that is hidden, has no animal, or shows another grow item sends the arrow
            // back to the bee.
            if ( ! gmBtnUI.gameObject.activeSelf || gmBtnUI.Animal == null || gmBtnUI.Animal.m_GrowItem != ItemList.HONEY) {
                _ShowArrowToApiary();
                return;
            }

            ActiveArrow(ArrowType.UI, gmBtnUI.transform.FindChild("ShortageButton"), new UnityEngine.Vector3(0, 95, -3), UnityEngine.Quaternion.identity);
        }
    }

    private void ActiveArrow(ArrowType type, UnityEngine.Transform parent, UnityEngine.Vector3 offset, UnityEngine.Quaternion rotate) {

        // The same type and parent as the last call means the arrow is already in place. Skipping
        // stops it being re-activated every frame. Game arrows always pass a null parent, so
        // repeated Game calls are skipped after the first one.
        if (type == beforeArrowType && arrowParent == parent) {
            return;
        }
        beforeArrowType = type;
        arrowParent = parent;

        // Switching to the game arrow hides the UI arrow, and switching to the UI arrow hides the
        // game arrow. ArrowType.Unknown changes nothing.
        if (type == ArrowType.Game) {
            ResetAdvertise();
            DeactiveUIArrow();
            ActiveGameArrow(offset);
        } else if (type == ArrowType.UI) {
            DeactiveGameArrow();
            ActiveUIArrow(offset, rotate, parent);
        }
    }

    public override void OnPushOkRubyDialog() {
        pushOkButton = true;
    }

    public override bool IsAbort() {
        // Aborts once the ruby dialog's OK button was pushed or the player already holds at least
        // one honey.
        return (pushOkButton || PlayerController.GetItemCount(ItemList.HONEY) > 0);
    }

    public override void OnGrowth(AnimalManager animal) {
        // Honey growth outside WAIT is ignored.
        if (animal.m_GrowItem == ItemList.HONEY && Progress == (int)StateList.WAIT) {
            QuitTutorial();
        }
    }

}
