/// <summary>
/// Model type that adds no fields beyond those of its BaseModel.
/// </summary>
public class UpgradeEventUpgradeResModel : BaseModel<UpgradeEventUpgradeResModel>
{

}
