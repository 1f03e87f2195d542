/*
 * Static console commands. Server-backed commands build an API model, call Request with a
 * callback, and on error log to the shared "debug" logger and stop; the others change controllers
 * or scene objects directly. Some commands chain: Copy ends in SwitchUser, SwitchUser ends in
 * Reboot, and SuperUser combines the level, money, gold and tutorial commands. Scene commands find
 * their targets by fixed hierarchy paths under "Game" and "BackGround", so they depend on those
 * objects being present when the command runs.
 */
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Console commands. Each attribute gives the command name, a help text and a short alias.
/// </summary>
public class NyankoDebugCommands
{
    public static bool ignoreError;
    /// <summary>
    /// Shared by every command; each error path in the request callbacks logs through it.
    /// </summary>
    private static Logger logger = new Logger("debug");

    /// <summary>
    /// Public and static, so each holds one process-wide value, and both start at zero.
    /// </summary>
    public static float networkErrorRate = 0f;
    public static float networkDelay = 0f;

    [DebugCommand("reboot", "再起動します", "re")]
    public static void Reboot()
    {
        // Stops the friend-island dialog from opening during the return home that acts as a
        // restart.
        GameController.DontOpenMoveFriendIslandDialog = true;
        FriendIslandController.BackToHome(false);
    }

    [DebugCommand("copy", "本番ユーザーデータをコピーして上書きします", "cp")]
    public static void Copy(int targetUserId, string username, string password)
    {
        // The copy endpoint is only reachable from the local host type, so other environments stop
        // here.
        if (Credentials.Instance.hostType != Credentials.HostType.LOCAL)
        {
            logger.Error("内部のポートが防がれているので、現在はローカル環境でしか使えません");
            return;
        }
        // The request carries the target id and login, and the callback is given the id the server
        // assigns to the copy.
        new CopyUser
        {
            userId = targetUserId,
            username = username,
            password = password
        }.Request((error, userId) =>
        {
            if (error.hasError)
            {
                logger.Error("failed copy user.");
                return;
            }
            // On success the save is replaced with the user id the server returns.
            SwitchUser(userId);
        });
    }

    [DebugCommand("switch", "セーブデータを指定したユーザーのもので上書きします", "sw")]
    public static void SwitchUser(int userId)
    {
        // rewrite asks the server to write the backup over the current user id.
        new GetBackup
        {
            // The id comes from the caller directly or, through Copy, from the server's reply.
            userId = userId,
            rewrite = true
        }.Request((error, backup) =>
        {
            if (error.hasError)
            {
                logger.Error("failed switch user.");
                return;
            }

            // The save is written first and the mission and score-event caches are cleared before
            // the reboot, so the new data is loaded fresh.
            SaveDataManager.WriteStringData(backup.common, backup.GetIslands());
            MissionController.ClearData();
            ScoreEventUtil.ClearData();
            Reboot();
        });
    }

    /// <summary>
    /// Adds the item to the present box on the server; on success the returned userItem is not
    /// used.
    /// </summary>
    [DebugCommand("get-present", "指定したitemId, itemCountをプレゼントボックスに追加します ", "gp")]
    public static void getPresent(int itemId, int itemCount)
    {
        new GetPresent
        {
            itemId = itemId,
            itemCount = itemCount
        }.Request((error, userItem) =>
        {
            if (error.hasError)
            {
                logger.Error("failed switch user.");
                return;
            }
        });
    }

    [DebugCommand("delete-all-item", "所持しているアイテムを全て破棄します", "dai")]
    public static void DeleteAllItem()
    {
        // Enum.GetValues walks every declared ItemList value, including NONE, which the loop then
        // skips.
        Array values = Enum.GetValues(typeof(ItemList));
        foreach (ItemList itemList in values)
        {
            // NONE is a sentinel, not a real item.
            if (itemList == ItemList.NONE)
            {
                continue;
            }
            int itemCount = PlayerController.GetItemCount(itemList);
            // The count is zeroed by adding its negative, and then the entry is removed from the
            // box.
            PlayerController.AddItemCount(itemList, -itemCount);
            PlayerController.GetBox().Remove(itemList);
        }
    }

    /// <summary>
    /// The parameter is an int, so only whole-number scales can be set: 2 runs game time at double
    /// speed and 0 pauses it.
    /// </summary>
    [DebugCommand("set-time-scale", "タイムスケールを指定した値に変更します", "sts")]
    public static void SkipAllTutorial(int value)
    {
        Time.timeScale = value;
    }

    [DebugCommand("skip-all-tutorial", "チュートリアルを全てスキップします", "sat")]
    public static void SkipAllTutorial()
    {
        // Only TutorialLine components on the TutorialController's own object are quit.
        TutorialLine[] components = TutorialController.sInstance.GetComponents<TutorialLine>();
        foreach (TutorialLine line in components)
        {
            TutorialController.QuitTutorialLine(line);
        }
    }

    [DebugCommand("super", "パラメータを大幅に上昇させます", "su")]
    public static void SuperUser()
    {
        int level = PlayerController.GetLevel();
        // Raises the level to exactly 250, whatever the current level is.
        GameController.DeBugAddLevel(250 - level);
        // 2147483647 is int.MaxValue.
        PlayerController.SetMoney(2147483647L);
        // Both the real and dummy money are set to the same maximum value.
        PlayerController.SetDummyMoney(2147483647L, true);
        PlayerController.SetCatCoin(2147483647);
        // The gold amount is sent as a server request, so the rubies arrive through its callback
        // and not at once.
        AddRuby(1000000);
        // Calls the parameterless overload, which skips the tutorials, not the time-scale command.
        SkipAllTutorial();
    }

    [DebugCommand("add-level", "レベルを指定した値分プラスします", "al")]
    public static void AddLevel(int value)
    {
        GameController.DeBugAddLevel(value);
    }

    [DebugCommand("add-gold", "ルビーを追加します", "ag")]
    public static void AddRuby(int value)
    {
        // The requested amount is logged as an error entry before the request is sent, so it shows
        // in the error log.
        var addGold = new AddGold
        {
            itemCount = value
        };
        Debug.LogError(value);
        addGold.Request(delegate (Drarivan.Error error, int data)
            {
                if (error.hasError)
                {
                    logger.Error("failed receive traveler.");
                    return;
                }
            });
    }

    [DebugCommand("add-cat", "にゃんこを指定した値分追加します", "ac")]
    public static void AddCat(int value)
    {
        // Positive values add cats. Negative values remove cats only while no cat is working. Zero
        // does nothing.
        if (value > 0)
        {
            // New cats are placed at the camera position, normalised to character space.
            Vector3 localPosition = CharacterStateBase.NormalizePosition(GameCamera.Position);
            for (int i = 0; i < value; i++)
            {
                // Each purchase goes through CatController, so counts are kept the same way as a
                // normal purchase.
                Character character = CatController.PurchaseNewCat();
                character.transform.localPosition = localPosition;
            }
        }
        else if (PlayerController.GetWarkingCatCount() == 0 && value < 0)
        {
            Transform freeBox = CatController.GetFreeBox();
            if (freeBox == null)
            {
                throw new Exception("not found free box.");
            }
            Character[] cats = freeBox.gameObject.GetComponentsInChildren<Character>();
            // removed counts down by one per destroyed cat. With value -3 the loop breaks once
            // removed reaches -3, so three cats go, or every cat in the box if there are fewer.
            int removed = 0;
            foreach (Character cat in cats)
            {
                UnityEngine.Object.Destroy(cat.gameObject);
                // The total cat count is lowered once for each destroyed cat, so it stays in step
                // with the objects removed.
                PlayerController.AddAllCatCount(-1);
                removed--;
                if (value >= removed)
                {
                    break;
                }
            }
        }
    }

    [DebugCommand("extend-area", "全てのエリアを開放します", "ea")]
    public static void ExtendAllArea()
    {
        ExtendFieldManager bridge = GameObject.Find("BackGround").transform.Find("BrokenBridgeBase").GetComponent<ExtendFieldManager>();
        // An inactive base is skipped, so running the command again leaves already-open areas
        // alone.
        if (bridge.gameObject.activeInHierarchy)
        {
            bridge.RequestStartExtend();
            // The extension is started first and then has its timer skipped, so it finishes at
            // once.
            bridge.SkipTime();
        }
        ExtendFieldManager staircase = GameObject.Find("BackGround").transform.Find("BrokenStaircaseBase").GetComponent<ExtendFieldManager>();
        if (staircase.gameObject.activeInHierarchy)
        {
            staircase.RequestStartExtend();
            staircase.SkipTime();
        }
        // Signs Kanban_0 to Kanban_5 under "BushBox(Clone)" are each handled in turn.
        for (int i = 0; i < 6; i++)
        {
            string name = "Kanban_" + i;
            ExtendFieldManager kanban = GameObject.Find("Game").transform.Find("BushBox(Clone)/" + name).GetComponent<ExtendFieldManager>();
            // The extend and skip steps repeat for as long as the sign's object stays active in
            // the hierarchy.
            while (kanban.gameObject.activeInHierarchy)
            {
                kanban.RequestStartExtend();
                kanban.SkipTime();
            }
        }
        BrokenFishingObject brokenFishingPoint = GameObject.Find("Game").transform.Find("FishingPointLocater/BrokenFishingPoint").GetComponent<BrokenFishingObject>();
        ExtendBuildingObject fishingPointBuilding = brokenFishingPoint.GetComponent<ExtendBuildingObject>();
        // The fishing point is extended whatever its current state, with no active check.
        fishingPointBuilding.StartExtend();
        fishingPointBuilding.SkipTime();
    }

    [DebugCommand("erase-tree-rock", "全ての木と岩を削除します", "etr")]
    public static void EraseTreeAndRock()
    {
        // Each tree and rock is queued for removal and then given its destroy animation.
        var treeBox = GameObject.Find("Game").transform.Find("TreeBox");
        // Every child of TreeBox is expected to carry an ObstacleTreeManager.
        foreach (Transform t in treeBox)
        {
            var manager = t.GetComponent<ObstacleTreeManager>();
            manager.DestroyReserve();
            manager.SetChopAction();
            manager.SetFallsDownAction(true);
        }

        var rockBox = GameObject.Find("Game").transform.Find("RockBox");
        // Every child of RockBox is expected to carry a RockManager.
        foreach (Transform t in rockBox)
        {
            var manager = t.GetComponent<RockManager>();
            manager.DestroyReserve();
            manager.CreateParticle();
            manager.DestroyStart();
        }
    }

    [DebugCommand("bye-cat", "客にゃんこを全て帰します", "bc")]
    public static void ByeByeAllCat()
    {
        // Cats waiting in the shop lines are sent home first, then the other customers.
        ShopLineManager.sInstance.ByeByeAllCat();
        CustomerManager.sInstance.ByeByeAllCat();
        // Advances the game clock by a large tick count so that timed customer state moves on.
        GameController.sInstance.m_DeltaTime += 6000000000L;
    }

    [DebugCommand("receive-traveler", "たびにゃんを受け入れます", "rt")]
    public static void ReceiveTraveler()
    {
        // Without ids the server picks the traveler; the count it returns is not used.
        new Drarivan.Models.Apis.ReceiveTraveler().Request(delegate (Drarivan.Error error, int travelers)
        {
            if (error.hasError)
            {
                logger.Error("failed receive traveler.");
                return;
            }
            // Refreshes local state from the server after the traveler change.
            WebRequest.Refresh(delegate
            {
            }, delegate
            {
            });
        });
    }

    [DebugCommand("receive-specified-traveler", "たびにゃんを指定して受け入れます", "rst")]
    public static void ReceiveSpecifiedTraveler(int headId, int bodyId, int colorId, int timeId)
    {
        // Unlike ReceiveTraveler, this form lets the caller choose the head, body, color and time
        // ids.
        new Drarivan.Models.Apis.ReceiveTraveler
        {
            headId = headId,
            bodyId = bodyId,
            colorId = colorId,
            timeId = timeId
        }.Request(delegate (Drarivan.Error error, int userId)
        {
            if (error.hasError)
            {
                logger.Error("failed receive traveler.");
                return;
            }
            WebRequest.Refresh(delegate
            {
            }, delegate
            {
            });
        });
    }

    [DebugCommand("kick-out-traveler", "たびにゃんを追い出します", "kot")]
    public static void KickOutTraveler()
    {
        // On success the local state is refreshed from the server, the same way as after receiving
        // a traveler.
        new Drarivan.Models.Apis.KickOutTraveler().Request(delegate (Drarivan.Error error, int userId)
        {
            if (error.hasError)
            {
                logger.Error("failed receive traveler.");
                return;
            }
            WebRequest.Refresh(delegate
            {
            }, delegate
            {
            });
        });
    }
}
