using UnityEngine;
using Drarivan.Models;
using Drarivan;

/// <summary>
/// バージョン情報を管理するクラス
/// </summary>
public class VerController
{
    public VerController()
    { }

	/// <summary>
	/// チェックとバージョンアップ
	/// </summary>
	/// <param name="version">Version.</param>
    public static void CheckAndUpdate(string version)
    {
        // Raised first so the tutorial waits while versions are checked; every branch that ends
        // without a request lowers it again.
        TutorialLine.StopTutorialByNews = true;

		//島Pの場合は処理しない
		if(FriendIslandController.In())
		{
            TutorialLine.StopTutorialByNews = false;
			return;
		}
		

		//マスターバージョンが変わっていれば更新情報ダイアログを表示
		if((PrefsAccessor.MasterVersion.Length > 0 && PrefsAccessor.MasterVersion != version) || PrefsAccessor.MasterVersion.Length == 0)
		{
			// Players at level 1 or below get no news dialog, and the master version is not
			// stored, so the check runs again later.
			if(PlayerController.GetLevel() <= 1)
			{
				TutorialLine.StopTutorialByNews = false;
				return;
			}
				
			var req = new global::Drarivan.Models.Apis.GetVers();
			req.SetWaitSignal(false);
            // The flag raised above is lowered once the request completes, unless the news dialog
            // opens; that dialog lowers it when it closes.
            req.Request((global::Drarivan.Error error, VerModel data) => {
                TutorialLine.StopTutorialByNews = false;
                if(!error.hasError)
				{
					// The first information version seen is only stored, so a fresh install never
					// shows the dialog.
					if(PrefsAccessor.InformationVersion.Length <= 0)
						PrefsAccessor.InformationVersion = data.information;
					else if((PrefsAccessor.InformationVersion.Length > 0) && (PrefsAccessor.InformationVersion != data.information))
					{
						TutorialLine.StopTutorialByNews = true;
						UIController.sInstance.OpenInformationDialog();
						PrefsAccessor.InformationVersion = data.information;
					}
					// Stored only on success, so a failed request leaves the master version
					// unchanged and the check repeats next time.
					PrefsAccessor.MasterVersion = version;
                }
            });
		}
		else
            TutorialLine.StopTutorialByNews = false;
	}

}
