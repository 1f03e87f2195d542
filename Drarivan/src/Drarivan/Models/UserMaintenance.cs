/*
 * Maintenance check response holding a status of READY (0), FINISH (1) or MAINTENANCE (2), a user,
 * messages and an interval that defaults to 60.
 */
namespace Drarivan.Models
{
    public class UserMaintenance : BaseModel<UserMaintenance>
    {
        public enum Status : int
        {
            READY = 0,
            FINISH,
            MAINTENANCE
        }

        public Status status;
        public UserModel user;
        public string[] messages;
        public int interval = 60;
    }
}
