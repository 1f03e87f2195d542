/*
 * Serializable save shape for per-event item counts: a list of entries, each pairing an event id
 * eid with a count c.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemGetCountEventSaveModel
{
	[Serializable]
	public class ItemGetCountEventSave
	{
		public int eid;

		public int c;
	}

	public List<ItemGetCountEventSaveModel.ItemGetCountEventSave> ItemGetCountEventList = new List<ItemGetCountEventSaveModel.ItemGetCountEventSave>();
}
