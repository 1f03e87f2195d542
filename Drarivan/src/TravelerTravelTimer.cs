/*
 * Feeds travel timing from a TravelerBasePoint into the growth meter base class, including the
 * image, the ruby text key and the action run when ruby is used.
 */
using UnityEngine;

public class TravelerTravelTimer : GrowMeterObjBase
{
    [SerializeField] private TravelerBasePoint m_parent;
    [SerializeField] private exAtlas m_imageAtlas; //アセットバンドルのatlasを入れる

    public override string GetImageName()
    {
        return "TRAVENYASIGN_base";
    }

    public override exAtlas GetImageAtlas()
    {
        return m_imageAtlas;
    }

    public override string GetUseRubyText()
    {
        return "USE_RUBY_TEXT_15";
    }

    public override UseRubyType GetUseRubyType()
    {
        return UseRubyType.skiptime_traveler;
    }

    public override bool IsFinished()
    {
        // Travel counts as finished once the remaining time reaches zero or goes below it.
        return m_parent.GetTravelDiffTime() <= 0;
    }

    public override long GetRestTime()
    {
        return m_parent.GetTravelDiffTime();
    }

    /// <summary>
    /// Total duration, which the base class can compare with GetRestTime.
    /// </summary>
    public override long GetGrowTime()
    {
        return m_parent.GetTravelTotalTime();
    }

    public override void OnUseRuby()
    {
        m_parent.OnTravelUseRuby();
    }
}
