/*
 * Serializable record holding a typeId, an on flag and a limit.
 */
using System;

[Serializable]
public class FireworksInfoModel
{
	public int typeId;

	public bool on;

	public int limit;

	public FireworksInfoModel()
	{
	}
}
