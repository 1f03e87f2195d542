using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class CustomerBookDialog : DialogBase
{
    [Serializable]
    public class UI
    {
        public TextMeshHelper m_OpenedCount = null;
        public TextMeshHelper m_AllCount = null;
    }

    private static int MAX_COUNT_IN_ROW = 5; 
    [SerializeField] private CustomerBookDialogPhotoObject m_PhotoObjectPrefab = null;
    [SerializeField] private Transform m_ScrollerTrans = null;
    [SerializeField] private float m_ColStartPos = 0;
    [SerializeField] private float m_ColWeight = 0.0f;
    [SerializeField] private float[] m_RowPosList = new float[5];
    [SerializeField] private float m_DelayTimeSec = 0;
    [SerializeField] private UI m_UI = null;
    private Dictionary<int, CustomerBookDialogPhotoObject> m_CachedPhotos = new Dictionary<int, CustomerBookDialogPhotoObject>();
    private List<Customer.CUSTOMER_ID> m_CachedPhotoIndexes = new List<Customer.CUSTOMER_ID>();
    private int m_AllCount = 0;
    private int m_OpenedCount = 0;

    /// <summary>図鑑の開閉アニメーションが終了したか</summary>
    private bool m_HasOpenAnimationFinished = false;

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch(iButton.name)
        {
            case "Photo":
                var photo = iButton.transform.parent.GetComponent<CustomerBookDialogPhotoObject>();
                CustomerBookManager.sInstance.UpdateOpened(photo.GetCustomerId());
                UIController.OpenCustomerBookDetailDialog(photo.GetCustomerId(), photo);
                photo.SetNewMark(photo.GetCustomerId());
                break;
            case "CloseButton":
                UIController.CloseDialogNonAnimation(this.name);
                break;
        }
    }

    public void BeforeAction()
    { 
    }

    protected override void StartOpen()
    {
        StartCoroutine(CreateDictionary());
        var _bgm = EL_Singleton<SoundManager>.GetInstance();
        _bgm.FadeoutBGM(1, delegate
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, BGMClips.BGM_CustomerDictionary_DL, null);
        });
    }

    protected override void Open() { }
    protected override void FinishOpen()
    {
        GameController.CameraFarOff();
    }
    protected override void Opened() { CheckTouch(); UpdateReverb(); OverLimitCheck(); }

    protected override void StartClose()
    {
        GameController.CameraFarOn();
        CustomerBookGameObject.sInstance.Check();
        var _bgm = EL_Singleton<SoundManager>.GetInstance();
        _bgm.FadeoutBGM(1, delegate
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, SoundManager.GetMainBGM(), null);
        });

        if (m_HasOpenAnimationFinished == false)
        {
            foreach (var item in m_CachedPhotos.Values)
            {
                item.StopAnimation();
            }
        }
    }

    protected override void Close() { }
    protected override void FinishClose() { this.gameObject.SetActive(false); }

    private IEnumerator CreateDictionary()
    {
        var row = 0;
        var col = 0;

        m_AllCount = 0;
        m_OpenedCount = 0;

        var settings = CustomerBookManager.sInstance.BookSettings;
        foreach (var customer in settings.Param)
        {
            if (customer.IsShowEnable == false)
            {
                continue;
            }

            var photo = m_CachedPhotos.ContainsKey((int)customer.CustomerId) == true ? m_CachedPhotos[(int)customer.CustomerId] : null;
            if(photo == null)
            {
                photo = Instantiate(m_PhotoObjectPrefab);
                photo.name = customer.CustomerId.ToString();
                photo.transform.parent = m_ScrollerTrans;
                photo.transform.localPosition = new Vector3(m_RowPosList[row], m_ColStartPos + m_ColWeight * col, -1.0f);
                photo.transform.localScale = Vector3.zero;
                m_CachedPhotos.Add((int)customer.CustomerId, photo);
                m_CachedPhotoIndexes.Add(customer.CustomerId);
            }

            photo.SetCustomerId(customer.CustomerId);
            photo.SetButtonCallback(this.gameObject);
            photo.SetCustomerName(customer.CustomerId);
            photo.SetCustomerSprite(customer.CustomerId);
            photo.SetCustomerPhotoInner(customer.CustomerId);
            photo.SetCustomerComment(customer.CustomerId);
            photo.gameObject.SetActive(true);
            photo.SetNewMark(customer.CustomerId);

            m_AllCount++;
            m_OpenedCount = CustomerBookManager.sInstance.IsFriend(customer.CustomerId) == true ? (m_OpenedCount + 1) : m_OpenedCount;

            row++;
            if (row >= MAX_COUNT_IN_ROW)
            {
                row = 0;
                col++;
            }
        }

        m_UI.m_AllCount.SetText(m_AllCount.ToString());
        m_UI.m_OpenedCount.SetText(m_OpenedCount.ToString());

        StartCoroutine(_ShowPhotos());

        SetLimit((-1 * m_ColWeight * col) - m_ColStartPos);

        yield return null;
    }

    private IEnumerator _ShowPhotos()
    {
        if (m_HasOpenAnimationFinished == false)
        {
            if (m_DelayTimeSec != 0)
            {
                yield return new WaitForSeconds(m_DelayTimeSec);
            }

            var index = 0;
            while (index < m_CachedPhotoIndexes.Count)
            {
                var photo = m_CachedPhotos[(int)m_CachedPhotoIndexes[index]];
                photo.OpenAnimation();

                yield return null;
                index++;
            }

            m_HasOpenAnimationFinished = true;
            yield return null;
        }
        else
        {
            yield return null;
        }
    }

    public CustomerBookDialogPhotoObject GetPhotoObject(Customer.CUSTOMER_ID customerId)
    {
        if (m_CachedPhotos != null && m_CachedPhotos.ContainsKey((int)customerId))
        {
            return m_CachedPhotos[(int)customerId];
        }
        return null;
    }

    public override bool IsMoneyEnable() { return false; }
}
