/*
 * Counts a TextMeshHelper label from one value to another in 20 timed steps on a coroutine. An
 * optional callback can fire near the start, and another runs after the final value is written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ご褒美時に出る招き猫クッキーオブジェクトに付加するスクリプト
/// </summary>
public class OrderAddMoneyBase : MonoBehaviour
{
    /// <summary>
    /// 金額増加時のアニメ
    /// </summary>
    public void StartCountUpText(TextMeshHelper text, float time, float startPoint, float endPoint, System.Action onComplete, System.Action onPlaying, float threshould)
    {
        StartCoroutine(_StartCountUpText(text, time, startPoint, endPoint, onComplete, onPlaying, threshould));
    }

    private IEnumerator _StartCountUpText(TextMeshHelper text, float time, float startPoint, float endPoint, System.Action onComplete, System.Action onPlaying, float threshould)
    {
        float addTime = time / 20f;
        float timer = 0.0f;
        bool alreadyPlaying = false;

        while (true)
        {
            // With time 10, addTime is 0.5 and the label shows timer 0, 0.5 … 9.5, that is 0% to
            // 95% of the range, rounded up. The exact end value is written after the loop.
            text.SetText(Util.Number2StringComma(Mathf.CeilToInt(startPoint + (endPoint - startPoint) * (timer / time))));

            // time never changes, so onPlaying fires on the first step when time exceeds
            // threshould, or never.
            if (onPlaying != null && alreadyPlaying == false && time > threshould)
            {
                onPlaying();
                alreadyPlaying = true;
            }

            timer += addTime;

            if (time <= timer)
            {
                break;
            }

            // Each step waits addTime seconds, so the 20 steps take time
            // seconds.
            yield return new WaitForSeconds(addTime);
        }
        text.SetText(Util.Number2StringComma((long)endPoint));

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
