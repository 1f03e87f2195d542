/*
 * Keeps each slot's selected and delivered state in two bool arrays. Initialize sizes both arrays
 * to the slot count, so it must run before any other call. The unlock level limits which slots can
 * be chosen, and the awake flag freezes them all during the wait. UpdateSlot derives each slot's
 * marks and button enable from these values. EventOrderDialog reads the choice with
 * GetSelectIndex, marks deliveries with GivePresents, and learns of each toggle through the
 * pressed callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 伝票イベントの注文枠の並び。開放済みの枠を選んで納品対象にする。
/// 枠のボタンは ButtonNo に枠番号を持ち、コールバック先はこのオブジェクト。
/// </summary>
public class EventOrderItemList : MonoBehaviour
{
    [Serializable]
    public class Slot
    {
        public ButtonManager button;
        public ItemIconSprite icon;
        public TextMeshHelper countText;
        public GameObject selectMark;     // 選択中
        public GameObject completeMark;   // 納品済み
        public GameObject lockCover;      // 未開放
    }

    [SerializeField]
    private List<Slot> m_slots = new List<Slot>();
    [SerializeField]
    private GameObject m_addCountButton;  // 次の枠を開ける"AddCount"ボタン

    private EventOrderDialog m_dialog;
    private Action<int, bool> m_onPressed;
    private int m_unlockLevel;
    private bool m_awake = true;
    private bool[] m_selected = new bool[0];
    private bool[] m_complete = new bool[0];

    public void Initialize(EventOrderDialog _dialog, int _unlockLevel, Action<int, bool> _onPressed)
    {
        m_dialog = _dialog;
        m_onPressed = _onPressed;
        m_selected = new bool[m_slots.Count];
        m_complete = new bool[m_slots.Count];
        UpdateLevel(_unlockLevel);
    }

    public void UpdateLevel(int _unlockLevel)
    {
        // The level is capped at the slot count. For example, level 7 with 5 slots becomes 5,
        // which also hides the add button.
        m_unlockLevel = Mathf.Min(_unlockLevel, m_slots.Count);
        for (int i = 0; i < m_slots.Count; ++i)
        {
            // Slots past the level are covered and deselected, but their delivered flag is kept.
            m_slots[i].lockCover.SetActive(i >= m_unlockLevel);
            if (i >= m_unlockLevel)
            {
                m_selected[i] = false;
            }
            UpdateSlot(i);
        }
        SetNextUnlock();
    }

    public void SetItem(int _idx, ItemList _item, int _count, bool _isComplete)
    {
        // Order lists longer than the slot list are cut off here.
        if (_idx >= m_slots.Count)
        {
            return;
        }
        m_slots[_idx].icon.SetSprite(_item, null);
        m_slots[_idx].countText.SetText(_count.ToString());
        m_complete[_idx] = _isComplete;
        // A delivered slot cannot stay selected.
        if (_isComplete)
        {
            m_selected[_idx] = false;
        }
        UpdateSlot(_idx);
    }

    /// <summary>
    /// 待機中は枠を押せなくし、選択も外す
    /// </summary>
    public void SetAllAwake(bool _awake)
    {
        m_awake = _awake;
        for (int i = 0; i < m_slots.Count; ++i)
        {
            if (!_awake)
            {
                m_selected[i] = false;
            }
            UpdateSlot(i);
        }
        // Waking again does not bring the button back by itself; it returns only when
        // SetNextUnlock runs, which the dialog calls on entering ACTIVE.
        if (!_awake)
        {
            m_addCountButton.SetActive(false);
        }
    }

    /// <summary>
    /// 次に開けられる枠の上に拡張ボタンを置く。全部開いていたら出さない。
    /// </summary>
    public void SetNextUnlock()
    {
        bool canUnlock = m_awake && m_unlockLevel < m_slots.Count;
        m_addCountButton.SetActive(canUnlock);
        if (canUnlock)
        {
            // m_unlockLevel is also the index of the first locked slot; for example, level 2
            // places the button on slot 2. Only x and y are copied, so the button keeps its own
            // depth.
            Vector3 pos = m_slots[m_unlockLevel].button.transform.position;
            m_addCountButton.transform.position = new Vector3(pos.x, pos.y, m_addCountButton.transform.position.z);
        }
    }

    /// <summary>
    /// 選択中の枠番号。何も選んでいなければ null。
    /// </summary>
    public List<int> GetSelectIndex()
    {
        // The result stays null when nothing is selected, and EventOrderDialog.GivePresent tests
        // for null rather than for an empty list.
        List<int> indexes = null;
        for (int i = 0; i < m_selected.Length; ++i)
        {
            if (m_selected[i])
            {
                if (indexes == null)
                {
                    indexes = new List<int>();
                }
                indexes.Add(i);
            }
        }
        return indexes;
    }

    /// <summary>
    /// 選択中の枠を納品済みにする
    /// </summary>
    public void GivePresents()
    {
        for (int i = 0; i < m_selected.Length; ++i)
        {
            if (m_selected[i])
            {
                m_selected[i] = false;
                m_complete[i] = true;
                UpdateSlot(i);
            }
        }
    }

    //枠が押された
    public void ButtonReleased(ButtonManager iButton)
    {
        int idx = iButton.ButtonNo;
        // Presses are ignored while asleep or in the dialog's wait, on indexes outside the
        // unlocked range, and on delivered slots.
        if (!m_awake || m_dialog.IsWaitTime() || idx < 0 || idx >= m_unlockLevel || m_complete[idx])
        {
            return;
        }
        m_selected[idx] = !m_selected[idx];
        UpdateSlot(idx);
        if (m_onPressed != null)
        {
            // The callback gets the new state, so the dialog updates its reward view only when a
            // slot becomes selected.
            m_onPressed(idx, m_selected[idx]);
        }
    }

    private void UpdateSlot(int _idx)
    {
        Slot slot = m_slots[_idx];
        slot.selectMark.SetActive(m_selected[_idx]);
        slot.completeMark.SetActive(m_complete[_idx]);
        slot.button.ButtonEnable = m_awake && _idx < m_unlockLevel && !m_complete[_idx];
    }
}
