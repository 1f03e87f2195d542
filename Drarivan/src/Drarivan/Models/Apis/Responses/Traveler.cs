/*
 * Traveler data reply: the colors, and the book items, which are marked Optional.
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
	/// 旅人データ
	/// </summary>
	public class Traveler
	{
		/// <summary>
		/// Both lists start empty, so the getters return a list even before deserialization fills
		/// them.
		/// </summary>
		[SerializableField("colors")]
		protected List<TravelerColorModel> m_colors = new List<TravelerColorModel>();

		[Optional]
		[SerializableField("bookItems")]
		protected List<TravelerBookItemModel> m_bookItems = new List<TravelerBookItemModel>();

		public Traveler() { }

		public List<TravelerColorModel> colors { get { return m_colors; } }

		public List<TravelerBookItemModel> bookItems { get { return m_bookItems; } }
	}
}
