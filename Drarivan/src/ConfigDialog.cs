/*
 * A settings dialog that copies saved preferences into on/off toggles and writes toggle changes
 * back to those preferences. Its other buttons open web pages, open other dialogs or call the
 * server. StartOpen rebuilds the view from preferences and then asks the server whether the
 * advanced buttons should appear. ButtonReleased dispatches every tap by the button's GameObject
 * name. Stopper and security changes are confirmed by the server, and m_PageType tracks which
 * sub-page is showing so that Back knows where to go. m_SecurityError marks a security toggle the
 * server has not yet accepted, and Back or Close flips that toggle back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;
using Drarivan;
using Drarivan.Networking;

public class ConfigDialog:DialogBase{
	public OnOffButton m_SEButton;
	public OnOffButton m_BGMButton;
	public OnOffButton m_PushButton;
	public OnOffButton m_StopperButton;
	public OnOffButton m_SecurityButton;
	public OnOffButton m_SNSButton;

	/// <summary>
	/// Twins of the SE, BGM and push toggles for the non-JP layout. ButtonReleased flips both of
	/// each pair so they stay in step, but only the first of each pair is passed to
	/// SaveButtonState.
	/// </summary>
	public OnOffButton m_SEButtonUS;
	public OnOffButton m_BGMButtonUS;
	public OnOffButton m_PushButtonUS;
	public GameObject m_BackButton;
	/// <summary>
	/// ResetUI and BackButtonLogic show m_TopGroup when Property.IsJP() is true and m_TopGroupUS
	/// otherwise, so exactly one top layout is visible.
	/// </summary>
	public GameObject m_TopGroup;
	public GameObject m_TopGroupUS;
	public GameObject m_StopperOnMessage;
	public GameObject m_StopperOffMessage;
	public GameObject m_SecurityGroup;
	public GameObject m_DetailText;
	public GameObject m_InputPasswordGroup;
	public GameObject m_SetPasswordGroup;
	public GameObject m_InputErrorText;
	public GameObject m_SetErrorText;

	public GameObject m_SecurityOnMessage;
	public GameObject m_SecurityOffMessage;


	public GameObject m_PresentBoxButton;
	public GameObject m_PresentBoxButtonUS;

	public Keyboard m_NewPassword;
	public Keyboard m_ConfirmPassword;
	public Keyboard m_InputPassword;
	/// <summary>
	/// BackButtonLogic closes the dialog from TOP and returns to the top layout from STOPPER or
	/// SECURITY. It has no case for NONE, so Back does nothing there.
	/// </summary>
	public enum PageType{
		TOP,
		STOPPER,
		SECURITY,
		NONE,
	}
	PageType m_PageType;
	/// <summary>
	/// Holds the keyboard that is open; each Open callback sets it back to null.
	/// </summary>
	Keyboard m_CurrentKeyboard;
	/// <summary>
	/// Set as soon as the security toggle is pressed and cleared only when the server accepts the
	/// password change. While it is true, Close and Back undo the toggle.
	/// </summary>
	bool m_SecurityError;

	public GameObject m_SerialButton;
	public GameObject m_AchievementButton;

	public GameObject m_AdvancedButton;
	public GameObject m_AdvancedButtonUS;
	public GameObject m_ParentSprite;
	public GameObject m_TitleSprite;

	/// <summary>
	/// ResetUI runs first so the advanced-status callback, which may arrive later, only adds
	/// buttons to an already reset view.
	/// </summary>
	protected override void StartOpen(){
		ResetUI();
		WebRequest.sInstance.GetAdvancedStatus(delegate(AdvancedModel advancedModel){
			AdvancedButtonCheck(advancedModel);
		},true);
		if(Property.LanguageIndex!=0){
			if(m_ParentSprite!=null){
				m_ParentSprite.SetActive(false);
			}
			if(m_TitleSprite!=null){
				m_TitleSprite.SetActive(false);
			}
		}
		SetSNSButton();
	}
	protected override void Open(){
	}
	protected override void FinishOpen(){
	}
	protected override void Opened(){
		CheckTouch();
	}
	protected override void StartClose(){
	}
	protected override void Close(){
	}
	protected override void FinishClose(){
		gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton){
	}
	/// <summary>
	/// Unknown names fall through the switch and do nothing.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton){
		switch(iButton.name){
			case "BackButton":
				BackButtonLogic();
				break;
			case "CloseButton":
				// The toggle at the SecurityButton case was never saved, so flipping it back and
				// saving writes the value the prefs already held. For example, prefs off, tap to
				// on, close unconfirmed: the toggle becomes off and off is written.
				if(m_SecurityError){
					m_SecurityButton.toggle();
					PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
				}
				UIController.CloseDialog(name,null);
				break;
			case "SEButton":
				Native.TrackPageView("/Config/SE");
				m_SEButton.toggle();
				m_SEButtonUS.toggle();
				SaveButtonState(m_SEButton);
				break;
			case "BGMButton":
				Native.TrackPageView("/Config/BGM");
				m_BGMButton.toggle();
				m_BGMButtonUS.toggle();
				SaveButtonState(m_BGMButton);
				break;
			case "PushButton":
				Native.TrackPageView("/Config/Notification");
				m_PushButton.toggle();
				m_PushButtonUS.toggle();
				SaveButtonState(m_PushButton);
				break;
			case "StopperButton":
				m_StopperButton.toggle();
				SaveButtonState(m_StopperButton);
				// The new stopper state is saved before the server answers. SaveStopperStatus
				// reverts both the toggle and the prefs if the server returns an error code.
				SaveStopperStatus();
				break;
			case "SNSButton":
				m_SNSButton.toggle();
				SaveButtonState(m_SNSButton);
				// UIPositionSetter.sInstance may be null, so the position update is guarded, but
				// UIController.sInstance is used unchecked here.
				UIController.sInstance.UpdateActiveShareIcon();

				if(UIPositionSetter.sInstance != null){
					UIPositionSetter.sInstance.UpdatePosition();
				}
				break;
			case "SecurityButton":
				Native.TrackPageView("/Config/Security");
				// The new state picks the sub-page. Turning on shows the new/confirm password
				// fields, and turning off asks for the current password. The prefs are not written
				// until SaveSecurityStatus succeeds.
				m_SecurityButton.toggle();
				m_SecurityError=true;
				if(m_SecurityButton.m_IsOn){
					m_TopGroup.SetActive(false);
					m_TopGroupUS.SetActive(false);
					m_BackButton.SetActive(true);
					m_SecurityGroup.SetActive(true);
					m_SecurityOnMessage.SetActive(false);
					m_SecurityOffMessage.SetActive(false);
					m_DetailText.SetActive(true);
					m_InputPasswordGroup.SetActive(false);
					m_SetPasswordGroup.SetActive(true);
					m_SetErrorText.SetActive(false);
					m_PageType=PageType.SECURITY;
				}else{
					m_TopGroup.SetActive(false);
					m_TopGroupUS.SetActive(false);
					m_BackButton.SetActive(true);
					m_SecurityGroup.SetActive(true);
					m_SecurityOnMessage.SetActive(false);
					m_SecurityOffMessage.SetActive(false);
					m_DetailText.SetActive(false);
					m_SetPasswordGroup.SetActive(false);
					m_InputPasswordGroup.SetActive(true);
					m_InputErrorText.SetActive(false);
					m_PageType=PageType.SECURITY;
				}
				// Clears all three fields so text typed on an earlier visit is not sent with the
				// next request.
				InputAreaReset();
				break;
			case "NewPassword":
				m_CurrentKeyboard=m_NewPassword.GetComponent<Keyboard>();
				// The callback ignores result and text. SaveSecurityStatus later reads the entered
				// text through GetText.
				m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result,string text){
					m_CurrentKeyboard=null;
				});
				break;
			case "ConfirmPassword":
				m_CurrentKeyboard=m_ConfirmPassword.GetComponent<Keyboard>();
				m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result,string text){
					m_CurrentKeyboard=null;
				});
				break;
			case "InputPassword":
				m_CurrentKeyboard=m_InputPassword.GetComponent<Keyboard>();
				m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result,string text){
					m_CurrentKeyboard=null;
				});
				break;
			// Both buttons call the same method, which picks set or reset from the toggle's
			// current state.
			case "OKButton":
				SaveSecurityStatus();
				break;
			case "SetPasswordButton":
				SaveSecurityStatus();
				break;
			case "UseButton":
				Native.TrackPageView("/Config/terms");
				UIController.OpenWebView("/help/terms");
				break;
			case "RubyButton":
				Native.TrackPageView("/Config/termsgold");
				UIController.OpenWebView("/help/termsgold");
				break;
			case "PrivacyButton":
				Native.TrackPageView("/Config/privacy");
				// Unlike the other help links, the privacy page opens through Native.OpenURL with
				// an absolute URL built from the Credentials scheme and web host.
				Native.OpenURL(SingletonBehaviour<Credentials>.Instance.scheme+"://"+SingletonBehaviour<Credentials>.Instance.webHost+"/help/privacy");
				break;
			case "TokuteiButton":
				Native.TrackPageView("/Config/commercialtransactions");
				UIController.OpenWebView("/help/commercialtransactions");
				break;
			case "ShikinButton":
				Native.TrackPageView("/Config/paymenthelp");
				UIController.OpenWebView("/help/paymenthelp");
				break;
			case "HelpButton":
				Native.TrackPageView("/Config/inquiry");
				UIController.OpenWebView("/help/inquiry");
				break;
			case "LicenseButton":
				Native.TrackPageView("/Config/license");
				UIController.OpenWebView("/help/license");
				break;
			case "ItemizeButton":
				Native.TrackPageView("/Config/havingruby");
				UIController.OpenWebView("/help/havingruby");
				break;
			case "PresentBoxButton":
				Native.TrackPageView("/Config/PresentBoxButton");
				// The present box dialog opens only after the present list has loaded. A failed
				// request shows the network error dialog instead.
				WebRequest.sInstance.GetPresentList(delegate(PresentListModel result) {
					UIController.OpenDialog("DialogPresentBox");
				}, delegate() {
					UIController.OpenNetworkErrorDialog();
				});
				break;
			case "SerialButton":
				Native.TrackPageView("/Config/SerialButton");
				UIController.OpenDialog("DialogSerialInput");
				break;
			case "AdvancedButton":
				UIController.OpenDialog("DialogAdvanced");
				break;
			case "AchievementButton":
				// Waits one second before showing achievements when auto login is not enabled, and
				// zero seconds otherwise.
				if(!GameService.I.IsAutoLoginEnable()){
					StartCoroutine(this._ShowAchievements(1));
				}else{
					StartCoroutine(this._ShowAchievements(0));
				}
				break;
		}
	}

	private IEnumerator _ShowAchievements(float waitTimeSec){
		yield return new WaitForSeconds(waitTimeSec);
		GameService.I.ShowAchievements();
	}

	/// <summary>
	/// Chooses resetstopper when the toggle is now off and setstopper when it is on. On success the
	/// top layout is swapped for the matching message and the page becomes STOPPER. An error code
	/// flips the toggle back and re-saves it. A network failure only shows the error dialog, so the
	/// toggle and prefs keep the new value.
	/// </summary>
	void SaveStopperStatus(){
		if(!m_StopperButton.m_IsOn){
			HTTPRequest2.I.RequestAPI<UserSettingResModel>("/usersetting/resetstopper",
				delegate(UserSettingResModel result){
					if(result.GetErrorCode()==ErrorCode.NON_ERROR){
						m_TopGroup.SetActive(false);
						m_TopGroupUS.SetActive(false);
						m_BackButton.SetActive(true);
						m_StopperOffMessage.SetActive(true);
						m_PageType=PageType.STOPPER;
					}else{
						m_StopperButton.toggle();
						PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
					}
				},
				delegate(){
					UIController.OpenNetworkErrorDialog();
				}
			);
		}else{
			HTTPRequest2.I.RequestAPI<UserSettingResModel>("/usersetting/setstopper",
				delegate(UserSettingResModel result){
					if(result.GetErrorCode()==ErrorCode.NON_ERROR){
						m_TopGroup.SetActive(false);
						m_TopGroupUS.SetActive(false);
						m_BackButton.SetActive(true);
						m_StopperOnMessage.SetActive(true);
						m_PageType=PageType.STOPPER;
					}else{
						m_StopperButton.toggle();
						PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
					}
				},
				delegate(){
					UIController.OpenNetworkErrorDialog();
				}
			);
		}
	}
	/// <summary>
	/// Turning security off sends the current password to resetpassword. Turning it on sends the
	/// new and confirm passwords to setpassword. On an error code the flag stays true and an OK
	/// dialog is shown, leaving the user on the page to retry or back out. On success the flag is
	/// cleared, the entry group is hidden, the matching message is shown and the toggle is saved. A
	/// network failure leaves the flag unchanged.
	/// </summary>
	void SaveSecurityStatus(){
		if(!m_SecurityButton.m_IsOn){
			HTTPRequest2.I.RequestAPI<UserSettingResModel>("/usersetting/resetpassword",HTTP.MakePostParams2(
				"nowpassword",m_InputPassword.GetText()),
				delegate(UserSettingResModel result){
					ErrorCode errorcode=result.GetErrorCode();
					if(errorcode!=ErrorCode.NON_ERROR){
						m_SecurityError=true;
						StartCoroutine(UIController.OpenOkDialog(string.Empty,GameString.GetString("OPTION_SAFETY_PASSERROR")));
					}else{
						m_SecurityError=false;
						m_InputPasswordGroup.SetActive(false);
						m_SecurityOnMessage.SetActive(false);
						m_SecurityOffMessage.SetActive(true);
						SaveButtonState(m_SecurityButton);
					}
				},
				delegate(){
					UIController.OpenNetworkErrorDialog();
				}
			);
		}else{
			HTTPRequest2.I.RequestAPI<UserSettingResModel>("/usersetting/setpassword",HTTP.MakePostParams2(
				"newpassword",m_NewPassword.GetText(),
				"confirmpassword",m_ConfirmPassword.GetText()),
				delegate(UserSettingResModel result){
					ErrorCode errorcode=result.GetErrorCode();
					if(errorcode!=ErrorCode.NON_ERROR){
						m_SecurityError=true;
						StartCoroutine(UIController.OpenOkDialog(string.Empty,GameString.GetString("OPTION_SAFETY_PASSERROR")));
					}else{
						m_SecurityError=false;
						m_SetPasswordGroup.SetActive(false);
						m_SecurityOnMessage.SetActive(true);
						m_SecurityOffMessage.SetActive(false);
						SaveButtonState(m_SecurityButton);
					}
				},
				delegate(){
					UIController.OpenNetworkErrorDialog();
				}
			);
		}
	}

	/// <summary>
	/// Runs on every open, so the dialog always starts on the top page with no pending security
	/// change, whatever state it was closed in. The present box and achievement buttons appear only
	/// when UIController.sInstance exists.
	/// </summary>
	void ResetUI(){
		m_PageType=PageType.TOP;
		m_SecurityError=false;

		m_BackButton.SetActive(false);
		m_StopperOnMessage.SetActive(false);
		m_StopperOffMessage.SetActive(false);
		m_SecurityGroup.SetActive(false);
		m_TopGroup.SetActive(Property.IsJP());
		m_TopGroupUS.SetActive(!Property.IsJP());

		SetOnOffButtonBySaveData(m_SEButton);
		SetOnOffButtonBySaveData(m_BGMButton);
		SetOnOffButtonBySaveData(m_PushButton);

		SetOnOffButtonBySaveData(m_SEButtonUS);
		SetOnOffButtonBySaveData(m_BGMButtonUS);
		SetOnOffButtonBySaveData(m_PushButtonUS);

		SetOnOffButtonBySaveData(m_StopperButton);
		SetOnOffButtonBySaveData(m_SecurityButton);
		SetOnOffButtonBySaveData(m_SNSButton);

		if(UIController.sInstance!=null){
			m_PresentBoxButton.SetActive(true);
			m_PresentBoxButtonUS.SetActive(true);
			m_AchievementButton.SetActive(true);
		}else{
			m_PresentBoxButton.SetActive(false);
			m_PresentBoxButtonUS.SetActive(false);
			m_AchievementButton.SetActive(false);
		}

		m_SerialButton.SetActive(true);
	}
	void InputAreaReset(){
		m_NewPassword.Clear();
		m_ConfirmPassword.Clear();
		m_InputPassword.Clear();
	}
	/// <summary>
	/// Types outside this switch return early and leave the button as it is.
	/// </summary>
	void SetOnOffButtonBySaveData(OnOffButton button){
		var status=false;
		switch(button.m_ButtonType){
			case OnOffButton.ButtonType.SE:
				status=PrefsAccessor.GetUseSE();
				break;
			case OnOffButton.ButtonType.BGM:
				status=PrefsAccessor.GetUseBGM();
				break;
			case OnOffButton.ButtonType.PUSH:
				status=PrefsAccessor.GetUsePush();
				break;
			case OnOffButton.ButtonType.SECURITY:
				status=PrefsAccessor.GetUseSecurity();
				break;
			case OnOffButton.ButtonType.STOPPER:
				status=PrefsAccessor.GetUseStopper();
				break;
			case OnOffButton.ButtonType.SNS:
				status=PrefsAccessor.GetUseSNS();
				break;
			default:
				return;
		}
		SetOnOffButton(button,status);
	}
	void SetOnOffButton(OnOffButton button,bool isOn){
		if(isOn){
			button.On();
		}else{
			button.Off();
		}
	}
	/// <summary>
	/// Besides storing the value, BGM tells the SoundManager to apply it and push re-applies the
	/// remote notification setting. The other types only write prefs.
	/// </summary>
	void SaveButtonState(OnOffButton button){
		switch(button.m_ButtonType){
			case OnOffButton.ButtonType.SE:
				PrefsAccessor.SetUseSE(button.m_IsOn);
				break;
			case OnOffButton.ButtonType.BGM:
				PrefsAccessor.SetUseBGM(button.m_IsOn);
				EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll();
				break;
			case OnOffButton.ButtonType.PUSH:
				PrefsAccessor.SetUsePush(button.m_IsOn);
				PlayerController.SetRemoteNotification();
				break;
			case OnOffButton.ButtonType.SECURITY:
				PrefsAccessor.SetUseSecurity(button.m_IsOn);
				break;
			case OnOffButton.ButtonType.STOPPER:
				PrefsAccessor.SetUseStopper(button.m_IsOn);
				break;
			case OnOffButton.ButtonType.SNS:
				PrefsAccessor.SetUseSNS(button.m_IsOn);
				break;
		}
	}
	void BackButtonLogic(){
		switch(m_PageType){
			case PageType.STOPPER:
				m_StopperOnMessage.SetActive(false);
				m_StopperOffMessage.SetActive(false);
				m_BackButton.SetActive(false);
				m_TopGroup.SetActive(Property.IsJP());
				m_TopGroupUS.SetActive(!Property.IsJP());
				break;
			case PageType.SECURITY:
				// Same rollback as the CloseButton case. The flag is then cleared so a later Close
				// does not flip the toggle a second time.
				if(m_SecurityError){
					m_SecurityButton.toggle();
					PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
				}
				m_SecurityError=false;
				m_SecurityGroup.SetActive(false);
				m_BackButton.SetActive(false);
				m_TopGroup.SetActive(Property.IsJP());
				m_TopGroupUS.SetActive(!Property.IsJP());
				break;
			case PageType.TOP:
				UIController.CloseDialog(name,null);
				break;
		}
	}

	public void SerialButtonOn(){
		m_SerialButton.SetActive(true);
	}

	/// <summary>
	/// The advanced buttons are shown when isNotOpen is false and are never hidden here or in
	/// ResetUI. A non-null guestUser sets the player's user id and records the advanced flag in
	/// prefs.
	/// </summary>
	public void AdvancedButtonCheck(AdvancedModel advancedModel){
		if(!advancedModel.isNotOpen){
			AdvancedButtonOn();
		}
		if(advancedModel.guestUser!=null){
			PlayerController.SetUserId(advancedModel.guestUser.userId);
			PrefsAccessor.SetAdvanced(true);
		}
	}

	public void AdvancedButtonOn(){
		m_AdvancedButton.SetActive(true);
		m_AdvancedButtonUS.SetActive(true);
	}
	public override bool IsMoneyEnable(){
		return false;
	}
	/// <summary>
	/// Marks the Twitter function unlocked when prefs record it but FunctionController does not
	/// yet. The SNS toggle then shows only if a player exists, their level reaches
	/// TWEET_UNLOCK_LEVEL, the function is unlocked and Twitter is enabled. When
	/// FunctionController.I is null the button's visibility is left unchanged.
	/// </summary>
	void SetSNSButton(){
		if(FunctionController.I!=null){
			if(!FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER)&&FunctionController.I.HasPrefsAccessorFunction(FunctionType.SNS_TWITTER)){
				FunctionController.I.AddUnlockedFunction(FunctionType.SNS_TWITTER);
			}
			m_SNSButton.gameObject.SetActive(PlayerController.sInstance!=null&&PlayerController.GetLevel()>=ScreenShotAction.TWEET_UNLOCK_LEVEL&&FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER)&&Native.CheckTwitterEnable());
		}
	}
}
