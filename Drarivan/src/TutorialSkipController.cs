/*
 * Keeps per-tutorial sets of user IDs that may skip a tutorial, loaded from the server. Loading
 * starts only when the Boot scene is active. The two flags record that a response arrived and
 * whether it succeeded. IsTutorialSkip answers false until a successful load has filled
 * m_SkipLists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class TutorialSkipController : EL_Singleton<TutorialSkipController>{
    /// <summary>
    /// When this sentinel is present in a tutorial's set, every user skips that tutorial.
    /// </summary>
    private const int ALL_USER_SKIP = -99999;
	//==================================================== 継承メソッド ＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝

    public static TutorialSkipController I { 
        get { 
            return GetInstance(); 
        } 
    }


    public bool m_HasServerParamLoaded;
    public bool m_IsServerRequestSuccess;
    //チュートリアル名 vs ユーザリスト
    public Dictionary<string, HashSet<int>> m_SkipLists = new Dictionary<string,HashSet<int>>(); 
		
	protected override void Initialize(){
    }


    private void Start()
    {
        //Bootで最初に処理を始める
        if (Application.loadedLevelName.Equals("Boot"))
        {
            // The coroutine waits one frame before sending the request.
            StartCoroutine(StartLoadTutorialRepairer());
        }
    }


    public bool IsTutorialSkip(string tutorialLineName, int userId)
    {
        // This returns false before loading finishes, after a failed request, for unknown tutorial
        // names, and for empty sets.
        if (m_HasServerParamLoaded && m_IsServerRequestSuccess && m_SkipLists.ContainsKey(tutorialLineName) && 0 < m_SkipLists[tutorialLineName].Count)
        {
            if (m_SkipLists[tutorialLineName].Contains(ALL_USER_SKIP) || m_SkipLists[tutorialLineName].Contains(userId))
            {
                return true;
            }
        }

        return false;
    }

    // サーバー上のスキップ設定を反映
    IEnumerator StartLoadTutorialRepairer()
    {
        yield return null;

        WebRequest.sInstance.GetTutorialSkipNote(
            result =>
            {
                result.elements.ForEach(element =>
                { 
                    HashSet<int> userIdSet = new HashSet<int>();
                    element.userIds.ForEach(userId => 
                    {
                        userIdSet.Add(userId);
                    });
                    // Dictionary.Add throws if the response repeats a tutorial name.
                    m_SkipLists.Add(element.tutorialName, userIdSet);
                });

                m_HasServerParamLoaded = true;
                m_IsServerRequestSuccess = true;
            },
            () =>
            {
                m_HasServerParamLoaded = true;
                // On failure the flags mark the load as finished but unsuccessful, so every query
                // then answers false.
                m_IsServerRequestSuccess = false;
            }
        );
    }

}
