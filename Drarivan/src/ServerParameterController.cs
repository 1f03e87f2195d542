/*
 * Loads server parameters once at boot. When the Boot scene starts, a coroutine posts the user id
 * to /parameter/get and hands the result to the fishery settings and the three parameter objects.
 * Either outcome sets ServerParameterLoadState.m_HasServerParamLoaded, and
 * m_IsServerRequestSuccess records which outcome happened.
 */
using UnityEngine;
using System.Collections;

public class ServerParameterController : EL_Singleton<ServerParameterController> {
	public OrderPresentServerParameterModel ORDER_PRESENT_EVENT_PARAM;
	public OrderListCSVModel ORDER_LIST_CSV_MODEL_PARAM;
	public ScoreEventMasterServerTempModel SCORE_EVENT_PARAM;

	public static ServerParameterController I{
		get{
			return GetInstance ();
		}
	}

	protected override void Initialize ()
	{
	}

	void Start ()
	{
		if (Application.loadedLevelName.Equals ("Boot")) {
			StartCoroutine (StartLoadServerParameter ());
		}
	}

	IEnumerator StartLoadServerParameter ()
	{
		// Waits one frame, so the request is sent after Start has returned.
		yield return null;
		
		Singleton<HTTPRequest2>.I.RequestAPI<ServerParameterModel> (
				"/parameter/get",
				HTTP.MakePostParams2 (
					"userId", PlayerController.GetUserId ().ToString ()),
				delegate(ServerParameterModel result) {
					FisherySettingsModel.SetServerFisheryParameters (result);
					ORDER_PRESENT_EVENT_PARAM.SetServerOrderPresentParameters (result, false);
					ORDER_LIST_CSV_MODEL_PARAM.SetServerParameters (result, false);
					SCORE_EVENT_PARAM.SetServerParameters (result, false);

					ServerParameterLoadState.m_HasServerParamLoaded = true;
					ServerParameterLoadState.m_IsServerRequestSuccess = true;
				},
				delegate() {
					// On failure, only the fishery and order-present features are disabled; the
					// order list and score event objects are left untouched.
					FisherySettingsModel.IsEnable = false;
					ORDER_PRESENT_EVENT_PARAM.IsEnable = false;

					ServerParameterLoadState.m_HasServerParamLoaded = true;
					ServerParameterLoadState.m_IsServerRequestSuccess = false;

					Debug.LogError ("Request Error!!!!");
				},
				null,
				true
			);
	}

	public void SetParameters ()
	{
		// Only the order-present object is applied here, and only when it is assigned.
		if (ORDER_PRESENT_EVENT_PARAM != null)
			ORDER_PRESENT_EVENT_PARAM.SetOrderPresentParameters ();
	}
}

public static class ServerParameterLoadState
{
	public static bool m_HasServerParamLoaded;
	public static bool m_IsServerRequestSuccess;
}
