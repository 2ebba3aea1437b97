/*
 * In-app purchases: DoIapPurchase asks the store (Billing.Store) for a product and answers the
 * callback with 1 when paid, 0 when not.
 */
using CommonWorkFlow;
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    // 0: 15 个 Clone 道具，1: 20 个 Scattering 道具，2: 去广告
    public static string[] productIds = { "props_clone_15", "props_scattering_20", "remove_ads" };

    public void DoIapPurchase(int index, Callback<int> callback)
    {
        Billing.Store.Current.Purchase(productIds[index], (paid) =>
        {
            if (callback != null)
                callback(paid ? 1 : 0);
        });
    }
}
