using System;
using System.Collections.Generic;

/// <summary>
/// Order counts per order-count event not yet sent to the server; eid is the event id and c the count.
/// </summary>
[Serializable]
public class OrderCountEventModel
{
	[Serializable]
	public class OrderCountEventSave
	{
		public int eid;

		public int c;
	}

	public List<OrderCountEventModel.OrderCountEventSave> OrderCountEventList = new List<OrderCountEventModel.OrderCountEventSave>();
}
