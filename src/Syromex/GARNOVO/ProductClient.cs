/*
 * Static gateway that forwards data collection calls to one shared WSHPHelper.
 * InitializeWithHelper must run before the forwarding methods take effect; until then, or after
 * Unitialize, every call is silently skipped by IsHelpValid.
 */
using MonoMac.Foundation;
using Product.Helper;
using Syromex.GARNOVO;

namespace Syromex.GARNOVO
{
    public class ProductClient
    {
        private static WSHPHelper garnovoHelper = null;
        private static bool hasInitialized = false;

        private ProductClient()
        {

        }

        /// <summary>
        /// A null helper leaves the current state untouched; Retain keeps the native object alive
        /// while the static field holds it, balanced by Release in Unitialize.
        /// </summary>
        public static void InitializeWithHelper(WSHPHelper helper)
        {
			if(helper != null) {
				garnovoHelper = (WSHPHelper)helper.Retain();
				hasInitialized = true;
			}
        }

        public static void Unitialize()
        {
            if (hasInitialized) {
                garnovoHelper.Release();
                garnovoHelper = null;
            }
			// Cleared outside the check so repeated calls leave the client uninitialized without
			// releasing twice.
			hasInitialized = false;
        }


        private static bool IsHelpValid()
        {
            return hasInitialized && garnovoHelper != null;
        }

        public static void AutoCreatedIncreaseDataCollect(string target, string key)
        {
            if (IsHelpValid()) {
                garnovoHelper.AutoCreatedIncreaseDataCollect(target, key);
            }
        }


        public static void CustomStringDataCollect(string target, string key)
        {
            if (IsHelpValid()) {
                garnovoHelper.CustomStringDataCollect(target, key);
            }
        }

        public static void CommIncreaseDataCollect(string target, string key)
        {
            if (IsHelpValid()) {
                garnovoHelper.CommIncreaseDataCollect(target, key);
            }
        }

    }
}
