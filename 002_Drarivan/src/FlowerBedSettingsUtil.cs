public class FlowerBedSettingsUtil
{
}
