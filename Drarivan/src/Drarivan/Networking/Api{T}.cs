/*
 * Typed request base that fills in Api's abstract members. The URL comes from EntryPointAttribute
 * and the host choice. Post parameters are read and written by reflection over PostParam fields.
 * Every Request overload funnels into ApiRequester.Instance.Request<T>, and RequestWithRetry wraps
 * that same call in ApiRequestRetryer<T>.
 */
using System;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nyanko.Utilities;

namespace Drarivan.Networking
{
	public abstract class Api<T> : Api
	{
		protected Api () : base ()
		{
		}

        protected static Logger logger = new Logger("api");
		
		/// <summary>
		/// Reuses another request's token so that both send the same rcToken; a null api keeps the
		/// generated token, and this is returned for chaining.
		/// </summary>
		public Api<T> InheritTokenFrom (Api api)
		{
			if (api != null) {
				m_token = api.token;
			}
			return this;
		}
		
		public static Type GetResponseType ()
		{
			return typeof(T);
		}

		public override string GetPartialURL ()
		{
			// The concrete request class supplies the path, and the region key below, through its
			// EntryPointAttribute.
			var attr = GetType ().GetAttribute<EntryPointAttribute> ();
			return attr.prefixedPartialUrl;
		}

		public override string GetRegionApiKey ()
		{
			var attr = GetType ().GetAttribute<EntryPointAttribute> ();
			return attr.regeionApiKey;
		}

		public override string GetApiHost ()
		{
			// A DebugEntryPointAttribute sends the request to toolHost only when it sits on the
			// concrete class itself, since inherited attributes are not searched.
			return GetType ().GetCustomAttributes (typeof(DebugEntryPointAttribute), false).Length > 0 
				? Credentials.Instance.toolHost 
				: Credentials.Instance.apiHost;
		}

		public override string GetURL ()
		{
			// Joined as scheme + "://" + host + partial URL, so the partial URL must supply any
			// leading slash.
			return new StringBuilder ().Append (Credentials.Instance.scheme).Append ("://").Append (GetApiHost ()).Append (GetPartialURL ()).ToString ();
		}

		public override void SetPostParams (Dictionary<String, String> table)
		{
			EachPostParams ((PostParamAttribute attr, FieldInfo f) => {
				// table must hold every PostParam name, because the dictionary indexer throws
				// KeyNotFoundException on a missing one; each string is converted to its field's
				// type.
				f.SetValue (this, Convert.ChangeType (table [attr.name], f.FieldType));
			});
		}

		public override bool HasPostParams ()
		{
			int cnt = 0;
			EachPostParams ((PostParamAttribute x, FieldInfo y) => {
				++cnt;
			});
			return cnt > 0;
		}

		public override Hashtable GetPostParams ()
		{
			Hashtable ret = new Hashtable ();

			EachPostParams ((PostParamAttribute attr, FieldInfo f) => {
				ret [attr.name] = f.GetValue (this);
			});

			return ret;
		}

		private void EachPostParams (Action<PostParamAttribute, FieldInfo> callback)
		{
			// Protected fields from base classes, such as m_token, are returned; private fields
			// declared in base classes are not.
			var fields = GetType ().GetFields (BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);

			foreach (FieldInfo info in fields) {
				var attr = info.GetAttribute<PostParamAttribute> ();
				if (attr != null) {
					callback (attr, info);
				}
			}
		}

		public override YieldInstruction Request (Action<Error, object> callback)
		{
			return Request ((Error e, T res, Dictionary<string, string> headers) => {
				// This wrapper and the two-argument overload drop the response headers.
				callback (e, res);
			});
		}

		public YieldInstruction Request (Action<Error, T> callback)
		{
			return Request ((Error e, T res, Dictionary<string, string> headers) => {
				callback (e, res);
			});
		}

		public YieldInstruction Request (Action<Error, T, Dictionary<string, string>> callback)
		{
			return ApiRequester.Instance.Request<T> (this, (Error error, T response, Dictionary<string, string> headers) => {
				callback.SafeInvoke (error, response, headers);
			});
		}

		/// <summary>
		/// Sends through ApiRequestRetryer: WWW errors are sent again up to retry attempts in all.
		/// </summary>
		public ApiRequestRetryer<T> RequestWithRetry (Action<Error, T> callback, int retry, int delay, int delayMax)
		{
			return new ApiRequestRetryer<T> (this, (Error e, T res, Dictionary<string, string> headers) => {
				callback (e, res);
			}, retry, delay, delayMax);
		}

		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder ();

			builder.Append (GetURL ());
			builder.Append ("{");

			Hashtable table = GetPostParams ();
			foreach (var key in table.Keys) {
				// Output looks like URL{name = value, name = value, } with a trailing separator,
				// in Hashtable key order.
				builder.AppendFormat ("{0} = {1}, ", key, JSONSerializer.Serialize (table [key]));
			}

			builder.Append ("}");

			return builder.ToString ();
		}
	}
}
