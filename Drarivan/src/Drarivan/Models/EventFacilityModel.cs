/*
 * Holds one event facility read from JSON through its SerializableField keys. It also turns the
 * raw item and point ids into ItemList values through GameController.sInstance.objectsItemList. No
 * member here writes the fields; the getters only expose them. While GameController.sInstance is
 * null, item and point give ItemList.NONE, and param and pointParam pass those results on to
 * GameController.GetItemParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

namespace Drarivan.Models
{
    /// <summary>
    /// Event facility
    /// </summary>
    public class EventFacilityModel
    {
        [SerializableField("id", "イベント加工施設ID")]
        protected int m_id;

        [SerializableField("itemId", "アイテムID")]
        protected int m_itemId;

        [SerializableField("buttonName", "ボタンのファイル名")]
        protected string m_buttonName;

        [SerializableField("buttonScale", "ボタンの大きさ")]
        protected Vector2 m_buttonScale;

        [SerializableField("pointId", "ポイントID")]
        protected int m_pointId;

        [SerializableField("remainingTime", "残り時間")]
        protected long m_remainingTime;

        public EventFacilityModel() { }

        public int id { get { return m_id; } }

        public int itemId { get { return m_itemId; } }

        /// <summary>
        /// Maps the server item id to ItemList; NONE when GameController is absent.
        /// </summary>
        public ItemList item { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

        /// <summary>
        /// Built on item, so with no GameController this asks GetItemParam for the parameters of
        /// NONE.
        /// </summary>
        public ItemListParam.InnerClass param { get { return GameController.GetItemParam(item); } }

        public string buttonName { get { return m_buttonName; } }

        public Vector2 buttonScale { get { return m_buttonScale; } }

        public int pointId { get { return m_pointId; } }

        /// <summary>
        /// Same lookup as item, applied to the point id.
        /// </summary>
        public ItemList point { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_pointId] : ItemList.NONE; } }

        /// <summary>
        /// Same pattern as param, built on point instead of item.
        /// </summary>
        public ItemListParam.InnerClass pointParam { get { return GameController.GetItemParam(point); } }

        public long remainingTime { get { return m_remainingTime; } }
    }
}
