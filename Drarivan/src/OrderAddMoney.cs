/*
 * Drives the reward money display. IncreamentBonusCoin counts both price labels from the normal
 * order money up to the campaign amount, fires confetti at the start and calls OnComplete at the
 * end. OnComplete swaps to the campaign front, shows the billing board, plays the sound and starts
 * the coin vibration. AddMoneyCounter credits the player once per instance, with either the
 * campaign or the normal amount. ResetAnimation returns everything OnComplete changed, so the
 * object can be shown again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ご褒美時に出る招き猫クッキーオブジェクトに付加するスクリプト
/// </summary>
public class OrderAddMoney : OrderAddMoneyBase
{
    [SerializeField]
    private GameObject m_MoneyFrontNormal; // 通常時の円マーク部
    [SerializeField]
    private TextMeshHelper m_MoneyCount; // 収集額表示
    [SerializeField]
    private GameObject m_MoneyFrontCampaign; // キャンペーン時の円マーク部
    [SerializeField]
    private TextMeshHelper m_MoneyCountCampaign; // キャンペーン時の収集額表示
    [SerializeField]
    private GameObject[] m_Coins; // キャンペーン時のコイン
    [SerializeField]
    private GameObject[] m_Billings; // 収集額のふだ関連

    [SerializeField]
    private GameObject m_Billing; // 収集額のふだ

    [SerializeField]
    private GameObject[] m_BillingParticles; // 紙吹雪関連

    [SerializeField]
    private GameObject[] m_OneShotParticles; // 一発発射用の紙吹雪(ふだ演出)

    [SerializeField]
    private GameObject m_Spark; // 紙吹雪より奥になるキャラクターの後方に配置した収集額のふだ演出

    [HideInInspector]
    public bool m_HasMoneyAlreadyAdded; // すでにお金を出しているかどうか

    public void IncreamentBonusCoin()
    {
        float money = ShopLineManager.sInstance.GetOrderMoney();
        float moneyEvent = ShopLineManager.sInstance.GetOrderMoneyEvent();

        // Both labels count over 10 seconds, but only the second passes callbacks. Its threshold
        // of 5 is below the 10-second duration, so onPlaying fires on the first step and the
        // one-shot confetti starts as counting begins.
        StartCountUpText(m_MoneyCountCampaign, 10.0f, money, moneyEvent, null, null, 0.0f);
        StartCountUpText(m_MoneyCount, 10.0f, money, moneyEvent, OnComplete, EmitOneShotParticle, 5.0f);
    }

    public void OnComplete()
    {
        // Copies the finished normal label, so the campaign label, which counted on its own
        // coroutine, ends with the same text.
        m_MoneyCountCampaign.text = m_MoneyCount.text;
        m_MoneyFrontNormal.SetActive(false);
        m_MoneyFrontCampaign.SetActive(true);
        m_Billing.SetActive(true);
        SoundManager.GetInstance()._Play(SoundManager.SE.CoinUp, isUniq: false, rad: 0.8f);
        // 表示がオンの時のみEnableをする
        if (transform.gameObject.activeSelf)
        {
            EnableParticleAnimation();
        }
        
        GetComponent<MeshRenderer>().enabled = false;
        PlayCoinVibrate();
    }

    public void PlayBillingRotate()
    {
        m_Billing.GetComponent<Animation>().Play("Billing_rotation");
    }

    public void ViewMoneyCounterPos()
    {
        var dlg = Singleton<DialogManager>.I.ForefrontPanel;

        if (dlg.name == "DialogShopOrder")
        {
            Singleton<DialogManager>.I.RepositionMoneyUI(true);
        }
    }

    /// <summary>
    /// 金額を収集するオブジェクト
    /// </summary>
    public void AddMoneyCounter()
    {
        // The flag makes the credit happen only once; ResetAnimation does not clear it.
        if (m_HasMoneyAlreadyAdded) { return; }
        m_HasMoneyAlreadyAdded = true;

        bool isCoinCampain = OrderCoinExpController.I.IsCoinEventEnable(ShopLineManager.sInstance.m_SelectOrderId, 1);
        int addMoney = isCoinCampain ? ShopLineManager.sInstance.GetOrderMoneyEvent() : ShopLineManager.sInstance.GetOrderMoney();
        PlayerController.AddDummyMoney(addMoney, true);
        UIController.sInstance.m_CoinIcon.Play("CoinShake");
    }

    public void ResetAnimation()
    {
        m_Billing.GetComponent<Animation>().Stop("Billing_rotation");
        m_Billing.SetActive(false);
        foreach (GameObject coin in m_Coins)
        {
            // Clip names are each coin's GameObject name plus "_Vibrate", the same as in
            // PlayCoinVibrate, so renaming a coin object breaks both.
            coin.GetComponent<Animation>().Stop(coin.name + "_Vibrate");
        }

        m_MoneyFrontNormal.SetActive(true);
        m_MoneyFrontCampaign.SetActive(false);

        foreach (GameObject billing in m_Billings)
        {
            billing.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        transform.rotation = Quaternion.Euler(Vector3.zero);
        GetComponent<MeshRenderer>().enabled = true;

        foreach (GameObject particle in m_BillingParticles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = false;
        }

        foreach (GameObject particle in m_OneShotParticles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = false;
        }

        // m_Spark is optional and null-checked; the other emitter arrays expect a ParticleEmitter
        // on every entry.
        if (m_Spark != null)
        {
            var emitter = m_Spark.GetComponent<ParticleEmitter>();
            emitter.emit = false;
        }
    }

    /// <summary>
    /// 収集額フレーム、コイン周りのパーティクルのEmit
    /// </summary>
    private void EnableParticleAnimation()
    {
        //親オブジェクトが表示はしてあるのかをチェック
        if (!transform.parent.gameObject.activeSelf) return; //されていなければParticleを生成しない

        foreach (GameObject particle in m_BillingParticles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = true;
            // emit = true keeps the emitter running and Emit() adds an immediate burst; the
            // coroutine below turns emission off after 1.2 seconds.
            emitter.Emit();
        }

        StartCoroutine(DelayStopParticleAnimation(1.2f, m_BillingParticles));
    }

    private IEnumerator DelayStopParticleAnimation(float DelayTime, GameObject[] particles)
    {
        // Sums Time.deltaTime frame by frame, so the delay is in scaled game time and stretches if
        // the time scale is lowered.
        for (float time = 0; time < DelayTime; time += Time.deltaTime)
        {
            yield return null;
        }

        foreach (GameObject particle in particles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = false;
        }
    }

    /// <summary>
    /// 収集額監視用の紙吹雪
    /// </summary>
    private void EmitOneShotParticle()
    {
        //親オブジェクトが表示はしてあるのかをチェック
        if (!transform.parent.gameObject.activeSelf) return; //されていなければParticleを生成しない

        foreach (GameObject particle in m_OneShotParticles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = true;
            emitter.Emit();
        }

        StartCoroutine(DelayStopParticleAnimation(1.0f, m_OneShotParticles));
    }

    private void PlayCoinVibrate()
    {
        foreach (GameObject coin in m_Coins)
        {
            coin.GetComponent<Animation>().Play(coin.name + "_Vibrate");
        }
    }
}
