using System;

/// <summary>
/// /advanced/checkstatus: whether the advanced account is open, its registered account and the
/// guest user it belongs to (null when none).
/// </summary>
[Serializable]
public class AdvancedModel : BaseModel<AdvancedModel>
{
	public bool isNotOpen;
	public Account account;
	public GuestUser guestUser;

	[Serializable]
	public class Account
	{
		public string email;
		public string password;
		public int secretQuestionType;
		public string secretQuestionAnswer;
	}

	[Serializable]
	public class GuestUser
	{
		public int userId;
		public int userType;
	}
}
