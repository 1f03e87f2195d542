using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// 引退する(返す)
	/// </summary>
	[EntryPoint("/user-travel-nya/back")]
	public class ReturnTraveler : Api<UserTravelerModel> { }
}
