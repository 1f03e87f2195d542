using System;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicAtlas
{
    /// <summary>
    /// Loads the textures of dynamic sprites into the atlas pages and tells each sprite when its texture is there.
    /// A sprite asks with LoadDynamicSprite, polls IsLoadComplete, and NotifyBlitComplete hands it the page and the
    /// place of its texture once it has been blitted.
    /// </summary>
    public class DynamicSpriteManager
    {
        private class Entry
        {
            public ResourceLoader.Request request;

            public Action<Texture2D, Rect> onBlit;
        }

        private static ResourceLoader m_Loader;

        private static Dictionary<string, int> m_VersionDic = new Dictionary<string, int>();

        private static Dictionary<Component, Entry> m_Sprites = new Dictionary<Component, Entry>();

        public static ResourceLoader Loader
        {
            get
            {
                if (m_Loader == null)
                {
                    m_Loader = new ResourceLoader();
                    m_Loader.onLoaded = Blit;
                    DynamicAtlasManager.Create();
                }
                return m_Loader;
            }
        }

        /// <summary>
        /// The versions of the downloadable textures, by name; a texture loaded under an older one is loaded again.
        /// </summary>
        public static void SetVersionDic(Dictionary<string, int> versionDic)
        {
            m_VersionDic = versionDic ?? new Dictionary<string, int>();
        }

        /// <summary>
        /// Starts loading textureName (w x h pixels) for the sprite, dropping what it loaded before. onBlit is how
        /// NotifyBlitComplete tells the sprite its page texture and its place on it in pixels.
        /// </summary>
        public static void LoadDynamicSprite(Component sprite, string textureName, int width, int height, ResourceLoader.PRIORITY priority, Action<Texture2D, Rect> onBlit)
        {
            int version;
            m_VersionDic.TryGetValue(textureName, out version);
            ResourceLoader.Request request = Loader.Load(textureName, version, width, height, priority);
            request.AddRef();
            CancelLoad(sprite);
            m_Sprites[sprite] = new Entry { request = request, onBlit = onBlit };
        }

        public static void SetPriority(Component sprite, ResourceLoader.PRIORITY priority)
        {
            Entry entry;
            if (m_Sprites.TryGetValue(sprite, out entry) && !entry.request.isDone)
            {
                Loader.SetPriority(entry.request, priority);
            }
        }

        /// <summary>
        /// True once the sprite's load has finished, failed included; false while it waits or when it asked for none.
        /// </summary>
        public static bool IsLoadComplete(Component sprite, out bool failed)
        {
            Entry entry;
            failed = false;
            if (!m_Sprites.TryGetValue(sprite, out entry) || !entry.request.isDone)
            {
                return false;
            }
            failed = entry.request.failed;
            return true;
        }

        /// <summary>
        /// Drops the sprite's load; a texture no sprite uses any more leaves the queue or its page.
        /// </summary>
        public static void CancelLoad(Component sprite)
        {
            Entry entry;
            if (!m_Sprites.TryGetValue(sprite, out entry))
            {
                return;
            }
            m_Sprites.Remove(sprite);
            entry.request.Release();
            if (entry.request.IsZeroRefCount())
            {
                if (entry.request.pack != null)
                {
                    DynamicAtlasManager.Remove(entry.request.pack, entry.request.name);
                    entry.request.pack = null;
                }
                Loader.Unload(entry.request);
            }
        }

        /// <summary>
        /// When textureName (by default the sprite's own texture) is on an atlas page, tells the sprite where and
        /// returns true; false while it is not blitted yet.
        /// </summary>
        public static bool NotifyBlitComplete(Component sprite, string textureName = null)
        {
            Entry entry;
            m_Sprites.TryGetValue(sprite, out entry);
            ResourceLoader.Request request = (entry != null && (textureName == null || textureName == entry.request.name))
                ? entry.request : (textureName == null ? null : Loader.Find(textureName));
            if (request == null || request.pack == null)
            {
                return false;
            }
            if (entry != null && entry.onBlit != null)
            {
                entry.onBlit(request.pack.texture, request.rect);
            }
            return true;
        }

        /// <summary>
        /// Places a loaded texture on a page. One that fits on no page counts as failed.
        /// </summary>
        private static void Blit(ResourceLoader.Request request)
        {
            if (request.pack != null)
            {
                DynamicAtlasManager.Remove(request.pack, request.name);
                request.pack = null;
            }
            if (request.failed)
            {
                return;
            }
            request.pack = DynamicAtlasManager.Pack(request.name, request.texture.width, request.texture.height, out request.rect);
            request.failed = (request.pack == null);
        }
    }
}
