/*
 * Result of accepting presents: accepted ids, per-type counts, error strings, the next presents
 * and a hasNext flag.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class PresentAcceptModel
{
	public List<long> acceptedIds;

	public List<AcceptItemNumModel> typeAcceptedNumMap;

	public List<long> acceptClientIds;

	public List<AcceptItemNumModel> typeAcceptClientNumMap;

	public List<string> errorMap;

	public List<PresentDetailModel> nextPresents;

	public bool hasNext;

	public PresentAcceptModel()
	{
	}
}
