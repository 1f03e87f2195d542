/*
 * Shows a traveler character's speech naming its home island, with one button that offers to
 * travel there and one that sends a like. Initialize must run before any button is handled, since
 * every path reads m_targetParam. A like blocks closing and disables the like collider until the
 * request fails, returns no reward, or LateAction ends its 1.5 second delay after a reward.
 * StartClose hands control back through the completion callback.
 */
using System;
using System.Collections;
using Drarivan;
using Drarivan.Models;
using UnityEngine;

public class OtherTravelerDialog : DialogBase {
	[SerializeField] private TextMeshHelper m_text;
	[SerializeField] private exSprite m_likeIcon;
	[SerializeField] private BoxCollider m_likeIconCollider;
	[SerializeField] private EllipsoidParticleEmitter m_particle;

	/// <summary>
	/// Offset for the like-limit caution shown next to the like icon.
	/// </summary>
	private readonly Vector3 LIKE_DISABLE_POS = new Vector3(295.0f, 50.0f, 0f);

	private Character m_target;
	private Action m_onComplete;
	private TravelerParam m_targetParam;
	/// <summary>
	/// False while a like request or its reward delay is pending; ButtonReleased then ignores every
	/// button, the close button included.
	/// </summary>
	private bool m_canClose = true;

	public void Initialize(Character _chara, Action _onComplete) {
		m_target = _chara;
		m_onComplete = _onComplete;
		// The character's SubParam must be a TravelerParam whose GetParam returns a
		// TravelerCharaModel, or these casts throw.
		m_targetParam = (TravelerParam) m_target.SubParam;
		var tmpParam = (TravelerCharaModel) m_targetParam.GetParam();
		this.SetLikeIcon(this.m_targetParam.CanLike());
		this.m_text.SetText(string.Format(GameString.GetString("TRAVELER_SPEECH"), "<color=#FA4C65>" + tmpParam.islandName + "</color>", string.Empty));
	}

	public override void ButtonReleased(ButtonManager _btn) {
		if (!m_canClose) {
			return;
		}

		if (_btn.name == "CloseButton" && m_canClose) {
			CloseDialog();
			return;
		}

		// Buttons other than close are told apart by ButtonNo: 0 offers the trip, 1 sends a like.
		var btnIndex = _btn.ButtonNo;
		switch (btnIndex) {
			case 0:
				var tempParam = (TravelerCharaModel) m_targetParam.GetParam();
				UIController.OpenYesNoDialog2(string.Format(GameString.GetString("TRAVELER_CHECK_GO"), "<color=#FA4C65>" + tempParam.islandName + "</color>"),
					GameString.GetString("GO_YES"), GameString.GetString("GO_NO"), () => {
						var model = new FriendListDetailModel();
						model.name = tempParam.islandName;
						model.likeCount = (int) tempParam.likeCount;
						// The island is visited as a non-official one, addressed by the traveler's
						// island id as a string.
						FriendIslandController.MoveIsland(tempParam.islandID.ToString(), model, isOfficial: false);
					}, () => { });
				break;
			case 1:
				// When no like is allowed, only the caution appears and no request is sent.
				if (!m_targetParam.CanLike()) {
					ShowLikeLimit();
					return;
				}

				m_canClose = false;
				m_particle.gameObject.SetActive(true);
				m_likeIconCollider.enabled = false;
				var param = (TravelerCharaModel) m_targetParam.GetParam();
				// Only the first reward in the response is shown, after a 1.5 second delay.
				WebRequest.sInstance.ReqTravelerGood(param.id, new APISuccess<System.Collections.Generic.List<ItemRewardModel>>((data) => {
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.TRAVELER_LIKE);
					m_targetParam.SetLike();
					this.SetLikeIcon(m_targetParam.CanLike());
					if (data != null && data.Count > 0) {
						StartCoroutine(LateAction(1.5f, data[0]));
					}
					else {
						// With no reward there is no delayed step, so the icon is re-enabled here.
						// m_canClose is also reset and the particle stopped on this path.
						m_likeIconCollider.enabled = true;
						m_canClose = true;
						m_particle.gameObject.SetActive(false);
					}

					m_target.SetStateParam(CharacterState_GotoUI.ActionType.Good);
				}), new Action<Error>((error) => {
					// On failure the icon gets its likeable sprite back and closing is re-enabled,
					// whatever CanLike would report.
					UIController.OpenNetworkErrorDialog(null, null);
					m_particle.gameObject.SetActive(false);
					this.SetLikeIcon(true);
					m_likeIconCollider.enabled = true;
					m_canClose = true;
				}));
				break;
		}
	}

	private void ShowLikeLimit() {
		TouchController.sInstance.CreateUICaution(m_likeIcon.transform, GameString.GetString("TRAVELER_LIKE_LIMIT_TEXT"),
			new Color(0.11f, 0.32f, 0.36f, 1.0f), LIKE_DISABLE_POS);
	}

	private IEnumerator LateAction(float _time, ItemRewardModel _item) {
		yield return new WaitForSeconds(_time);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);

		this.m_canClose = true;
		m_likeIconCollider.enabled = true;
		m_particle.gameObject.SetActive(false);
		// A treasure item is added to the item count and dictionary only in the treasure dialog's
		// callback; any other item just gets an item dialog here.
		if (EL_Singleton<TravelerController>.GetInstance().IsTreasureItem(_item.item)) {
			string txt = string.Format(GameString.GetString("TRAVELER_PRESENT_TREASURE"), GameString.GetString(ItemNameCache.ToStringCache(_item.item)));
			UIController.OpenGetTreasure(_item.item, txt,
				() => {
					PlayerController.AddItemCount(addItemKind: _item.item, addItemCount: _item.itemCount);
					EL_Singleton<TravelerController>.GetInstance().UpdateDictionary();
					Tutorial_TravelerDictionary.OnGetDictionaryItem();
				});
		}
		else {
			string txt = string.Format(GameString.GetString("TRAVELER_GET_ITEM"), GameString.GetString(ItemNameCache.ToStringCache(_item.item)));
			UIController.OpenGetItemDialog(_item.item, txt, null);
		}
	}

	protected override void Open() { }

	protected override void FinishOpen() { }

	protected override void Opened() {
		this.CheckTouch();
	}

	public void CloseDialog() {
		UIController.CloseDialog(this.name);
	}

	/// <summary>
	/// The completion callback runs as closing starts, before FinishClose hides the object.
	/// </summary>
	protected override void StartClose() {
		if (this.m_onComplete != null) {
			this.m_onComplete();
		}
	}

	protected override void Close() { }

	protected override void FinishClose() {
		this.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable() {
		return false;
	}

	/// <summary>
	/// Picks the sprite by name from the icon's own atlas: "Suteki_before" while a like can be
	/// sent, "Suteki_after" otherwise.
	/// </summary>
	private void SetLikeIcon(bool isEnable) {
		if (isEnable) {
			m_likeIcon.SetSprite(m_likeIcon.atlas, m_likeIcon.atlas.GetGUIDByName("Suteki_before"));
		} else {
			m_likeIcon.SetSprite(m_likeIcon.atlas, m_likeIcon.atlas.GetGUIDByName("Suteki_after"));
		}
	}
}
