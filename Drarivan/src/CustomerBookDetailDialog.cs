using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class CustomerBookDetailDialog : DialogBase
{
    public Customer.CUSTOMER_ID CustomerId { get { return m_CustomerId; } }

    [Serializable]
    public class UI
    {
        public TextMeshHelper m_CustomerName = null;
        public exSprite m_CustomerSprite = null;
        public exSpriteBorder m_CustomerNormalBackGround = null;
        public exSpriteBorder m_CustomerRareBackGround = null;
        public exSpriteBorder m_CustomerHideBackGround = null;
        public TextMeshHelper m_Comment = null;
        public TextMeshHelper m_Personality = null;
        public TextMeshHelper m_Rank = null;
        public TextMeshHelper m_Count = null;
        public exSpriteBorder m_Friendly = null;
        public TextMeshHelper m_FriendlyCount = null;
        public TextMeshHelper m_FriendlyCountPre = null;
        public TextMeshHelper m_FriendlyCountSuf = null;
        public List<GameObject> m_CommentCloseList = null;
        public List<GameObject> m_CommentSelectCloseList = null;
        public List<GameObject> m_CommentSelectList = null;
        public List<GameObject> m_CommentFreeList = null;
    }

    [Serializable]
    public class FriendlyBoarder
    {
        public exAtlas m_Atlas = null;
        public exGUIBorder m_BorderRank1 = null;
        public exGUIBorder m_BorderRank2 = null;
        public exGUIBorder m_BorderRank3 = null;
        public exGUIBorder m_BorderRank4 = null;
    }

    private static string CUSTOMER_FACE_IMAGE_NAME = "_face";
    private static string CUSTOMER_NAME_IMAGE_NAME = "_NAME";
    private static string CUSTOMER_PERSONALITY = "_CHARACTER";
    private static string CUSTOMER_RANK = "_RANK_";
    private static string CUSTOMER_COMMENT_NAME = "_COMMENT_";

    [SerializeField] private GameObject m_SmokeAndColorfulStarParticlePrefab = null;
    [SerializeField] private List<Transform> m_ParticleTargets = null;
    [SerializeField] public CustomerBookDetailDialog.UI m_UI = new CustomerBookDetailDialog.UI();
    [SerializeField] public CustomerBookDetailDialog.FriendlyBoarder m_FriendlyBoarder = new CustomerBookDetailDialog.FriendlyBoarder();

    private CustomerCatBookSetting.RANK m_CommentViewRank = CustomerCatBookSetting.RANK.LOCK;
    private CustomerCatBookSetting.RANK m_UnlockedRank = CustomerCatBookSetting.RANK.LOCK;

    private CustomerBookDialogPhotoObject m_Photo = null;
    private Customer.CUSTOMER_ID m_CustomerId = Customer.CUSTOMER_ID.NONE;

    private Animation m_DialogAnimation = null;

    private List<GameObject> m_Particles = new List<GameObject>();

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "Free1": ChangeCommentView(CustomerCatBookSetting.RANK.RANK1); break;
            case "Close1": ChangeCommentView(CustomerCatBookSetting.RANK.RANK1); break;
            case "Free2": ChangeCommentView(CustomerCatBookSetting.RANK.RANK2); break;
            case "Close2": ChangeCommentView(CustomerCatBookSetting.RANK.RANK2); break;
            case "Free3": ChangeCommentView(CustomerCatBookSetting.RANK.RANK3); break;
            case "Close3": ChangeCommentView(CustomerCatBookSetting.RANK.RANK3); break;
            case "Free4": ChangeCommentView(CustomerCatBookSetting.RANK.RANK4); break;
            case "Close4": ChangeCommentView(CustomerCatBookSetting.RANK.RANK4); break;
            case "CloseButton": UIController.CloseDialogNonAnimation(this.name); break;
        }
    }

    protected override void StartOpen() { }
    protected override void Open() { }
    protected override void FinishOpen() { }
    protected override void Opened() { CheckTouch(); UpdateReverb(); OverLimitCheck(); }

    protected override void StartClose()
    {
        foreach (var item in m_Particles)
        {
            if (item != null)
            {
                GameObject.Destroy(item);
            }
        }
        m_Particles.Clear();
    }
    protected override void Close() { }
    protected override void FinishClose()
    {
        m_Photo.SetNewMark(m_CustomerId);
        this.gameObject.SetActive(false);
    }

    public void Setup(Customer.CUSTOMER_ID customerId, CustomerBookDialogPhotoObject photo)
    {
        m_CustomerId = customerId;
        m_Photo = photo;
        SetCustomerName(customerId);
        SetCustomerSprite(customerId);
        SetCustomerSpriteBackGround(customerId);
        SetCustomerPersonality(customerId);
        SetCustomerRank(customerId);
        SetCustomerCount(customerId);
        SetCustomerComment(customerId);
        SetCustomerFriendly(customerId);
        SetCustomerFriendlyCount(customerId);
        SetupCommentView(customerId);
        StartCoroutine(AfterOpenDialog(customerId));
    }

    private void SetCustomerName(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            m_UI.m_CustomerName.SetTextByKeyString(customerId.ToString() + CUSTOMER_NAME_IMAGE_NAME);
        }
        else
        {
            m_UI.m_CustomerName.SetTextByKeyString("SECRETTEXT3");
        }
    }

    private void SetCustomerSprite(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            m_UI.m_CustomerSprite.color = Color.white;
            SpriteUtility.SetSpriteFromName(m_UI.m_CustomerSprite, customerId.ToString() + CUSTOMER_FACE_IMAGE_NAME, ItemMaterialType.Default); 
        }
        else
        {
            m_UI.m_CustomerSprite.color = new Color32(26, 26, 26, 255);
            SpriteUtility.SetSpriteFromName(m_UI.m_CustomerSprite, customerId.ToString() + CUSTOMER_FACE_IMAGE_NAME, ItemMaterialType.SimpleColor);
        }
    }

    private void SetCustomerSpriteBackGround(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            m_UI.m_CustomerHideBackGround.gameObject.SetActive(false);
            m_UI.m_CustomerNormalBackGround.gameObject.SetActive(true);
            m_UI.m_CustomerRareBackGround.gameObject.SetActive(false);
        }
        else
        {
            m_UI.m_CustomerHideBackGround.gameObject.SetActive(true);
            m_UI.m_CustomerNormalBackGround.gameObject.SetActive(false);
            m_UI.m_CustomerRareBackGround.gameObject.SetActive(false);
        }
    }

    private void SetCustomerPersonality(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            m_UI.m_Personality.SetTextByKeyString(customerId.ToString() + CUSTOMER_PERSONALITY);
        }
        else
        {
            m_UI.m_Personality.SetTextByKeyString("SECRETTEXT3");
        }
    }

    private void SetCustomerRank(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            var rank = CustomerBookManager.sInstance.GetReceivedRank(customerId);
            m_UI.m_Rank.SetTextByKeyString(customerId.ToString() + CUSTOMER_RANK + ((int)rank + 1).ToString());
        } 
        else
        {
            m_UI.m_Rank.SetTextByKeyString("SECRETTEXT3");
        }
    }

    private void SetCustomerCount(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            m_UI.m_Count.SetText(CustomerBookManager.sInstance.GetOrderCount(customerId).ToString());
        }
        else
        {
            m_UI.m_Count.SetText("0");
        }
    }

    private void SetCustomerComment(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            var rank = CustomerBookManager.sInstance.GetReceivedRank(customerId);
            m_UI.m_Comment.SetTextByKeyString(customerId.ToString() + CUSTOMER_COMMENT_NAME + ((int)rank + 1).ToString());
        }
        else
        {
            var message = CustomerManager.sInstance.LotContoller.GetUnlockText(customerId);
            m_UI.m_Comment.SetText(message);
        }
    }

    private void SetCustomerComment(CustomerCatBookSetting.RANK selectRank)
    {
        if (m_UnlockedRank < selectRank)
        {
            m_UI.m_Comment.SetText(string.Format(GameString.GetString("CUSTOMER_HINT_12"), CustomerBookManager.sInstance.GetRemaining(m_CustomerId, selectRank)));
        }
        else
        {
            m_UI.m_Comment.SetTextByKeyString(m_CustomerId.ToString() + CUSTOMER_COMMENT_NAME + ((int)selectRank + 1).ToString());
        }
    }

    private void SetCustomerFriendly(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            var rank = CustomerBookManager.sInstance.GetReceivedRank(customerId);
            switch (rank)
            {
                case CustomerCatBookSetting.RANK.RANK1:
                    m_UI.m_Friendly.scale = new Vector2(1, CustomerBookManager.sInstance.GetCountPercent(customerId));
                    m_UI.m_Friendly.SetBorder(m_FriendlyBoarder.m_BorderRank1, m_FriendlyBoarder.m_Atlas);
                    break;
                case CustomerCatBookSetting.RANK.RANK2:
                    m_UI.m_Friendly.scale = new Vector2(1, CustomerBookManager.sInstance.GetCountPercent(customerId));
                    m_UI.m_Friendly.SetBorder(m_FriendlyBoarder.m_BorderRank2, m_FriendlyBoarder.m_Atlas);
                    break;
                case CustomerCatBookSetting.RANK.RANK3:
                    m_UI.m_Friendly.scale = new Vector2(1, CustomerBookManager.sInstance.GetCountPercent(customerId));
                    m_UI.m_Friendly.SetBorder(m_FriendlyBoarder.m_BorderRank3, m_FriendlyBoarder.m_Atlas);
                    break;
                case CustomerCatBookSetting.RANK.RANK4:
                    m_UI.m_Friendly.scale = new Vector2(1, 1);
                    m_UI.m_Friendly.SetBorder(m_FriendlyBoarder.m_BorderRank4, m_FriendlyBoarder.m_Atlas);
                    break;
            }
        }
        else
        {
            m_UI.m_Friendly.scale = new Vector2(1, 0);
        }
    }

    private void SetCustomerFriendlyCount(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            var rank = CustomerBookManager.sInstance.GetReceivedRank(customerId);
            switch (rank)
            {
                case CustomerCatBookSetting.RANK.RANK1:
                case CustomerCatBookSetting.RANK.RANK2:
                case CustomerCatBookSetting.RANK.RANK3:
                    m_UI.m_FriendlyCount.gameObject.SetActive(true);
                    m_UI.m_FriendlyCountPre.gameObject.SetActive(true);
                    m_UI.m_FriendlyCountSuf.gameObject.SetActive(true);
                    m_UI.m_FriendlyCount.SetText(CustomerBookManager.sInstance.GetCountRemaining(customerId).ToString());
                    break;
                default:
                    m_UI.m_FriendlyCount.gameObject.SetActive(false);
                    m_UI.m_FriendlyCountPre.gameObject.SetActive(false);
                    m_UI.m_FriendlyCountSuf.gameObject.SetActive(false);
                    break;
            }
        }
        else
        {
            m_UI.m_FriendlyCount.gameObject.SetActive(false);
            m_UI.m_FriendlyCountPre.gameObject.SetActive(false);
            m_UI.m_FriendlyCountSuf.gameObject.SetActive(false);
        }
    }

    private void SetupCommentView(Customer.CUSTOMER_ID customerId)
    {
        if (CustomerBookManager.sInstance.IsFriend(customerId) == true)
        {
            var selectRank = CustomerBookManager.sInstance.GetReceivedRank(customerId);
            for (var i = 0; i < m_UI.m_CommentCloseList.Count; i++)
            {
                if (i == (int)selectRank)
                {
                    m_UI.m_CommentCloseList[i].SetActive(false);
                    m_UI.m_CommentSelectCloseList[i].SetActive(false);
                    m_UI.m_CommentFreeList[i].SetActive(false);
                    m_UI.m_CommentSelectList[i].SetActive(true);
                }
                else if ((int)selectRank > i)
                {
                    m_UI.m_CommentCloseList[i].SetActive(false);
                    m_UI.m_CommentSelectCloseList[i].SetActive(false);
                    m_UI.m_CommentFreeList[i].SetActive(true);
                    m_UI.m_CommentSelectList[i].SetActive(false);
                }
                else
                {
                    m_UI.m_CommentCloseList[i].SetActive(true);
                    m_UI.m_CommentSelectCloseList[i].SetActive(false);
                    m_UI.m_CommentFreeList[i].SetActive(false);
                    m_UI.m_CommentSelectList[i].SetActive(false);
                }
            }
            m_CommentViewRank = selectRank;
            m_UnlockedRank = selectRank;
        }
        else
        {
            for (var i = 0; i < m_UI.m_CommentCloseList.Count; i++)
            {
                m_UI.m_CommentCloseList[i].SetActive(false);
                m_UI.m_CommentSelectCloseList[i].SetActive(false);
                m_UI.m_CommentFreeList[i].SetActive(false);
                m_UI.m_CommentSelectList[i].SetActive(false);
            }
            m_CommentViewRank = CustomerCatBookSetting.RANK.LOCK;
        }
    }

    private void ChangeCommentView(CustomerCatBookSetting.RANK selectRank)
    {
        for (var i = 0; i < m_UI.m_CommentCloseList.Count; i++)
        {
            if (i == (int)selectRank)
            {
                if (selectRank <= m_UnlockedRank)
                {
                    m_UI.m_CommentCloseList[i].SetActive(false);
                    m_UI.m_CommentSelectCloseList[i].SetActive(false);
                    m_UI.m_CommentFreeList[i].SetActive(false);
                    m_UI.m_CommentSelectList[i].SetActive(true);
                }
                else
                {
                    m_UI.m_CommentCloseList[i].SetActive(false);
                    m_UI.m_CommentSelectCloseList[i].SetActive(true);
                    m_UI.m_CommentFreeList[i].SetActive(false);
                    m_UI.m_CommentSelectList[i].SetActive(false);
                }
            }
            else if ((int)m_UnlockedRank >= i)
            {
                m_UI.m_CommentCloseList[i].SetActive(false);
                m_UI.m_CommentSelectCloseList[i].SetActive(false);
                m_UI.m_CommentFreeList[i].SetActive(true);
                m_UI.m_CommentSelectList[i].SetActive(false);
            }
            else
            {
                m_UI.m_CommentCloseList[i].SetActive(true);
                m_UI.m_CommentSelectCloseList[i].SetActive(false);
                m_UI.m_CommentFreeList[i].SetActive(false);
                m_UI.m_CommentSelectList[i].SetActive(false);
            }
        }
        SetCustomerComment(selectRank);
        m_CommentViewRank = selectRank;
    }

    private void AchieveRequest(Customer.CUSTOMER_ID customerId)
    {
        if(CustomerBookManager.sInstance.HasNotReceive(customerId) == false)
        {
            return;
        }

        var rank = CustomerBookManager.sInstance.GetNotReceiveAchievement(customerId);
        if(rank == CustomerCatBookSetting.RANK.LOCK)
        {
            return;
        }

        WebRequest.sInstance.SetCustomerAchievement(customerId, rank,
            (result)=>
            {
                if(result.acceptCount == 0)
                {
                    UIController.OpenCustomerBookAchieveAcceptDialog(CustomerBookAchieveAcceptDialog.Type.Exist, ()=>
                    {
                        UnlockNewRank();
                    });
                } 
                else
                {
                    if (rank == CustomerCatBookSetting.RANK.RANK1)
                    {
                        UIController.OpenCustomerBookAchieveAcceptDialog(CustomerBookAchieveAcceptDialog.Type.AcceptFirst, () =>
                        {
                            UnlockNewRank();
                        });
                    }
                    else
                    {
                        UIController.OpenCustomerBookAchieveAcceptDialog(CustomerBookAchieveAcceptDialog.Type.Accept, () =>
                        {
                            UnlockNewRank();
                        });
                    }
                }

                if (result.ranks[0].hasAccepted)
                {
                    CustomerBookManager.sInstance.UpdateAcceptAchieveRecord(customerId, CustomerCatBookSetting.RANK.RANK1);
                }
                if (result.ranks[1].hasAccepted)
                {
                    CustomerBookManager.sInstance.UpdateAcceptAchieveRecord(customerId, CustomerCatBookSetting.RANK.RANK2);
                }
                if (result.ranks[2].hasAccepted)
                {
                    CustomerBookManager.sInstance.UpdateAcceptAchieveRecord(customerId, CustomerCatBookSetting.RANK.RANK3);
                }
                if (result.ranks[3].hasAccepted)
                {
                    CustomerBookManager.sInstance.UpdateAcceptAchieveRecord(customerId, CustomerCatBookSetting.RANK.RANK4);
                }
            },
            ()=>
            {
                UIController.OpenCustomerBookAchieveAcceptDialog(CustomerBookAchieveAcceptDialog.Type.NetworkError, null);
            });
    }

    private void UnlockNewRank()
    {
        foreach (var item in m_ParticleTargets)
        {
            var g = Instantiate(m_SmokeAndColorfulStarParticlePrefab);
            g.transform.parent = item;
            g.transform.localScale = Vector3.one;
            g.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
            m_Particles.Add(g);
        }

        Setup(m_CustomerId, m_Photo);
    }

    private IEnumerator AfterOpenDialog(Customer.CUSTOMER_ID customerId)
    {

        if (m_DialogAnimation == null)
        {
            m_DialogAnimation = this.GetComponent<Animation>();
        }

        while (m_DialogAnimation.isPlaying == true)
        {
            yield return null;
        }

        AchieveRequest(customerId);
    }

    public override bool IsMoneyEnable() { return false; }
}
