/*
 * One travelNya character as sent by the server: ids, remaining time, nice state and count, a
 * colour code, outfit object ids, a comment, and an optional island summary and presents. Several
 * getters rename their fields: islandID returns the userId field, leaveTime the remaining time and
 * goodCount the nice count. The colour and outfit getters convert the stored codes into a Unity
 * Color and ItemList values on every read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarivan.Models
{
    public class UserTravelerCharacterModel {

        [SerializableField("id", "トラベニャーID")]
        protected int m_id;

        [SerializableField("userId", "ユーザーID")]
        protected int m_userId;

        [SerializableField("remainingTime", "トラベニャーが帰ってくるまでの残り時間 ")]
        protected double m_remainingTime;

        [SerializableField("canNice", "すてきニャできるかどうか"), Optional]
        protected bool m_canNice;

        [SerializableField("niceCount", "ステキにゃの数 ")]
        protected int m_niceCount;

        [SerializableField("travelNyaColorCode", "トラベニャーの色CODE")]
        protected string m_travelNyaColorCode;

        [SerializableField("headId", "ようふく頭のobjectId")]
        protected int m_headId;

        [SerializableField("bodyId", "ようふく体のobjectId")]
        protected int m_bodyId;

        [SerializableField("comment", "トラベニャーの会話文")]
        protected string m_comment;

        [SerializableField("island", "島最小情報"), Optional]
        protected IslandMin m_island;

        [SerializableField("presents", "持っているプレゼント"), Optional]
        protected List<ItemRewardModel> m_presents;

        public UserTravelerCharacterModel()
        {

        }

        public int id
        {
            get
            {
                return m_id;
            }
        }

        public int islandID
        {
            get
            {
                return m_userId;
            }
        }
        
        public double leaveTime
        {
            get
            {
                return m_remainingTime;
            }
        }

        public bool canNice
        {
            get
            {
                return m_canNice;
            }
        }

        public int goodCount
        {
            get
            {
                return m_niceCount;
            }
        }
        
        //送信時はカラーコードでやり取りしています。
        public Color bodyColor
	    {
	        get
	        {
	            Color ret;
	            // The code is stored without "#", so the prefix is added before parsing; "FF8000"
	            // becomes "#FF8000", which gives r 1, g 128/255 and b 0.
	            if(!ColorUtility.TryParseHtmlString("#" + m_travelNyaColorCode, out ret))
	            {
	                // A code that fails to parse falls back to RGB 255, 254, 169.
	                ret = new Color(1f, 254f / 255f, 169f / 255f);
	            }
	            // Alpha is forced to 1, so any alpha part in the code is ignored.
	            ret.a = 1.0f;
	            return ret;
	        }
        }

	    public ItemList head
	    {
	        get
	        {
	            // -1 stands for no outfit piece, here and in body; both getters also return NONE
	            // when there is no GameController instance.
	            if(GameController.sInstance == null || m_headId == -1) return ItemList.NONE;
	            return GameController.sInstance.objectsItemList[m_headId];
	        }
	    }

	    public ItemList body
	    {
	        get
	        {
	            if(GameController.sInstance == null || m_bodyId == -1) return ItemList.NONE;
	            return GameController.sInstance.objectsItemList[m_bodyId];
	        }
	    }

        public string comment
        {
            get
            {
                return m_comment;
            }
        }

        public IslandMin island
        {
            get
            {
                return m_island;
            }
        }

        public List<ItemRewardModel> presents
        {
            get
            {
                return m_presents;
            }
        }
    }
}
