/*
 * Fetches server parameters for the current user and hands them to the game's settings holders.
 * Awake stores the component in sInstance, so other code reaches the last one awakened.
 * SetServerStatus posts to /parameter/get with the user id. On success each settings holder takes
 * its part of the response. On error, campaign, explorer, shop and UI settings fall back to
 * offline defaults. Both paths finish by setting the connecting panel flag to true.
 */
using UnityEngine;

public class ServerStatusController : MonoBehaviour {
    public static ServerStatusController sInstance = null;

    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// get server status
    /// </summary>
    public void SetServerStatus()
    {
        // The connecting panel's visibility first mirrors whether the network connect panel is
        // active.
        SetConnectionIcon(UIController.sInstance.m_NetworkConnectPanel.activeSelf);
        HTTPRequest2.I.RequestAPI<ServerParameterModel>(
            "/parameter/get",
            HTTP.MakePostParams2(
                "userId", PlayerController.GetUserId().ToString()
            ),
            (result) =>
            {
                OrderIsland1CatManager.SetLotItemList(result);
                OrderPresentSettingsModel.SetServerParameters(result);
                FishingController.sInstance.RAREFISH_SPAWN_INTERVAL = result.RareFishInterval;
                EventController.SetServerEventParameters(result);
                FlowerBedSettingsModel.SetServerFlowerParameters(result);
                ExplorerParameterModel.SetServerExplorerParameters(null);
                FisherySettingsModel.SetServerFisheryParameters(result);
                ShopLayoutSettings.I.SetServerShopLayoutParameters(result.shop);
                UIWindowInGameSceneSwitcher.I.SetUIButtonSettings(result.uiButton);
                // Reapplies the window type the switcher currently reports, after its button
                // settings were replaced.
                UIWindowInGameSceneSwitcher.I.SetWindowType(UIWindowInGameSceneSwitcher.I.GetWindowType());
                EventFishDictionarySettings.I.SetServerEventModel(result.EVENT_FISH_DICTIONARY);

                // ServerParamManager may not exist; when it does, it receives the parameters and
                // is told loading succeeded.
                if (ServerParamManager.I != null)
                {
                    ServerParamManager.I.SetParam(result);
                    ServerParamManager.I.OnLoadComplete(true);
                }

                SetConnectionIcon(true);
            },
            () =>   // error
            {
                if (EventController.sInstance != null)
                {
                    EventController.sInstance.ResetCampaignParameter();
                    EventController.sInstance.ShopDecoPartsUpdateForOffline();
                }
                ExplorerParameterModel.IsEnable = false;
                
                // Here the manager falls back to defaults and is told loading failed.
                if(ServerParamManager.I != null)
                {
                    ServerParamManager.I.SetDefault();
                    ServerParamManager.I.OnLoadComplete(false);
                }
                ShopLayoutSettings.I.SetServerShopLayoutParameters();
                UIWindowInGameSceneSwitcher.I.SetUIButtonSettings(null);
                UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);

                Debug.LogError("Request Error!!!!");
                SetConnectionIcon(true);
            },
            null,
            true
        );
    }
    private void SetConnectionIcon(bool flag)
    {
        WebRequest.sInstance.m_VisibleConnectingPanel = flag;
    }
}
