/*
 * Looks up the store context for the first user found, starting the lookup from the constructor
 * without waiting for it to finish.
 */
using System;
using Windows.Services.Store;
using Windows.System;

namespace InkWorkspace.Wpf.Providers
{
    public class StoreContextProvider : IStoreContextProvider
    {
        private StoreContext _storeContext;

        public StoreContextProvider()
        {
            Initialize();
        }

        #region Public members

        public StoreContext GetStoreContext()
        {
            return _storeContext;
        }

        #endregion

        #region Private members

        private async void Initialize()
        {
            try
            {
                var users = await User.FindAllAsync();
                // An empty user list throws here, and any failure in the lookup leaves the context
                // null; GetStoreContext also returns null until the lookup completes.
                var user = users[0];
                _storeContext = StoreContext.GetForUser(user);
            }
            catch
            {
                _storeContext = null;
            }
        }

        #endregion
    }
}
