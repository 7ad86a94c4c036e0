/*
 * Gives static access to the membership code tables. Each property builds its table the first time
 * it is read, keeps it in the matching private static field, and returns that same instance on
 * every later read. No call order is needed, and nothing here resets the cached tables.
 */
using VallaLio.Business.Membership.Code.Tables;

namespace VallaLio.Business.Membership.Code
{
    public static class CodeConst
    {
        private static UidTypeTable instanceUidType;

        private static AuthAttributeTable instanceAuthAttribute;

        private static AuthMethodTable instanceAuthMethod;

        private static ApplicationTable instanceApplication;

        /// <summary>
        /// Plain message text exposed as a constant; nothing in this class reads it.
        /// </summary>
        public const string DesvinculatedAccount = "Desvinculated account.";

        public static ApplicationTable Application
        {
            get
            {
                // The assignment inside the conditional both caches the new table and returns it
                // in one expression.
                return instanceApplication != null ? instanceApplication : (instanceApplication = new ApplicationTable());
            }
        }

        public static UidTypeTable UidType
        {
            get
            {
                return instanceUidType != null ? instanceUidType : (instanceUidType = new UidTypeTable());
            }
        }

        public static AuthAttributeTable AuthAttribute
        {
            get
            {
                return instanceAuthAttribute != null ? instanceAuthAttribute : (instanceAuthAttribute = new AuthAttributeTable());
            }
        }

        public static AuthMethodTable AuthMethod
        {
            get
            {
                return instanceAuthMethod != null ? instanceAuthMethod : (instanceAuthMethod = new AuthMethodTable());
            }
        }
    }
}
