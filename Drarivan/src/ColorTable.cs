/*
 * Holds shared static colors for text, sprites and money or experience figures, with nested groups
 * for the order line and shop order screens.
 */
using UnityEngine;

public static class ColorTable
{
    /// <summary>
    /// Color32 channels are bytes from 0 to 255 and are turned into the float Color on assignment.
    /// </summary>
    public static Color TEXT_BLACK = new Color32(68, 0, 0, 255);
    public static Color TEXT_RED = new Color32(250, 76, 101, 255);
    public static Color SPRITE_GRAY = new Color32(204, 204, 204, 255);
    /// <summary>
    /// These fields are mutable statics, so a change made at run time affects every reader.
    /// </summary>
    public static Color NORMAL_MONEY = new Color(0.596f, 0.525f, 0.443f);
    public static Color NORMAL_EXP = new Color(0.596f, 0.525f, 0.443f);
    public static Color INCREASE_MONEY = new Color(1f, 0.267f, 0.447f);

    /// <summary>
    /// The normal and increase values here match the top-level money and exp colors but are
    /// separate fields.
    /// </summary>
    public static class ORDERLINE
    {
        public static Color NORMAL_MONEY = new Color(0.596f, 0.525f, 0.443f);
        public static Color NORMAL_EXP = new Color(0.596f, 0.525f, 0.443f);
        public static Color INCREASE_MONEY = new Color(1f, 0.267f, 0.447f);
        public static Color INCREASE_EXP = new Color(1f, 0.267f, 0.447f);
        public static Color BONUS_MONEY = new Color32(255, 150, 0, 255);
    }

    public static class SHOPORDER
    {
        public static Color NORMAL_EXP = Color.black;
        public static Color INCREASE_EXP = new Color(1f, 0.267f, 0.447f);
    }
}
