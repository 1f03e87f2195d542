using System.Collections.Generic;
using UnityEngine;

namespace DynamicAtlas
{
    /// <summary>
    /// One atlas page. Textures are placed by guillotine packing: each goes into the smallest free rectangle it fits,
    /// and the rest of that rectangle is split into a free strip to its right and one above it. A removed texture gives
    /// its rectangle back; an emptied page starts over whole.
    /// </summary>
    public class TexturePack
    {
        public const int SIZE = 1024;

        /// <summary>
        /// Pixels kept clear around each texture so that filtering does not bleed a neighbour in.
        /// </summary>
        public const int PADDING = 2;

        public int width = SIZE;

        public int height = SIZE;

        public Texture2D texture;

        private List<Rect> m_FreeRects = new List<Rect>();

        private Dictionary<string, Rect> m_Rects = new Dictionary<string, Rect>();

        public TexturePack()
        {
        }

        public int Count
        {
            get { return m_Rects.Count; }
        }

        public bool Contains(string name)
        {
            return m_Rects.ContainsKey(name);
        }

        /// <summary>
        /// Places a w x h texture; rect is its place in pixels. False when no free rectangle of this page can hold it.
        /// </summary>
        public bool Pack(string name, int w, int h, out Rect rect)
        {
            if (m_Rects.TryGetValue(name, out rect))
            {
                return true;
            }
            if (m_Rects.Count == 0)
            {
                m_FreeRects.Clear();
                m_FreeRects.Add(new Rect(0, 0, width, height));
            }

            int pw = w + PADDING, ph = h + PADDING, best = -1;
            for (int i = 0; i < m_FreeRects.Count; i++)
            {
                Rect r = m_FreeRects[i];
                if (pw <= r.width && ph <= r.height && (best < 0 || r.width * r.height < m_FreeRects[best].width * m_FreeRects[best].height))
                {
                    best = i;
                }
            }
            if (best < 0)
            {
                return false;
            }

            Rect free = m_FreeRects[best];
            m_FreeRects.RemoveAt(best);
            if (free.width > pw)
            {
                m_FreeRects.Add(new Rect(free.x + pw, free.y, free.width - pw, ph));
            }
            if (free.height > ph)
            {
                m_FreeRects.Add(new Rect(free.x, free.y + ph, free.width, free.height - ph));
            }
            rect = new Rect(free.x, free.y, w, h);
            m_Rects.Add(name, rect);
            return true;
        }

        public void Remove(string name)
        {
            Rect rect;
            if (m_Rects.TryGetValue(name, out rect))
            {
                m_Rects.Remove(name);
                m_FreeRects.Add(new Rect(rect.x, rect.y, rect.width + PADDING, rect.height + PADDING));
            }
        }
    }
}
