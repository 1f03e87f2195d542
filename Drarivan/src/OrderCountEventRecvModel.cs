/*
 * Holds CountedEventRecvModel entries, each an event id with a count of presents already received.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class OrderCountEventRecvModel : BaseModel<OrderCountEventRecvModel>
{
	/// <summary>
	/// Starts as an empty list rather than null.
	/// </summary>
	public List<CountedEventRecvModel> countedEventList = new List<CountedEventRecvModel>();

	public OrderCountEventRecvModel()
	{
	}

	public class CountedEventRecvModel
	{
		public string eid;

		public int alreadyGotPresentNum;

		public CountedEventRecvModel()
		{
		}

		/// <summary>
		/// Calling with no arguments selects the parameterless constructor, not this one.
		/// </summary>
		public CountedEventRecvModel(string eid = "", int alreadyGotPresentNum = 0)
		{
			this.eid = eid;
			this.alreadyGotPresentNum = alreadyGotPresentNum;
		}
	}
}
