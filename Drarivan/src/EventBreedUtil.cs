/// <summary>
/// Starts the evolution-state refresh for fourteen event utilities in turn. Each call decides for
/// itself whether to send a request, and none reads another's result.
/// </summary>
public static class EventBreedUtil
{
  public static void UpdateEvolvedState()
  {
    RascalEventUtil.UpdateEvolvedState();
    MarmotEventUtil.UpdateEvolvedState();
    BirdAreaEventUtil.UpdateEvolvedState();
    GiraffeEventUtil.UpdateEvolvedState();
    RyugufishEventUtil.UpdateEvolvedState();
    Moon16RabbitEventUtil.UpdateEvolvedState();
    Halloween16TableEventUtil.UpdateEvolvedState();
    NamekoEventUtil.UpdateEvolvedState();
    HotSpring16MonkeyEventUtil.UpdateEvolvedState();
    PenguinEventUtil.UpdateEvolvedState();
    Valentine17EventUtil.UpdateEvolvedState();
    Alpaca17EventUtil.UpdateEvolvedState();
    Rain2FrogEventUtil.UpdateEvolvedState();
    SeaOtterEventUtil.UpdateEvolvedState();
  }
}
