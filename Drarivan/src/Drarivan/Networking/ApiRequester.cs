using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Drarivan.Networking
{
	/// <summary>
	/// Sends an Api as a form POST to its URL and hands the reply, read by JSONSerializer as T, to
	/// the callback with an Error. Fields go as text: strings as they are, enums by name, anything
	/// else as JSON. Cookie and headers are the ones of the /ajax calls.
	/// </summary>
	public class ApiRequester : SingletonBehaviour<ApiRequester>, IApiRequester
	{
		/// <summary>
		/// A reply that is an error, {"error":{"type":...,"message":...}}.
		/// </summary>
		private class ErrorReply
		{
			public Error error;
		}

		private int m_working;

		public bool isWorking { get { return m_working > 0; } }

		public YieldInstruction Request<T>(Api api, Action<Error, T> callback)
		{
			return Request<T>(api, (Error e, T res, Dictionary<string, string> headers) => callback(e, res));
		}

		public YieldInstruction Request<T>(Api api, Action<Error, T, Dictionary<string, string>> callback)
		{
			return StartCoroutine(_Request<T>(api, callback));
		}

		private IEnumerator _Request<T>(Api api, Action<Error, T, Dictionary<string, string>> callback)
		{
			WWWForm form = new WWWForm();
			foreach (DictionaryEntry param in api.GetPostParams())
			{
				form.AddField((string)param.Key, ToFormValue(param.Value));
			}

			Dictionary<string, string> header = new Dictionary<string, string>();
			header.Add("Cookie", CookieManager.GetCookie());
			header.Add("Accept-Language", "ja");
			header.Add("X-Apv", NetworkNative.getApv());
			header.Add("X-Market", Native.GetMarketId().ToString());

			Api.Add(api);
			++m_working;
			WWW www = new WWW(api.GetURL(), form.data, header);
			while (!www.isDone)
			{
				yield return null;
			}
			--m_working;
			Api.Remove(api);

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("[api] " + api.GetURL() + " " + www.error);
				callback(new Error(ErrorType.NON_CRITICAL, www.error, true), default(T), www.responseHeaders);
				yield break;
			}

			if (www.responseHeaders.ContainsKey("SET-COOKIE") && CookieManager.IsValidCookie(www.responseHeaders["SET-COOKIE"]))
			{
				CookieManager.SetCookie(www.responseHeaders["SET-COOKIE"]);
			}

			string responseText = www.text == null ? string.Empty : www.text.Trim();
			if (responseText.StartsWith("{"))
			{
				ErrorReply reply = JSONSerializer.Deserialize<ErrorReply>(responseText);
				if (reply != null && reply.error != null)
				{
					// A reply that names no type still is an error.
					Error error = reply.error.hasError ? reply.error : new Error(ErrorType.UNKNOWN, reply.error.message, false);
					callback(error, default(T), www.responseHeaders);
					yield break;
				}
			}

			T response;
			try
			{
				response = responseText.Length == 0 ? Activator.CreateInstance<T>() : (T)Call("TryDeserialize", typeof(T), responseText);
			}
			catch (Exception e)
			{
				Debug.LogError("[api] " + api.GetURL() + " " + e.Message + Environment.NewLine + responseText);
				callback(new Error(ErrorType.CRITICAL, ClientErrorCode.FAILED_TO_DESERIALIZE_API_RESPONSE.ToString(), false), default(T), www.responseHeaders);
				yield break;
			}
			callback(Error.None, response, www.responseHeaders);
		}

		private static string ToFormValue(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is string || value is Enum)
			{
				return value.ToString();
			}
			return (string)Call("Serialize", value.GetType(), value);
		}

		/// <summary>
		/// JSONSerializer's generic method for a type known only at run time.
		/// </summary>
		private static object Call(string method, Type type, object arg)
		{
			try
			{
				return typeof(JSONSerializer).GetMethod(method).MakeGenericMethod(type).Invoke(null, new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}
}
