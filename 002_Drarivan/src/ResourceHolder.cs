public class ResourceHolder
{
}
