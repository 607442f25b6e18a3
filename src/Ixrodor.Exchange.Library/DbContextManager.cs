/*
 * Holds one lazily created DbContext shared by all callers; the lock makes concurrent first reads
 * of Default receive the same instance.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Library
{
    public static class DbContextManager
    {

        #region Default context logic

        private static readonly object _lock = new object();

        private static DbContext dbContext;

        public static DbContext Default
        {
            get
            {
                lock (_lock) return dbContext ?? (dbContext = new DbContext());
            }
            private set { dbContext = value; }
        }

        #endregion
    }
}
