/*
 * Sends an Api request and returns a Unity YieldInstruction; the callback gets an Error and a T.
 */
using System;
using UnityEngine;

namespace Drarivan.Networking
{
	public interface IApiRequester
	{
		YieldInstruction Request<T>(Api api, Action<Error, T> callback);

		bool isWorking { get; }
	}
}
