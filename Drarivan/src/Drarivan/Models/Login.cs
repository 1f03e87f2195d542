/*
 * Login result holding one UserModel, on top of BaseModel<Login>.
 */
using Drarivan;

namespace Drarivan.Models
{
	public class Login : BaseModel<Login>
	{
		public UserModel user;

		public Login()
		{
		}
	}
}
