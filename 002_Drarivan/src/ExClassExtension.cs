public class ExClassExtension
{
}
