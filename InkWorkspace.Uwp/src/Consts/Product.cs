/*
 * Picks the store product Id from IsProVersion; that static flag can be changed, and Id reflects
 * its value at the moment of each read.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class Product
    {
        public static bool IsProVersion = false;

        public static string Id
        {
            get
            {
                return IsProVersion
                    ? "YOUR_PRO_STORE_PRODUCT_ID"  // InkWorkspace (PRO)
                    : "YOUR_STORE_PRODUCT_ID"; // InkWorkspace
            }
        }
    }
}
