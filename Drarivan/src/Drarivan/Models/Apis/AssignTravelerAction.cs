/*
 * Request to the /user-travel-nya-port/assign entry point that posts a single actionType field and
 * uses Null as its response type.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// たびとにしてほしいことを決める
	/// </summary>
	[EntryPoint("/user-travel-nya-port/assign")]
	public class AssignTravelerAction : Api<Null>
	{
		[PostParam("actionType")]
		protected UserTravelerActionTypeModel m_actionType;

		/// <summary>
		/// Leaves the action type at the enum's default value.
		/// </summary>
		public AssignTravelerAction() { }

		public AssignTravelerAction(UserTravelerActionTypeModel actionType)
		{
			m_actionType = actionType;
		}
	}
}
