using System;
using System.Collections.Generic;

[Serializable]
public class ScoreEventMasterServerTempModel {

	// 最終結果の一時リスト
    public List<ScoreEventMasterServerModel> EVENT_LISTPARTS = new List<ScoreEventMasterServerModel>();
	// 最終結果以外の一時リスト.
	public List<ScoreEventItemPointMasterServerModel> POINT_LISTPARTS = new List<ScoreEventItemPointMasterServerModel>();

	public ScoreEventMasterServerTempModel() {
	}


	// すべてのイベントの情報を設定する
	public void SetServerParameters(ServerParameterModel param = null, bool boot = false) {

		// Replaces both lists with the ones held by param, so the empty lists from construction
		// are discarded; a null param changes nothing, and boot is not read.
		if (param == null) {
			return;
		}
		EVENT_LISTPARTS = param.SCORE_EVENT_INFO_LIST;	// 最終結果の一時リスト
        POINT_LISTPARTS = param.SCORE_EVENT_INFO_POINT_LIST;	// 最終結果以外の一時リスト.
		
		if (EVENT_LISTPARTS != null) {
		}
		if (POINT_LISTPARTS != null) {
		}
	}
	
	private void DumpOrderListParts() {
	}

}
