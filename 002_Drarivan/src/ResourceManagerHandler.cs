public class ResourceManagerHandler
{
}
