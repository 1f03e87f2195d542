/// <summary>
/// Implementers supply UpdateCache, a method taking no arguments and returning nothing.
/// </summary>
public interface ICachableModel
{
    void UpdateCache();
}
