/// <summary>
/// Adds no members; all behavior comes from BaseModel, with this class itself as its type argument.
/// </summary>
public class DummyModel : BaseModel<DummyModel>
{
}
