using System;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicAtlas
{
    /// <summary>
    /// Queues texture loads and serves a few each frame: the smallest PRIORITY value first and, within one priority,
    /// in the order asked. All requests for one name share a single load.
    /// </summary>
    public class ResourceLoader
    {
        public enum PRIORITY
        {
            IMMEDIATE,
            HIGH,
            MIDDLE,
            LOW,
        }

        /// <summary>
        /// One texture load. Its count is the number of sprites using it; pack and rect say where it was blitted.
        /// </summary>
        public class Request : ReferenceCountingAsset
        {
            public string name;

            public int width;

            public int height;

            public PRIORITY priority;

            public bool isDone;

            public bool failed;

            public TexturePack pack;

            public Rect rect;

            public Texture2D texture
            {
                get { return Resource as Texture2D; }
            }
        }

        public const int MAX_LOAD_AT_ONEFRAME = 4;

        /// <summary>
        /// Called with each request as it finishes loading, failed or not.
        /// </summary>
        public Action<Request> onLoaded;

        private Dictionary<string, Request> m_Requests = new Dictionary<string, Request>();

        private List<Request> m_Queue = new List<Request>();

        public int QueueCount
        {
            get { return m_Queue.Count; }
        }

        public Request Find(string name)
        {
            Request request;
            m_Requests.TryGetValue(name, out request);
            return request;
        }

        /// <summary>
        /// Joins the load of name, raising it to priority if that is sooner. A load that finished under an older
        /// version than the one asked is queued again.
        /// </summary>
        public Request Load(string name, int version, int width, int height, PRIORITY priority)
        {
            Request request = Find(name);
            if (request == null)
            {
                request = new Request { name = name, width = width, height = height, priority = priority };
                request.Version = version;
                m_Requests.Add(name, request);
                m_Queue.Add(request);
            }
            else if (request.isDone && request.Version < version)
            {
                request.Version = version;
                request.priority = priority;
                request.isDone = false;
                request.failed = false;
                m_Queue.Add(request);
            }
            else if (!request.isDone && priority < request.priority)
            {
                request.priority = priority;
            }
            return request;
        }

        public void SetPriority(Request request, PRIORITY priority)
        {
            request.priority = priority;
        }

        /// <summary>
        /// Forgets a request: it leaves the queue if still waiting and is no longer shared.
        /// </summary>
        public void Unload(Request request)
        {
            m_Queue.Remove(request);
            m_Requests.Remove(request.name);
            request.Unload();
        }

        /// <summary>
        /// Serves up to MAX_LOAD_AT_ONEFRAME waiting requests. Missing art comes back as a blank texture of the size
        /// asked; with no size known the load fails.
        /// </summary>
        public void Update()
        {
            for (int n = 0; n < MAX_LOAD_AT_ONEFRAME && m_Queue.Count > 0; n++)
            {
                Request request = m_Queue[0];
                foreach (Request r in m_Queue)
                {
                    if (r.priority < request.priority)
                    {
                        request = r;
                    }
                }
                m_Queue.Remove(request);

                Texture2D texture = Resources.Load(request.name) as Texture2D;
                if (texture == null && request.width > 0 && request.height > 0)
                {
                    texture = new Texture2D(request.width, request.height, TextureFormat.ARGB32, false);
                }
                request.SetResource(texture);
                request.failed = (texture == null);
                request.isDone = true;
                if (onLoaded != null)
                {
                    onLoaded(request);
                }
            }
        }
    }
}
