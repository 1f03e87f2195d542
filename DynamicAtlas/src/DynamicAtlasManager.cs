using System.Collections.Generic;
using UnityEngine;

namespace DynamicAtlas
{
    /// <summary>
    /// Keeps the atlas pages and, as a component, runs the texture loads once a frame. With IsCompressAtlas set, new
    /// textures go to 16-bit pages (TexturePackChild) to save memory; pages of the other kind are left to empty out.
    /// </summary>
    public class DynamicAtlasManager : MonoBehaviour
    {
        public static bool IsCompressAtlas = false;

        private static DynamicAtlasManager sInstance;

        private static List<TexturePack> m_Packs = new List<TexturePack>();

        public static List<TexturePack> Packs
        {
            get { return m_Packs; }
        }

        /// <summary>
        /// Makes sure one manager object is running to drive the loads.
        /// </summary>
        public static void Create()
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("DynamicAtlasManager");
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<DynamicAtlasManager>();
            }
        }

        /// <summary>
        /// Puts a w x h texture on the first page of the current kind with room, opening a new page when none has.
        /// Null when it is larger than a whole page.
        /// </summary>
        public static TexturePack Pack(string name, int w, int h, out Rect rect)
        {
            foreach (TexturePack pack in m_Packs)
            {
                if ((pack is TexturePackChild) == IsCompressAtlas && pack.Pack(name, w, h, out rect))
                {
                    return pack;
                }
            }

            TexturePack page = IsCompressAtlas ? new TexturePackChild() : new TexturePack();
            if (!page.Pack(name, w, h, out rect))
            {
                return null;
            }
            page.texture = new Texture2D(page.width, page.height, IsCompressAtlas ? TextureFormat.RGBA4444 : TextureFormat.ARGB32, false);
            m_Packs.Add(page);
            return page;
        }

        /// <summary>
        /// Takes a texture off its page and drops the page once nothing is left on it.
        /// </summary>
        public static void Remove(TexturePack pack, string name)
        {
            pack.Remove(name);
            if (pack.Count == 0 && m_Packs.Remove(pack))
            {
                Destroy(pack.texture);
            }
        }

        void Update()
        {
            DynamicSpriteManager.Loader.Update();
        }
    }
}
