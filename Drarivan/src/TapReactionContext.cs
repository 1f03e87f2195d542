/// <summary>
/// Holds one tap response: an immediate callback or a factory for a coroutine. The private
/// constructors let each factory set just its delegate. Character.TapReaction calls the immediate
/// callback if set, otherwise pushes Routine()'s enumerator.
/// </summary>
public class TapReactionContext
{
	public delegate void ImmediateTapReactionDelegate();

	public delegate System.Collections.IEnumerator RoutineDelegate();

	public readonly ImmediateTapReactionDelegate ImmediateTapReaction;

	public readonly RoutineDelegate Routine;

	private TapReactionContext(ImmediateTapReactionDelegate immediate)
	{
		ImmediateTapReaction = immediate;
	}

	private TapReactionContext(RoutineDelegate routine)
	{
		Routine = routine;
	}

	public static TapReactionContext CreateImmediate(ImmediateTapReactionDelegate immediate)
	{
		return new TapReactionContext(immediate);
	}

	public static TapReactionContext CreateRoutine(RoutineDelegate routine)
	{
		return new TapReactionContext(routine);
	}
}
