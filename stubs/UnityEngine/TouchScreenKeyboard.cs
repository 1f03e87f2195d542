// Stand-in for the Unity engine: the device's on-screen keyboard (none here: it closes at once with the text the host typed, else unchanged).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text) { this.text = text; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            var keyboard = new TouchScreenKeyboard(s_Typed ?? text);
            s_Typed = null;
            return keyboard;
        }

        internal static string s_Typed;
        public string text { get; set; }
        public bool done { get { return true; } }
        public bool active { get { return false; } }
    }
}
