namespace MobileTrans.UI {
	/// <summary>
	/// Where the register or buy window was opened from, for the statistics.
	/// Members after NormalPlace are the other spellings callers use.
	/// </summary>
	public enum FunctionOrderFrontPlace : int {
		NoPlace,
		RegisterAppLaunch,
		ManualMenu,
		StoreMenu,
		CopyPlace,
		NormalPlace,
		frontplace = CopyPlace,
		relationRegister = NormalPlace,
	}
}
