/*
 * Read-only view of the hosts and the encryption switch that Credentials implements.
 */
using System;
using UnityEngine;

namespace Drarivan.Networking
{
	public interface ICredentials
	{
		string apiHost { get; }
		string assetHost { get; }
		bool dontEncrypt { get;}
	}
}
