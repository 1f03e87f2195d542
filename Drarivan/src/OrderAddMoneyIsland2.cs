/*
 * Runs the cat-coin reward display. IncreamentBonusCoin counts one label from the order cat's
 * normal coin count to its event count, fires one-shot confetti at the start and calls OnComplete
 * at the end. OnComplete shows the billing board, plays the sound, hides the mesh and starts the
 * coin vibration. AddNyanCoinCounter credits cat coins once per instance and reports whether it
 * did. ResetAnimation undoes those changes and shrinks the object to zero scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ご褒美時に出る招き猫クッキーオブジェクトに付加するスクリプト
/// </summary>
public class OrderAddMoneyIsland2 : OrderAddMoneyBase
{
    [SerializeField]
    private TextMeshHelper m_MoneyCount; // 収集額表示
    [SerializeField]
    private Animation[] m_Coins; // キャンペーン時のコイン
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
        // The count-up reads GetOrderCat, while AddNyanCoinCounter reads m_LastSetOrderCat, so the
        // shown and the credited amounts come from whichever cat each one returns.
        var orderCat = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
        int orderId = orderCat.OrderId;
        int money = CustomerUtil.GetNyanCoinCount(orderId, orderCat);
        int moneyEvent = CustomerUtil.GetNyanCoinCountEvent(orderId, orderCat);
        // With 10 seconds and a threshold of 5, EmitOneShotParticle runs on the first step and
        // OnComplete runs after the last value.
        StartCountUpText(m_MoneyCount, 10.0f, money, moneyEvent, OnComplete, EmitOneShotParticle, 5.0f);
    }

    public void OnComplete()
    {
        m_Billing.SetActive(true);
        SoundManager.GetInstance()._Play(SoundManager.SE.CoinUp, isUniq: false, rad: 0.8f);
        if (transform.gameObject.activeSelf)
        {
            EnableParticleAnimation();
        }
        GetComponent<MeshRenderer>().enabled = false;
        PlayCoinVibrate();
    }

    private void ViewMoneyCounterPos()
    {
        var dlg = Singleton<DialogManager>.I.ForefrontPanel;

        if (dlg.name == "DialogShopOrderIsland2")
        {
            Singleton<DialogManager>.I.RepositionMoneyUI(true);
        }
    }

    /// <summary>
    /// 金額を収集するオブジェクト
    /// </summary>
    public bool AddNyanCoinCounter()
    {
        // Returns false on repeat calls, so callers can tell whether coins were added;
        // ResetAnimation does not clear the flag.
        if (m_HasMoneyAlreadyAdded) { return false; }
        m_HasMoneyAlreadyAdded = true;

        var orderCat = ShopOrderIsland2Dialog.sInstance.m_LastSetOrderCat;
        // The event check uses the cat's own order id, and the event count replaces the normal
        // count when the event is enabled.
        bool isCoinCampain = OrderCoinExpController.I.IsCoinEventEnable(orderCat.OrderId, 2);
        int addMoney = isCoinCampain ? CustomerUtil.GetNyanCoinCountEvent(orderCat.OrderId, orderCat) : CustomerUtil.GetNyanCoinCount(orderCat.OrderId, orderCat);
        PlayerController.AddDisplayCatCoin(addMoney, true);
        UIController.sInstance.m_CatCoinIcon.Play("CoinShake");
        return true;
    }

    public void ResetMoneyCounterPos()
    {
    }

    public void ResetAnimation()
    {
        // Scale goes to (0,0,1), so the object stays invisible until something scales it up again.
        transform.localScale = new Vector3(0, 0, 1);

        m_Billing.GetComponent<Animation>().Stop("Billing_rotation");
        m_Billing.SetActive(false);
        foreach (var coin in m_Coins)
        {
            // Unlike OrderAddMoney, every coin here uses the single clip name "NyanCoin_Vibrate",
            // which _PlayCoinVibrate also plays.
            coin.Stop("NyanCoin_Vibrate");
        }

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

        if (m_Spark != null)
        {
            var emitter = m_Spark.GetComponent<ParticleEmitter>();
            emitter.emit = false;
        }
    }

    /// <summary>
    /// 収集額フレーム、コイン周りのパーティクルのEmit
    /// </summary>
    public void EnableParticleAnimation()
    {
        //親オブジェクトが表示はしてあるのかをチェック
        if (!transform.parent.gameObject.activeSelf) return; //されていなければParticleを生成しない

        foreach (GameObject particle in m_BillingParticles)
        {
            var emitter = particle.GetComponent<ParticleEmitter>();
            emitter.emit = true;
            // Emission stays on for 1.2 seconds of scaled time, then DelayStopParticleAnimation
            // switches it off.
            emitter.Emit();
        }

        StartCoroutine(DelayStopParticleAnimation(1.2f, m_BillingParticles));
    }

    public IEnumerator DelayStopParticleAnimation(float DelayTime, GameObject[] particles)
    {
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
    public void EmitOneShotParticle()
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

    public void PlayBillingRotate()
    {
        m_Billing.GetComponent<Animation>().Play("Billing_rotation");
    }

    private void PlayCoinVibrate()
    {
        StartCoroutine(_PlayCoinVibrate());
    }

    private IEnumerator _PlayCoinVibrate()
    {
        foreach (Animation coin in m_Coins)
        {
            // The exSprite on every child of every coin is disabled before any clip starts, so
            // later coins keep disabled sprites at least until their own turn.
            foreach (Transform t in coin.transform)
            {
                t.GetComponent<exSprite>().enabled = false;
            }
        }

        // 上から順番に再生する
        // それに伴うランダムのスライスを添える
        foreach (var coin in m_Coins)
        {
            coin.Play("NyanCoin_Vibrate");
            // A random gap of 0.01 to 0.1 seconds follows each coin's clip, so the coins start one
            // after another down the array.
            yield return new WaitForSeconds(Random.Range(0.01f, 0.1f));
        }
    }

    public void PlaySE()
    {
        SoundManager.GetInstance()._Play(SoundManager.SE.CoinUp, isUniq: false, rad: 0.8f);
    }
}
