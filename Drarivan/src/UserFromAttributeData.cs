/*
 * Holds three source fields; String joins them as labeled, comma-separated pairs.
 */
using System;

public class UserFromAttributeData
{
	public string fromAffiliate;
	public string fromCode;
	public string fromParam;

	public string String()
	{
		return "fromAffiliate:" + fromAffiliate 
			 + ", fromCode:" + fromCode
			 + ", fromParam:" + fromParam;
	}
}
