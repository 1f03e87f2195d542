/*
 * Keeps the server's list of hide-and-seek events and one HideSeekEventGenerator per event id
 * under the HideSeekBox. UpdateModel replaces the whole list and OnSeek patches a single event;
 * both then push the current models to generators that already exist. Update does nothing until
 * GameController has a HideSeekBox. Each frame it advances a shared elapsed-time counter and
 * issues a WebRequest.Refresh once any event's remainingTime has run out. Every five seconds it
 * creates generators for newly listed event ids and destroys those whose ids are no longer listed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Drarivan.Models;
using Drarivan.Models.Apis;

public static class HideSeekEventConfig
{
    public static short MIN_LEVEL = 10;
    public static float APPER_INTERVAL = 3.0f;
    public static int APPER_RATE = 50;
}

public class HideSeekEventController : EL_Singleton<HideSeekEventController>
{
    /// <summary>
    /// Seconds between generator sync passes; the comparison is strict, so a pass runs on the first
    /// frame where the accumulated time exceeds 5.0.
    /// </summary>
    private static float UPDATE_INTERVAL = 5.0f;
    private float m_UpdateInterval;
    /// <summary>
    /// Seconds since the last UpdateModel, subtracted from every model's remainingTime, which is
    /// therefore measured from that call.
    /// </summary>
    private float m_RemainingTimeNow;
    /// <summary>
    /// Set while a refresh request is pending so that at most one is issued at a time; both the
    /// success and failure callbacks clear it.
    /// </summary>
    private bool m_IsRemainingTimeRefreshing;

    public UnityEngine.GameObject HideSeekBox
    {
        get
        {
            return GameController.sInstance.HideSeekBox;
        }
    }

    protected override void Initialize()
    {
    }

    private List<UserHideSeekEventModel> m_ServerModel = new List<UserHideSeekEventModel>();
    private Dictionary<int, HideSeekEventGenerator> m_BoxList = new Dictionary<int, HideSeekEventGenerator>();

    public List<UserHideSeekEventModel> GetModel()
    {
        return m_ServerModel;
    }

    public void UpdateModel(List<UserHideSeekEventModel> hideSeeks)
    {
        // The countdown restarts because the new remainingTime values count from now.
        m_RemainingTimeNow = 0.0f;
        // Each entry is copied into a fresh model; a null argument leaves the list empty, so the
        // next sync pass destroys every generator.
        m_ServerModel = new List<UserHideSeekEventModel>();
        if (hideSeeks != null)
        {
            for (int i = 0; i < hideSeeks.Count; i++)
            {
                m_ServerModel.Add(new UserHideSeekEventModel(hideSeeks[i].eventId, hideSeeks[i].targets, hideSeeks[i].triggerItem, hideSeeks[i].enableCount, hideSeeks[i].hasOriginal, hideSeeks[i].remainingTime, hideSeeks[i].seeks));
            }
        }
        UpdateBox();
    }

    public void OnSeek(int eventId, List<UserHideSeekEventRemainingModel> model)
    {
        for (int i = 0; i < m_ServerModel.Count; i++)
        {
            // Only the first model with a matching id is updated; an unknown id changes no model
            // but still re-pushes all models to their generators.
            if (m_ServerModel[i].eventId == eventId)
            {
                m_ServerModel[i].UpdateSeek(model);
                break;
            }
        }
        UpdateBox();
    }

    private void UpdateBox()
    {
        // Only generators that already exist are refreshed; a new event id gets its generator at
        // the next UpdateInterval pass.
        for (int i = 0; i < m_ServerModel.Count; i++)
        {
            if (m_BoxList.ContainsKey(m_ServerModel[i].eventId))
            {
                m_BoxList[m_ServerModel[i].eventId].SetParam(m_ServerModel[i], OnSeek);
            }
        }
    }

    void Update()
    {
        if (HideSeekBox == null)
        {
            return;
        }

        if (m_ServerModel == null)
        {
            return;
        }

        CountDownRemainingTime();

        m_UpdateInterval += UnityEngine.Time.deltaTime;
        if (UPDATE_INTERVAL < m_UpdateInterval)
        {
            m_UpdateInterval = 0.0f;
            UpdateInterval();
        }
    }

    private void CountDownRemainingTime()
    {
        // Time keeps accumulating while a refresh is pending; UpdateModel resets it.
        m_RemainingTimeNow += UnityEngine.Time.deltaTime;
        if (m_IsRemainingTimeRefreshing)
        {
            return;
        }
        for (int i = 0; i < m_ServerModel.Count; i++)
        {
            // The int cast truncates the elapsed time and Max keeps the result from going below
            // zero after expiry. For example, remainingTime 30 with 30.4 s elapsed gives 30 - 30 =
            // 0, so a refresh starts and the loop stops at the first expired event.
            if (Mathf.Max(0, m_ServerModel[i].remainingTime - (int)m_RemainingTimeNow) == 0)
            {
                m_IsRemainingTimeRefreshing = true;
                WebRequest.Refresh(
                    () =>
                {
                    m_IsRemainingTimeRefreshing = false;
                }, 
                    () =>
                {
                    m_IsRemainingTimeRefreshing = false;
                });
                break;
            }
        }
    }

    private void UpdateInterval()
    {
        // Collects every id the server lists and creates a child object named after the id, with a
        // generator, for each id that has none yet.
        HashSet<int> eventIdAll = new HashSet<int>();
        for (int i = 0; i < m_ServerModel.Count; i++)
        {
            UserHideSeekEventModel model = m_ServerModel[i];
            eventIdAll.Add(model.eventId);
            if (!m_BoxList.ContainsKey(model.eventId))
            {
                GameObject boxObject = new GameObject();
                Transform boxTrans = boxObject.transform;
                boxTrans.parent = HideSeekBox.transform;
                boxTrans.localPosition = UnityEngine.Vector3.zero;
                boxTrans.localScale = UnityEngine.Vector3.one;
                boxTrans.name = new StringBuilder().Append(model.eventId).ToString();
                HideSeekEventGenerator boxManager = boxObject.AddComponent<HideSeekEventGenerator>();
                boxManager.SetParam(model, OnSeek);
                m_BoxList.Add(model.eventId, boxManager);
            }
        }

        // Iterates over a copy of the keys because entries are removed inside the loop.
        List<int> iterator = new List<int>(m_BoxList.Keys);
        for (int i = 0; i < iterator.Count; i++)
        {
            HideSeekEventGenerator boxManager = m_BoxList[iterator[i]];
            if (!eventIdAll.Contains(boxManager.EventId))
            {
                boxManager.RequestDestroy(() =>
                    {
                        Debug.Log("@@@ Destory done.");
                    });
                // The entry is removed at once rather than in the destroy callback, so an id that
                // reappears in a later pass gets a new generator.
                m_BoxList.Remove(boxManager.EventId);
            }
        }
    }
}
