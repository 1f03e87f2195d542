/*
 * Holds a list of RecvDetailModel entries, each with an event id, a new-present count and an
 * achieved flag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemGetCountEventRecvModel : BaseModel<ItemGetCountEventRecvModel>
{
	/// <summary>
	/// Starts as an empty list rather than null.
	/// </summary>
	public List<RecvDetailModel> recevedList = new List<RecvDetailModel>();

	public ItemGetCountEventRecvModel()
	{
	}

	public class RecvDetailModel
	{
		public string eventId;

		public int newPresentCount;

		public bool hasAchieved;

		public RecvDetailModel()
		{
		}

		/// <summary>
		/// Every parameter has a default, but new RecvDetailModel() with no arguments picks the
		/// parameterless constructor above.
		/// </summary>
		public RecvDetailModel(string eventId = "", int newPresentCount = 0, bool hasAchieved = false)
		{
			this.eventId = eventId;
			this.newPresentCount = newPresentCount;
			this.hasAchieved = hasAchieved;
		}
	}
}
