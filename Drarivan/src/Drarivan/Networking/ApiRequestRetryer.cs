/*
 * Sends an Api<T> request after a delay and resends it on WWW errors, waiting longer each time,
 * until it succeeds, fails in another way or runs out of attempts; the callback receives only the
 * final result. isRunning stays true until that result is delivered, and WaitForFinish polls it
 * each frame from a coroutine on HTTP.I.
 */
using System;
using System.Collections;
using Drarivan.Networking;
using Drarivan.Models;
using UnityEngine;
using System.Collections.Generic;


namespace Drarivan.Networking
{
    public class ApiRequestRetryer<T>
    {
        private int m_delayMax;

        public bool isRunning { get; private set; }

        public ApiRequestRetryer(Api<T> api, Action<Error, T, Dictionary<string, string>> callback, int retry, int delay, int delayMax)
        {
            isRunning = true;
            m_delayMax = delayMax;

            Send(retry, delay, api, callback);
        }

        private bool Send(int retry, int delay, Api<T> api, Action<Error, T, Dictionary<string, string>> callback)
        {
            // retry counts the attempts left; 0 makes no request and returns false, so the caller
            // reports the failure.
            if (retry == 0)
            {
                return false;
            }

            UnityUtils.InvokeAfterSeconds(HTTP.I, delay, () =>
            {
                api.Request((Error error, T ret, Dictionary<string, string> www) =>
                {
                    if (error.hasError)
                    {
                        var ret2 = false;
                        if (error.isWWWError)
                        {
                            // Each wait becomes twice the last one plus 4, capped at m_delayMax;
                            // with delay 1 and a cap of 30 the waits are 1, 6, 16, then 30.
                            ret2 = Send(retry - 1, Mathf.Min(delay + delay + 4, m_delayMax), api, callback);
                            if (!ret2)
                            {
                                isRunning = false;
                                // When the attempts run out, the callback gets Error.NetworkError
                                // rather than the last WWW error.
                                callback.Invoke(Error.NetworkError, default(T), www);
                            }
                        }
                        else
                        {
                            isRunning = false;
                            // Errors other than WWW errors are passed through at once, without
                            // another attempt.
                            callback.Invoke(error, default(T), www);
                        }
                    }
                    else
                    {
                        isRunning = false;
                        callback.Invoke(Error.None, ret, www);
                    }
                });
            });

            return true;
        }

        public YieldInstruction WaitForFinish()
        {
            return HTTP.I.StartCoroutine(_WaitForFinish());
        }

        private IEnumerator _WaitForFinish()
        {
            while (isRunning)
            {
                yield return null;
            }
        }
    }
}
