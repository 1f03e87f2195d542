/*
 * Shows a friend's island with its name and like count, plus buttons to visit the island or remove
 * the friend. Callers first use the static SetUp to store the model and two callbacks in static
 * fields; StartOpen then creates the island icon from that model. Update writes the name every
 * frame, but formats the like text only when the count changes. Removal asks for confirmation,
 * blocks every button while the request runs, and on success runs the remove callback and closes
 * after a short delay. FinishClose destroys the icon and clears the model and the visit callback.
 */
using System.Collections;
using UnityEngine;


public class FriendIslandMenuDialog : DialogBase
{

	[SerializeField]
	private FriendIslandIcon m_FriendIslandIcon_Prefab;
	[SerializeField]
	private Transform m_IslandIconLocater;
	[SerializeField]
	private TextMeshHelper m_IslandNameTextHelper;
	[SerializeField]
	private TextMeshHelper m_LikeTextHelper;
	
	private FriendIslandIcon m_FriendIslandIcon;
	
	/// <summary>
	/// The model and both callbacks are static, so whichever instance opens next uses the values
	/// from the most recent SetUp call.
	/// </summary>
	private static FriendListInfoModel m_Model;
	
	private bool m_IsBlockingButton = false;
    /// <summary>
    /// The value -1 makes the first frame with a model write the like text, unless the count itself
    /// is -1.
    /// </summary>
    private int m_CachedLikeCount = -1;

    private static System.Action m_OnPushedVisit;
    private static System.Action m_OnPushedRemove;

    protected virtual void Update()
    {
        base.Update();

        // 毎フレームnull埋め防止
        if (m_Model == null || m_Model.friendDetail == null)
        {
            m_IslandNameTextHelper.text = string.Empty;
        }
        else
        {
            m_IslandNameTextHelper.text = m_Model.friendDetail.name;
        }

        if (m_Model != null && m_Model.friendDetail != null)
        {
            var currentLikeCount = m_Model.friendDetail.likeCount;
            // Formatting only when the count changes avoids building a new string every frame.
            if (m_CachedLikeCount != currentLikeCount)
            {
                m_CachedLikeCount = currentLikeCount;
                m_LikeTextHelper.text = string.Format(GameString.GetString("FRIEND_ISLAND_POINT_TEXT"), currentLikeCount.ToString());
            }
        }
    }
    /// <summary>
    /// 呼び出し側で各種情報をセットアップして開くべき
    /// </summary>
    /// <param name="model">Model.</param>
    /// <param name="onPushedVisit">Call this if the use pushed the visit button.</param>
	public static void SetUp(FriendListInfoModel model, System.Action onPushedVisit, System.Action onPushedRemove)
	{
		m_Model = model;
        m_OnPushedVisit = onPushedVisit;
        m_OnPushedRemove = onPushedRemove;
	}

	protected override void StartOpen()
	{
		// Buttons are unblocked on each open, so a block left from an earlier removal request does
		// not carry over.
		m_IsBlockingButton = false;
		
		if(m_Model != null) {
			SetUpMyIslandIcon();
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		this.CheckTouch();
    }

    protected override void StartClose()
    {

    }

    protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		
		// Each open creates a new icon in StartOpen, so the previous one is destroyed here to keep
		// them from piling up.
		if(m_FriendIslandIcon!=null) {
			GameObject.Destroy(m_FriendIslandIcon.gameObject);
		}
		m_Model = null;
        // m_OnPushedRemove is not cleared here and stays until the next SetUp call.
        m_OnPushedVisit = null;
    }
	
	public override void ButtonReleased(ButtonManager iButton)
	{
		// While a removal request is pending, every button is ignored, CloseButton included.
		if(m_IsBlockingButton) {
			return;
		}
		
		switch (iButton.name)
		{
		    // ダイアログを閉じる
		case "CloseButton":
			UIController.CloseDialog(this.name, null);
			break;
			// 友達の島へ訪れる
		case "VisitButton":
			// The visit callback runs before the close starts.
			if(m_OnPushedVisit != null)
            {
                m_OnPushedVisit();
            }
			UIController.CloseDialog(this.name, null);
			break;
			// 友達リストから削除
        case "RemoveButton":
            UIController.OpenYesBackDialog(GameString.GetString("FRIEND_REMOVE_ASK"), GameString.GetString("FRIEND_REMOVE"), GameString.GetString("BACK"), 
                () => {
                      // Buttons are blocked only after the player confirms, and the failure
                      // handler below unblocks them.
                      m_IsBlockingButton = true;
                      WebRequest.sInstance.FriendRemove(m_Model.friendDetail.userId, (removeMode) => {
                            if(m_OnPushedRemove != null)
                            {
                                m_OnPushedRemove();
                            }
                            // On success the close is delayed by the coroutine instead of
                            // happening at once.
                            StartCoroutine(CloseDialog());
                        }, () => {
                            m_IsBlockingButton = false;
                        });
                }, 
                () => { });
            break;
		}
    }

    /// <summary>
    /// 遊びに行くボタンを連打すると閉じていないダイアログが表示されてるときがあるので少し待つ
    /// </summary>
    /// <returns></returns>
    IEnumerator CloseDialog()
    {
        // The dialog waits 0.05 seconds before it closes.
        yield return new WaitForSeconds(0.05f);

        UIController.CloseDialog(this.name, null);
    }

    System.Action OnPushNo()
    {
        return null;
    }


	private void SetUpMyIslandIcon()
	{
		// Each open creates a new instance of the prefab under the locator, reset to zero position
		// and unit scale.
		m_FriendIslandIcon = GameObject.Instantiate(m_FriendIslandIcon_Prefab);
		m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
		m_FriendIslandIcon.transform.localPosition = Vector3.zero;
		m_FriendIslandIcon.transform.localScale = Vector3.one;
		m_FriendIslandIcon.SetupIconOnly(m_Model,false);
		
		m_FriendIslandIcon.gameObject.SetActive(true);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
