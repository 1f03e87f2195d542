/*
 * Request model for a debug API that carries four int ids, each tagged with a PostParam name; its
 * properties are plain field accessors.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/debug-command/receive-travel-nya")]
    public class ReceiveTraveler : Api<int>
    {
        /// <summary>
        /// All four ids start at -1 rather than 0, so any id left unset keeps the value -1.
        /// </summary>
        [PostParam("headId", "頭かざり")]
        protected int m_headId = -1;

        [PostParam("bodyId", "体かざり")]
        protected int m_bodyId = -1;

        [PostParam("colorId", "色ID")]
        protected int m_colorId = -1;

        [PostParam("timeId", "時間ID")]
        protected int m_timeId = -1;

        public int headId { get { return m_headId; } set { m_headId = value; } }

        public int bodyId { get { return m_bodyId; } set { m_bodyId = value; } }

        public int colorId { get { return m_colorId; } set { m_colorId = value; } }

        public int timeId { get { return m_timeId; } set { m_timeId = value; } }
    }
}
