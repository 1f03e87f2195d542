using System;
using UnityEngine;

/// <summary>
/// A facility of an upgrade event's chain. While its event runs a tap offers the step for this facility
/// (UpgradeEventPopUpHelper); a started step keeps a cat at work for the step's time, and a tap once it is done asks the
/// server to complete it and puts the upgraded facility (the step's nextId) in its place.
/// The event model holds the running step: startAt (local ticks), needTime, targetId (the facility upgraded) and nextId.
/// </summary>
public class UpgradeEventManager : MonoBehaviour
{
	[SerializeField]
	public CharacterState workingState = CharacterState.UpgradeEvent_Work2;

	public UpgradeEventModel model { get; private set; }

	public UpgradeEventData data
	{
		get { return model.eventData; }
	}

	/// <summary>
	/// このオブジェクトのアイテムID
	/// </summary>
	public int decoId
	{
		get
		{
			ObjectManager objManager = GetComponent<ObjectManager>();
			return (int)(objManager != null && objManager.m_Item != ItemList.NONE ? objManager.m_Item : GameController.GetItemNameByName(name));
		}
	}

	void Start()
	{
		if (model == null && EventController.sInstance != null && EventController.sInstance.upgradeEvent != null)
		{
			model = EventController.sInstance.upgradeEvent.GetTargetEvent(decoId);
		}
	}

	public void Initialize(UpgradeEventModel eventModel)
	{
		model = eventModel;
	}

	/// <summary>
	/// New masters from the server: the running event of this facility, or the one it keeps while upgrading.
	/// </summary>
	public void SetServerParam(System.Collections.Generic.List<UpgradeEventModel> models)
	{
		UpgradeEventModel target = models.GetTargetEvent(decoId);
		if (target != null || !IsUpgrading())
		{
			model = target;
		}
	}

	/// <summary>
	/// After a load: eventModel is the step saved for an event the server no longer sends; null looks the event up.
	/// A step still running sends a cat back to work.
	/// </summary>
	public void ResumeUpgrade(UpgradeEventModel eventModel)
	{
		model = eventModel ?? EventController.sInstance.upgradeEvent.GetTargetEvent(decoId);
		if (IsUpgrading() && !IsUpgradable() && !CatController.IsAlreadyWorking(gameObject))
		{
			CatController.ResumeUpgradeEvent(this);
		}
	}

	public bool IsActiveEvent()
	{
		return model != null && (model.IsActiveEvent() || IsUpgrading());
	}

	/// <summary>
	/// A step of this facility is running (or done and not yet collected).
	/// </summary>
	public bool IsUpgrading()
	{
		return model != null && model.IsUpgrading() && model.targetId == decoId;
	}

	/// <summary>
	/// The running step's time is up.
	/// </summary>
	public bool IsUpgradable()
	{
		return IsUpgrading() && GetUpgradeRemainigTime() <= 0;
	}

	public long GetUpgradeTotalTime()
	{
		return model.needTime.Ticks;
	}

	public long GetUpgradeElapsedTime()
	{
		return Math.Min(Math.Max(0, GameController.GetNowTime() - model.startAt.Ticks), GetUpgradeTotalTime());
	}

	public long GetUpgradeRemainigTime()
	{
		return GetUpgradeTotalTime() - GetUpgradeElapsedTime();
	}

	/// <summary>
	/// Starts this facility's step at startAt: its items are spent and a cat goes to work.
	/// </summary>
	public void StartUpgrade(DateTime startAt)
	{
		UpgradeEventTargetData target = data.GetTarget(decoId);
		foreach (var item in target.items)
		{
			PlayerController.AddItemCount((ItemList)item.itemId, -item.itemCount);
		}
		model.Resume(target.id, startAt, TimeSpan.FromSeconds(target.time), decoId, target.nextId, model.eventId);
		CatController.UpgradeStart(this);
	}

	public void SkipTime()
	{
		if (IsUpgrading())
		{
			model.startAt = DateTime.FromBinary(GameController.GetNowTime()) - model.needTime;
		}
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		// With isSkipAll every upgrade of the same item that still has time left is skipped together.
		int skipCount = 0;
		if (isSkipAll)
		{
			foreach (UpgradeEventManager upgrade in FindObjectsOfType<UpgradeEventManager>())
			{
				if (upgrade.IsUpgrading() && upgrade.model.nextId == model.nextId && upgrade.GetUpgradeRemainigTime() > 0) skipCount++;
			}
		}
		else
		{
			skipCount = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_upgrade_event.ToString(), ((ItemList)model.nextId).ToString(), name, skipCount, useRuby);
	}

	public void OnTouch(GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos)
	{
		if (IsUpgradable())
		{
			CompleteUpgrade();
		}
		else if (IsUpgrading())
		{
			UIController.GrowMeterActiveOn(this, growMeterPos);
		}
		else if (IsActiveEvent() && data.GetTarget(decoId) != null)
		{
			UIController.UpgradeEventPopUpOpen(popUpPos, hitObj);
		}
		SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
	}

	/// <summary>
	/// Once the server agrees, the upgraded facility takes this one's place and the event's step is cleared.
	/// </summary>
	private void CompleteUpgrade()
	{
		WebRequest.sInstance.finishUpgradeBuilding(model, new APISuccess<UpgradeEventUpgradeResModel>(result =>
		{
			if (result.GetErrorCode() != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog();
				return;
			}
			ObjectManager oldObj = GetComponent<ObjectManager>();
			ObjectManager newObj = GameController.sInstance.ReadyUpgradeObject(oldObj, (ItemList)model.nextId);
			model.Resume(0, default(DateTime), TimeSpan.Zero, 0, 0, model.eventId);
			GameController.sInstance.UpgradeObject(oldObj, newObj, this);
		}),
		() =>
		{
			UIController.OpenNetworkErrorDialog();
		});
	}
}
