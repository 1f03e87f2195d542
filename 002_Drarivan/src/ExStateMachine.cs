public class ExStateMachine<T>
{
}
