/*
 * Previews one island decoration before it is bought and carries out the purchase. SetUp copies a
 * shop entry's price, duration and name key, spawns the matching fireworks prefab under a locator,
 * and fills in the name, price, coin icon and time. OK sends the purchase request if the player
 * has enough money and otherwise opens a shortage caution. The static success and failure
 * coroutines can read only static fields, so index, price, minutes and name key are static and
 * hold whatever the latest SetIndex and SetUp wrote. FinishClose runs actionYes or actionNo
 * according to the last button pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreviewIslandDeco : DialogBase {

    #region define
    /// <summary>
    /// Compared with the forefront panel's name and used by the static coroutines to close this
    /// dialog, so the dialog object must carry this name.
    /// </summary>
    private const string NAME_TAG = "DialogPreviewIslandDeco";

    #endregion
    [SerializeField]
    private Transform m_DecoLocater;

    [SerializeField]
    private TextMeshHelper m_NameText;

    [SerializeField]
    private TextMeshHelper m_PriceText;

    [SerializeField]
    private TextMeshHelper m_TimeText;

    [SerializeField]
    private TextMeshHelper m_NotesText;

    [SerializeField]
    private TextMeshHelper m_EffectText;

    [SerializeField]
    private Transform m_CoinObject;

    /// <summary>
    /// Coin icon positions indexed by the price's digit count minus one, covering prices of one to
    /// seven digits; for example, 1500 has four digits and gives x -262.
    /// </summary>
    private readonly Vector3[] m_CoinIconPosition = new Vector3[]{
        new Vector3(-210.0f,196,-10),
        new Vector3(-223.0f,196,-10),
        new Vector3(-236.0f,196,-10),
        new Vector3(-262.0f,196,-10),
        new Vector3(-275.0f,196,-10),
        new Vector3(-288.0f,196,-10),
        new Vector3(-300.0f,196,-10)
    };

    /// <summary>
    /// Static so that the static coroutines can read them; SetIndex must be called before OK is
    /// pressed.
    /// </summary>
    private static int m_Index;
    private static int m_Price;
    private static int m_TimeMin;
    private static string m_DecoNameKey;

    /// <summary>
    /// Seconds, passed to the purchase request as a string.
    /// </summary>
    private int m_DecoTimeSec;
    private System.Action actionYes;
    private System.Action actionNo;

    /// <summary>
    /// Chooses which callback FinishClose runs; it stays true after OK even when the money-shortage
    /// caution opens.
    /// </summary>
    private bool isPressedYes;

    private GameObject m_DecoObject;
    /// <summary>
    /// Edge flag so that OnResume runs once each time this dialog becomes the forefront panel.
    /// </summary>
    private bool m_IsFocusing;

    public void SetIndex(int index) { m_Index = index; }

    /// <summary>
    /// Minutes become seconds for the request, so a 5-minute entry sends "300".
    /// </summary>
    public void SetUp(IslandDecoShopList.InnerClass param)
    {
        m_Price = param.Price;
        m_DecoTimeSec = param.TimeMin * 60;
        m_DecoNameKey = param.NameKey;
        SetDecoration(param.DecoPrefabName);
        SetName(GameString.GetString(param.NameKey));
        SetPrice(param.Price);
        SetCoinIcon(param.Price);
        SetTime(param.TimeMin);
    }

    public void SetAction(System.Action actYes, System.Action actNo)
    {
        actionYes = actYes;
        actionNo = actNo;
    }

    private void SetDecoration(string name)
    {
        // Takes the first prefab whose name matches; if none matches, no preview is spawned and
        // m_DecoObject keeps its previous value.
        GameObject[] decos = FriendIslandController.GetFireworkPrefabs();

        foreach (GameObject deco in decos)
        {
            if(deco.name == name)
            {
                m_DecoObject = Instantiate(deco);
                // Only the root object's layer changes here; Unity does not apply it to children.
                m_DecoObject.layer = LayerMask.NameToLayer("Nyanko UI");
                m_DecoObject.transform.parent = m_DecoLocater;
                // z of -1 places the preview just in front of the locator.
                m_DecoObject.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                m_DecoObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                Fireworks fw = m_DecoObject.GetComponent<Fireworks>();
                if (fw != null)
                    fw.SetReviewMode();
                
                break;
            }
        }
    }

    private void SetName(string text)
    {
        m_NameText.text = text;
    }

    private void SetPrice(int price)
    {
        // The price is formatted by Util.Number2StringComma, coloured orange, and followed by the
        // localized purchase label.
        m_PriceText.text = "<color='#ffa500ff'>" + Util.Number2StringComma(price) + "</color> "
            + GameString.GetString("FRIEND_ISLAND_DECOSHOP_PURCHASE");
    }

    private void SetCoinIcon(int price)
    {
        // Digit count of the decimal string; a negative price would also count its minus sign.
        int digits = price.ToString().Length;

        // Every language other than English moves the icon a further 23 units left, so 1500 gives
        // x -285.
        if ((int)Property.LanguageIndex != (int)Language.EN)
        {
            Vector3 pos = m_CoinIconPosition[digits - 1];
            pos.x = pos.x - 23.0f;
            m_CoinObject.localPosition = pos;
        }
        else
            m_CoinObject.localPosition = m_CoinIconPosition[digits - 1];
    }

    private void SetTime(int min)
    {
        // Kept statically for the success coroutine, which converts it to seconds again for the
        // island model.
        m_TimeMin = min;
        m_TimeText.text =  string.Empty + min.ToString() + string.Empty
            + GameString.GetString("MINUTES2");
    }

    private void SetNotes()
    {
        m_NotesText.text = GameString.GetString("FRIEND_ISLAND_DECOSHOP_CAUTION0");
    }

    protected override void StartOpen()
    {
        // Reset on each open so that closing without OK reports No.
        isPressedYes = false;
        // On the friend island the ruby count shows a placeholder until user data is fetched
        // again.
        if (FriendIslandController.In())
        {
            UIController.sInstance.RubyCount.SetText("---");
            WebRequest.sInstance.GetUserData();
        }
        SetNotes();
        if (m_EffectText != null)
            m_EffectText.text = GameString.GetString("EFFECT_TIME");
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose()
    {
        // Destroys the spawned preview so the next SetUp starts from an empty locator.
        Destroy(m_DecoObject);
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        this.gameObject.SetActive(false);

        if (!isPressedYes && actionNo != null)
            actionNo();
        else if(isPressedYes && actionYes != null)
            actionYes();
    }

    protected override void Update()
    {
        base.Update();

        // Fires OnResume on the first frame this dialog is on top.
        if(!m_IsFocusing && DialogManager.I.ForefrontPanel.name == NAME_TAG)
        {
            m_IsFocusing = true;
            OnResume();
        }

        // Clears the flag whenever another panel, or none, is in front, so returning to the front
        // fires OnResume again.
        if (DialogManager.I.ForefrontPanel == null
             || DialogManager.I.ForefrontPanel.name == null
             || DialogManager.I.ForefrontPanel.name != NAME_TAG)
            m_IsFocusing = false;
    }

    private void OnResume()
    {
    }

    public void ButtonPressed(ButtonManager iButton)
    {
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "ButtonOK":
                isPressedYes = true;
                // The shortfall is shown as a positive number: with 300 money and a price of 500,
                // -200 becomes 200; the dialog stays open.
                if(m_Price <= PlayerController.GetMoney())
                    WebRequest.sInstance.SetIslandDeco(m_Index, m_DecoTimeSec.ToString(), m_Price);
                else
                {
                    int lost_money = (int)PlayerController.GetMoney() - m_Price;
                    Dictionary<string, int> subs = new Dictionary<string, int>();
                    subs.Add("LostMoney", Mathf.Abs(lost_money));
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, subs);
                }
                break;
            case "ButtonByeBye":
                isPressedYes = false;
                UIController.CloseDialog(this.name);
                break;
        }
    }

    /// <summary>
    /// After a short wait it deducts the price from both money and dummy money, logs it under
    /// "Deco_" plus the name key, and switches on the player's island fireworks with this index and
    /// minutes × 60 seconds as the limit.
    /// </summary>
    public static IEnumerator OnSuccessSetIslandDeco()
    {
        yield return new WaitForSeconds(0.01f);

        PlayerController.AddMoney(m_Price * -1, false, "OnSuccessSetIslandDeco");
        PlayerController.AddDummyMoney(m_Price * -1, true);
        WebRequest.sInstance.sendUseMoneyActionLog(m_Price, "Deco_"+m_DecoNameKey);

        FireworksInfoModel fireworksModel = FriendIslandController.GetMyIslandFireworks();
        if(fireworksModel != null)
        {
            fireworksModel.on = true;
            fireworksModel.typeId = m_Index;
            fireworksModel.limit = m_TimeMin * 60;

            FriendIslandIcon icon = MoveFriendIslandDialog.GetMyIsland();
            if(icon != null)
                icon.SetFireworks(fireworksModel);
        }

        UIController.CloseDialog(NAME_TAG);
    }

    /// <summary>
    /// A failed request only closes the dialog and charges nothing.
    /// </summary>
    public static IEnumerator OnFailedSetIslandDeco()
    {
        yield return new WaitForSeconds(0.01f);
        UIController.CloseDialog(NAME_TAG);
    }

    public override bool IsMoneyEnable()
    {
        return true;
    }
}
