/*
 * Api request for the seek button: it posts the id of the chosen hide-and-seek object and the
 * island id, and the reply is read as HideSeekEventSeekModel.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// かくれんぼするボタン押下
    /// </summary>
    [EntryPoint("/user-hide-seek/seek")]
    public class HideSeekEventSeek : Api<HideSeekEventSeekModel>
    {
        [PostParam("hideSeekObjectId", "かくれんぼobjectID")]
        protected int m_hideSeekObjectId;
        [PostParam("islandId", "島ID")]
        protected int m_islandId;
		
        /// <summary>
        /// The parameterless constructor leaves both ids at 0.
        /// </summary>
        public HideSeekEventSeek() { }

        public HideSeekEventSeek(UserHideSeekEventObjectModel hideSeekObject, int islandId)
        {
            // Only the id of the object is sent, and hideSeekObject must not be null.
            m_hideSeekObjectId = hideSeekObject.id;
            m_islandId = islandId;
        }
    }
}
