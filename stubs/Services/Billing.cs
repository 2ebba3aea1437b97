// Stand-in for the app store's billing service: the default store answers every purchase unpaid.
using System;
using UnityEngine;

namespace Billing
{
    public interface IStore
    {
        void Purchase(string productId, Action<bool> done);
    }

    public static class Store
    {
        /// <summary>The store purchases go to; tests may plug in their own.</summary>
        public static IStore Current = new UnpaidStore();
    }

    /// <summary>A store that never takes payment: every purchase is answered unpaid.</summary>
    public class UnpaidStore : IStore
    {
        public void Purchase(string productId, Action<bool> done)
        {
            Debug.Log("[Store] Purchase " + productId + " unpaid");
            if (done != null) done(false);
        }
    }
}
