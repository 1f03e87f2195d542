/*
 * Base for timed objects shown through GrowMeter's m_growObject field. GrowMeter hides the meter
 * once IsFinished is true, shows GetRestTime as the remaining seconds and derives progress as
 * (GetGrowTime - GetRestTime) / GetGrowTime, while the virtual members supply a default image,
 * atlas, ruby text and ruby type.
 */
using UnityEngine;

public abstract class GrowMeterObjBase : MonoBehaviour
{
    public abstract bool IsFinished();
    public abstract long GetRestTime();
    public abstract long GetGrowTime();

    public virtual string GetImageName()
    {
        return "kanban";
    }

    public virtual exAtlas GetImageAtlas()
    {
        return null;
    }

    public virtual string GetUseRubyText()
    {
        return "USE_RUBY_TEXT_3";
    }

    public virtual UseRubyType GetUseRubyType()
    {
        return UseRubyType.skiptime_extendfield;
    }

    public virtual void OnDisp(bool isDisp)
    {
    }

    public virtual void OnUseRuby()
    {
    }
}
