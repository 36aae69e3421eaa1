/*
 * Static gate in front of one shared WSHPHelper: InitializeWithHelper retains it and marks it
 * ready, and the three collect methods pass on target and key only while it is ready.
 */
namespace Syromex.GARNOVO
{
	using Product.Helper;
	using MonoMac.Foundation;
	#region ProductClient
	public class ProductClient
	{
		private static WSHPHelper helper;
		private static bool _helperReady;
		private ProductClient(){}

		public static void InitializeWithHelper(WSHPHelper helper)
		{
			// A null helper leaves the current helper and ready flag unchanged.
			if(helper !=null) {
				ProductClient.helper = (WSHPHelper)helper.Retain();
				_helperReady = true;
			}
		}

		public static void Unitialize()
		{
			if(_helperReady){
				// Balances the Retain made in InitializeWithHelper.
				ProductClient.helper.Release();
				ProductClient.helper = null;
			}
			_helperReady = false;
		}

		private static bool IsHelperReady{
			get 
			{
				return _helperReady && ProductClient.helper != null;
			}
		}
		
		public static void AutoCreatedIncreaseDataCollect(string target, string key){
			if(IsHelperReady){
				ProductClient.helper.AutoCreatedIncreaseDataCollect(target, key);
			}
		}
		
		public static void CustomStringDataCollect(string target, string key){
			if(IsHelperReady){
				ProductClient.helper.CustomStringDataCollect(target,key);
			}
		}
		
		public static void CommIncreaseDataCollect(string target, string key){
			if(IsHelperReady){
				ProductClient.helper.CommIncreaseDataCollect(target, key);
			}
		}
		
		
	}
	#endregion
}
