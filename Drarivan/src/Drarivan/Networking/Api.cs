/*
 * Base of the API request objects. Each instance gets a generated token, which is sent as the
 * "rcToken" post parameter through Api<T>'s reflection, and a waitSignal flag. Subclasses supply
 * the URLs, the parameters and the request itself. A static list of weak references, guarded by a
 * single lock, tracks added requests for Dump without keeping them alive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;

using Drarivan.Models;
using Nyanko.Utilities;

namespace Drarivan.Networking {
	public abstract class Api {
		private static object lockRoot = new object();
		private static List<WeakReference> s_apis = new List<WeakReference>();

		[PostParam ("rcToken")]
		protected string m_token;
		public string token { get { return m_token; } }

		public bool waitSignal { get; private set;}

		public Api() {
			m_token = HashGenerator.defaultGenerator.Generate ();
		}

		~Api() { }

		abstract public string GetPartialURL();
		abstract public string GetRegionApiKey();
		abstract public string GetApiHost();
		abstract public string GetURL();
		abstract public bool HasPostParams();
		abstract public void SetPostParams(Dictionary<string, string> table);
		abstract public Hashtable GetPostParams();
		abstract public UnityEngine.YieldInstruction Request(Action<Error, object> callback);

		public static void Add(Api api) {
			lock (lockRoot) {
				s_apis.Add (new WeakReference (api));
			}
		}

		public static void Remove(Api api) {
			lock (lockRoot) {
				// Rebuilds the list without this api and without every entry whose target has
				// already been collected.
				s_apis = s_apis.Where (x => x.IsAlive && x.Target != api).ToList();
			}
		}

		public static void Dump() {
			Debug.Log ("dump apis");
			lock (lockRoot) {
				foreach (var wr in s_apis.Where(x => x.IsAlive)) {
					Debug.Log (string.Format ("{0}", wr.Target));
				}
			}
		}

		virtual public bool forceAdjustTime {
			get { return false; }
		}

		public void SetWaitSignal(bool wait) {
			this.waitSignal = wait;
		}
	}
}
