/*
 * Read-only user flags for family safety, stopper and notifications, filled from the
 * useFamilySafety, useStopper and useNotify keys. This type is distinct from the global-namespace
 * UserSettingModel, which derives from BaseModel and holds string settings.
 */
namespace Drarivan.Models
{
    public class UserSettingModel 
    {                
        
        [SerializableField("useFamilySafety")]
        protected bool m_useFamilySafety;
        
        [SerializableField("useStopper")]
        protected bool m_useStopper;
        
        [SerializableField("useNotify")]
        protected bool m_useNotify;

        public UserSettingModel()
        {
        }
        
        // ファミリースーフティ
        public bool useFamilySafety
        {
            get { return m_useFamilySafety; }
        }
        
        // すとっぱー
        public bool useStopper
        {
            get { return m_useStopper; }
        }
        
        // 通知
        public bool useNotify
        {
            get { return m_useNotify; }
        }
    }
}
