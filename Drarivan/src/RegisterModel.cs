/*
 * Adds a result string, a userId and the isRecommendedAdvancedUser flag.
 */
using System;
using Drarivan;

[Serializable]
public class RegisterModel : BaseModel<RegisterModel>
{
	public string result;

	public int userId;

	public bool isRecommendedAdvancedUser;

	public RegisterModel()
	{
	}
}
