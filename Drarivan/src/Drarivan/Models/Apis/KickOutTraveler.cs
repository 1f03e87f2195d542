/*
 * A debug API request with no parameters and an int result; only its entry-point attribute sets it
 * apart.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/debug-command/kick-out-travel-nya")]
    public class KickOutTraveler : Api<int>
    {
    }
}
