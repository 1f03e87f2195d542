/*
 * Mission progress carried as id, type and count. The second constructor builds it from a
 * MissionModel and maps the mission's category onto MissionCategory by name.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis.Responses
{
	/// <summary>
	/// ミッション情報
	/// </summary>
	public class MissionProgressModel
	{
		[SerializableField("id")]
		protected int m_id;
		[SerializableField("type")]
		protected MissionCategory m_category;
		[SerializableField("count")]
		protected long m_progressCount;

		public MissionProgressModel() { }

		public MissionProgressModel(global::MissionModel model)
		{
			m_id = model.mid;

			// An EVENT mission that is flagged social is sent as SOCIAL. Every other category
			// keeps its own name, so a non-social EVENT stays EVENT.
			var type = model.category == global::MissionModel.Category.EVENT && model.isSocial ? MissionCategory.SOCIAL.ToString() : model.category.ToString();

			try
			{
				// Enum.Parse matches the name with case sensitivity. A name with no
				// MissionCategory member throws, and the category falls back to NONE.
				var category = (MissionCategory)System.Enum.Parse(typeof(MissionCategory), type);
				m_category = category;
			}
			catch (System.Exception)
			{
				m_category = MissionCategory.NONE;
			}

			m_progressCount = model.count;
		}

		public int id { get { return m_id; } }

		public MissionCategory category { get { return m_category; } }

		public long progressCount { get { return m_progressCount; } }
	}
}
