/*
 * Present record whose count and createdAt are kept as strings.
 */
using System;

[Serializable]
public class PresentDetailModel
{
	public long id;

	public string text;

	public string type;

	public string nm;

	public string count;

	public string createdAt;

	public PresentDetailModel()
	{
	}
}
