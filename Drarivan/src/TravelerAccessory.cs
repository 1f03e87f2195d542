/*
 * Shows one mannequin character wearing a head accessory, a body accessory or both, and on tap
 * reports the names and flags to its parent dialog.
 */
using System;
using UnityEngine;

//* TravelerAccessory
public class TravelerAccessory : MonoBehaviour {
	[SerializeField]
	private Character					m_chara;
	[SerializeField]
	private	CharacterAccessoryManager	m_accManager;

	private TravelerDialogCustomAcc		m_parent;

	private string m_headName;
	private string m_bodyName;
	private bool m_isHead				= false;
	private bool m_isBody				= false;

	/// <summary>
	/// Sentinel for "no accessory"; SetAccessory treats it like an empty name.
	/// </summary>
	private static readonly string	INVALID_ACC	= "NONE";

	public string GetHeadName() {
		return m_headName;
	}

	public string GetBodyName() {
		return m_bodyName;
	}

	public void Initialize(TravelerDialogCustomAcc _parent) {
		m_parent		= _parent;
		SetColor(Color.white);
	}

	// カラー設定
	public void SetColor(Color _color) {
		m_chara.charaColor		= _color;
		m_chara.UpdateColor(false);
	}

	/// <summary>
	/// Setting the names to INVALID_ACC makes the next name comparison differ, so the shelf
	/// reapplies the accessory.
	/// </summary>
	public void ResetAccessory() {
		m_accManager.UnSetAccessoryAll();
		m_headName		= INVALID_ACC;
		m_bodyName		= INVALID_ACC;
	}

	// アクセサリを引数の物に設定して再描画する
	public void SetAccessory(ItemList _head, ItemList _body) {
		SetAccessory(ItemNameCache.ToStringCache(_head), ItemNameCache.ToStringCache(_body));
	}
	
	/// <summary>
	/// Only non-empty names other than NONE are applied and flagged. A skipped slot keeps its
	/// previous name field, so callers run ResetAccessory first.
	/// </summary>
	public void SetAccessory(string _head, string _body) {
		m_isHead	= false;
		m_isBody	= false;
		
		m_accManager.UnSetAccessoryAll();
		
		// アクセサリ情報仮設定を行う
		if(!String.IsNullOrEmpty(_head) && _head != INVALID_ACC) {
			m_headName	= _head;
			m_accManager.SetWearAccessory(_head);
			m_isHead	= true;
		}
		if(!String.IsNullOrEmpty(_body) && _body != INVALID_ACC) {
			m_bodyName	= _body;
			m_accManager.SetWearAccessory(_body);
			m_isBody		= true;
		}
		m_chara.SetLeft();
		m_chara.animeManager.SyncAccessoryAnime(true);
	}

	void OnButtonReleased(ButtonManager btn) {
		// A name may be NONE here, with its flag false.
		m_parent.SetAccessory(m_headName, m_bodyName, m_isHead, m_isBody);
	}

	public void CheckLoadComplete() {
		// マネキン 読込確認
		bool finish		= false;
		// Shows the accessories once IsLoadComplete reports that loading has finished.
		if(m_accManager.IsLoadComplete(out finish)) {
			m_accManager.ReqVisible();
		}
	}
}
