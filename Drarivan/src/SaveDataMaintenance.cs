/*
 * Runs a server-driven save-data maintenance mode whose on/off flag lives in PlayerPrefs. Execute
 * uploads the current common and per-island JSON once; by reply status it finishes, shows server
 * messages, or on READY validates and writes the returned data, then calls complateMaintenance.
 * UpdateInternal instead starts a coroutine that blocks touch and repeats the upload every
 * m_PollingInterval seconds until the flag clears, writing READY data only after a reboot dialog
 * is confirmed. Each request takes a new m_lastMaintenanceApiId, which callbacks compare to ignore
 * superseded requests.
 */
using Drarivan;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveModel2 = SaveDataModel_2;
using ServerModel = Drarivan.Models;

public class SaveDataMaintenance
{
	private const string nowMaintenancePrefsKey = "_NOW_MAINTENANCE_";

	/// <summary>
	/// Set once a run starts in UpdateInternal so later calls do nothing; cleared by ResetValues or
	/// when the coroutine's complateMaintenance succeeds with ret.m false.
	/// </summary>
	private static bool m_BeforeMaintenance;

	/// <summary>
	/// Shared count of failed validations. The coroutine retries every 3 s while it is below 5;
	/// Execute pre-increments it, so from 0 the first four failures show the fatal network dialog
	/// and later ones MAINTENANCE_ERROR.
	/// </summary>
	private static int m_InvalidSaveData = 0;

	/// <summary>
	/// Incremented before each request; a callback acts only if no newer request has started since
	/// it captured its id.
	/// </summary>
	private static int m_lastMaintenanceApiId;

	/// <summary>
	/// Seconds between polling rounds: the server interval floored at 10, 3 while retrying invalid
	/// data, and 1073741823 after retries run out, which keeps the loop waiting.
	/// </summary>
	private static int m_PollingInterval = 60;

	/// <summary>
	/// Kept in PlayerPrefs as 0 or 1 so it survives restarts; any non-zero stored value reads as
	/// true.
	/// </summary>
	public static bool nowMaintenance
	{
		get
		{
			return PlayerPrefs.GetInt("_NOW_MAINTENANCE_", 0) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("_NOW_MAINTENANCE_", (!value) ? 0 : 1);
		}
	}

	public static void UpdateInternal(MonoBehaviour routineParent)
	{
		// Does nothing on a friend island, after a run has begun, or while touch is not free; a
		// later call starts the run once conditions allow.
		if (nowMaintenance && !FriendIslandController.In())
		{
			if (!m_BeforeMaintenance && (GameController.sInstance == null || GameController.sInstance.IsTouchFree()))
			{
				Debug.LogError("メンテナンスを開始");
				m_BeforeMaintenance = true;
				string message = GameString.GetString("MAINTENANCE_PROCESSING");
				// The processing dialog has a no-op OK callback; the coroutine later closes it by
				// the name DialogOk before showing the reboot or error dialog.
				UIController.OpenOkDialogStartCoroutine(string.Empty, message, delegate
				{
				}, null, false, true);
				routineParent.StartCoroutine(_WatchFinishRoutine());
			}
		}
	}

	/// <summary>
	/// Disables touch, then each round uploads the current save data, yields frames until a
	/// callback sets finished, and waits m_PollingInterval seconds. Touch returns only after the
	/// flag clears.
	/// </summary>
	private static IEnumerator _WatchFinishRoutine()
	{
		TouchController.m_TouchableFlag = false;

        bool finished;
		int lastId;

		while (nowMaintenance)
		{
			finished = false;
			// A response is ignored if another request, here or in Execute, has started since this
			// id was taken.
			lastId = ++m_lastMaintenanceApiId;

            void c(ServerModel.UserMaintenance result)
            {
                if (lastId != m_lastMaintenanceApiId)
                {
                    return;
                }

                if (result.GetErrorCode() != ErrorCode.NON_ERROR)
                {
                    Debug.LogError("error " + result.GetErrorCode());
                    finished = true;
                    return;
                }

                m_PollingInterval = Mathf.Max(result.interval, 10);

                if (result.status == ServerModel.UserMaintenance.Status.FINISH || !nowMaintenance)
                {
                    nowMaintenance = false;
                    finished = true;
                    return;
                }

                if (result.status == ServerModel.UserMaintenance.Status.READY)
                {
                    if (result.user != null && result.user.data != null)
                    {
                        ServerModel.UserBackupModel user = result.user.data;

                        string common = user.common;
                        List<string> islands = user.GetIslands();

                        try
                        {
                            // Valid data is written only in the OK callback of the reboot dialog,
                            // after the processing dialog closes.
                            if (ValidateSaveData(common, islands))
                            {
                                UIController.CloseDialog("DialogOk", delegate
                                {
                                    UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("MAINTENANCE_REBOOT"), delegate
                                    {
                                        SaveDataManager.WriteStringData(common, islands);

                                        MissionController.ClearData();
                                        ScoreEventUtil.ClearData();

                                        int completeId = ++m_lastMaintenanceApiId;
                                        WebRequest.sInstance.complateMaintenance(new APISuccess<EmptyModel>(delegate (EmptyModel ret)
                                        {
                                            if (ret.GetErrorCode() == ErrorCode.NON_ERROR)
                                            {
                                                if (m_lastMaintenanceApiId != completeId)
                                                {
                                                    // 呼ばれる必用ない
                                                    return;
                                                }

                                                // With ret.m false the player is sent home and both
                                                // flags clear; with it true the flags stay set and
                                                // polling continues.
                                                if (!ret.m)
                                                {
                                                    GameController.DontOpenMoveFriendIslandDialog = true;
                                                    FriendIslandController.BackToHome(false);

                                                    nowMaintenance = false;
                                                    m_BeforeMaintenance = false;
                                                }
                                            }
                                            finished = true;
                                        }), delegate
                                        {
                                            finished = true;
                                        });
                                    }, null, false);
                                });
                            }
                            else if (m_InvalidSaveData < 5)
                            {
                                m_PollingInterval = 3;
                                ++m_InvalidSaveData;
                            }
                            else
                            {
                                UIController.CloseDialog("DialogOk", delegate
                                {
                                    UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("MAINTENANCE_ERROR"), delegate
                                    {
                                    }, null, false, true);
                                });
                                m_PollingInterval = 1073741823;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }
                    }
                }

                // Reached after each branch that does not return early, including READY before the
                // reboot dialog is confirmed, so polling resumes without waiting for the user.
                finished = true;
            }

            // A network failure ends only this round; the loop tries again after the interval.
            void f()
            {
                finished = true;
            }

            WebRequest.sInstance.maintenanceSaveData(GetCurrentSaveData(), new APISuccess<ServerModel.UserMaintenance>(c), new Action(f));

            while (!finished)
			{
				yield return null;
			}

			yield return new WaitForSeconds(m_PollingInterval);
		}

		TouchController.m_TouchableFlag = true;
	}

	/// <summary>
	/// Clears only the start guard and the invalid-data counter; the request id and polling
	/// interval keep their values.
	/// </summary>
	public static void ResetValues()
	{
		m_BeforeMaintenance = false;
		m_InvalidSaveData = 0;
	}

	/// <summary>
	/// Map type i is sent as island number i + 1, one entry for each MAP_TYPE below MAX.
	/// </summary>
	private static ServerModel.UserBackupModel GetCurrentSaveData()
	{
		string commonDataJson = SaveDataManager.GetCommonDataJson();
		List<ServerModel.UserBackupIslandModel> islands = new List<ServerModel.UserBackupIslandModel>();
		for (int i = 0; i < (int)MAP_TYPE.MAX; i++)
		{
			ServerModel.UserBackupIslandModel item = new ServerModel.UserBackupIslandModel(i + 1, SaveDataManager.LoadMapJsonData((MAP_TYPE)i));
			islands.Add(item);
		}
		return new ServerModel.UserBackupModel(commonDataJson, islands);
	}

	/// <summary>
	/// Calls onFinished at once when the flag is clear; otherwise the outcome arrives through the
	/// callbacks below.
	/// </summary>
	public static void Execute(Action onFinished)
	{
		if (!nowMaintenance)
		{
			onFinished();
			return;
		}
		ServerModel.UserBackupModel currentSaveData = GetCurrentSaveData();

		int lastId = ++m_lastMaintenanceApiId;
		WebRequest.sInstance.maintenanceSaveData(currentSaveData, new APISuccess<ServerModel.UserMaintenance>(delegate (ServerModel.UserMaintenance result)
		{
			if (result.GetErrorCode() != ErrorCode.NON_ERROR)
			{
				UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
				{
					onFinished();
				}, null);
				return;
			}

			// The error dialog above is shown before this check, so it opens even for a superseded
			// request.
			if (lastId != m_lastMaintenanceApiId)
			{
				// 呼ばれる必用ない
				return;
			}
			if (result.status == ServerModel.UserMaintenance.Status.FINISH || !nowMaintenance)
			{
				nowMaintenance = false;
				onFinished();
			}
			else if (result.status == ServerModel.UserMaintenance.Status.MAINTENANCE)
			{
				// Shows each server message in turn, then calls onFinished; the flag stays set.
				OKDialogManager.Open(result.messages, onFinished);
			}
			else if (result.status == ServerModel.UserMaintenance.Status.READY)
			{
				if (result.user != null && result.user.data != null)
				{
					ServerModel.UserBackupModel user = result.user.data;
					string common = user.common;
					List<string> islands = user.GetIslands();
					try
					{
						if (ValidateSaveData(common, islands))
						{
							// Unlike the coroutine, data is written at once, with no reboot
							// dialog.
							SaveDataManager.WriteStringData(common, islands);

							MissionController.ClearData();
							ScoreEventUtil.ClearData();

							int completeId = ++m_lastMaintenanceApiId;
							WebRequest.sInstance.complateMaintenance(new APISuccess<EmptyModel>(delegate(EmptyModel ret)
							{
								if (ret.GetErrorCode() == ErrorCode.NON_ERROR)
								{
									if (m_lastMaintenanceApiId != completeId)
									{
										// 呼ばれる必用ない
										return;
									}

									// With ret.m true the server messages are shown and the flag
									// stays set; otherwise the flag clears.
									if (ret.m)
									{
										OKDialogManager.Open(result.messages, onFinished);
									}
									else
									{
										nowMaintenance = false;
										onFinished();
									}
								}
								else
								{
									UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
									{
										onFinished();
									}, null);
								}
							}), delegate
							{
								if (m_lastMaintenanceApiId != completeId)
								{
									// 呼ばれる必用ない
									return;
								}
								UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
								{
									onFinished();
								}, null);
							});
						}
						else if (++m_InvalidSaveData < 5)
						{
							UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
							{
								onFinished();
							}, null);
						}
						else
						{
							UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("MAINTENANCE_ERROR"), delegate
							{
								onFinished();
							}, null);
						}
					}
					catch (Exception e)
					{
						Debug.LogError(e);
						UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
						{
							onFinished();
						}, null);
					}
				}
				else
				{
					UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_ERROR_FATAL_DIALOG"), delegate
					{
						onFinished();
					}, null);
				}
			}
		}), delegate
		{
			// A failure is silent when stale or when the flag is already clear.
			if (lastId != m_lastMaintenanceApiId || !nowMaintenance)
			{
				return;
			}
			UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("NETWORK_FAILURE_DIALOG"), delegate
			{
				onFinished();
			}, null);
		});
	}

	/// <summary>
	/// True only if common deserializes to CommonSaveData and each island string to the type for
	/// its index: 0 FirstIslandData, 1 SecondIslandData, later ones IslandDataBase. A null or empty
	/// island list passes; a null result or an exception means invalid.
	/// </summary>
	private static bool ValidateSaveData(string common, List<string> islands)
	{
		try
		{
			SaveModel2.CommonSaveData commonSaveData = JSONSerializer.TryDeserialize<SaveModel2.CommonSaveData>(common);
			if (commonSaveData == null)
			{
				return false;
			}

			if (islands != null)
			{
				for (int i = 0; i < islands.Count; ++i)
				{
					switch (i)
					{
						case 0:
							if (JSONSerializer.TryDeserialize<SaveModel2.FirstIslandData>(islands[i]) == null)
							{
								return false;
							}
							continue;
						case 1:
							if (JSONSerializer.TryDeserialize<SaveModel2.SecondIslandData>(islands[i]) == null)
							{
								return false;
							}
							continue;
						default:
							if (JSONSerializer.TryDeserialize<SaveModel2.IslandDataBase>(islands[i]) == null)
							{
								return false;
							}
							continue;
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Chains OK dialogs, one per message: each OK advances index and reopens, and past the last
	/// message, or with none, onFinished runs.
	/// </summary>
	private class OKDialogManager
	{
		private int index;

		private Action onFinished;

		private string[] messages;

		public static void Open(string[] messages, Action onFinished)
		{
			OKDialogManager oKDialogManager = new OKDialogManager();
			oKDialogManager.onFinished = onFinished;
			oKDialogManager.messages = messages;
			oKDialogManager.index = 0;
			oKDialogManager._Open();
		}

		private void _Open()
		{
			if (messages == null || index >= messages.Length)
			{
				onFinished();
				return;
			}
			UIController.OpenOkDialogStartCoroutine(string.Empty, messages[index], delegate
			{
				index++;
				_Open();
			}, null);
		}
	}
}
