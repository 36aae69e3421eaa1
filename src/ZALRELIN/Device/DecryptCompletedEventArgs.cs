namespace ZALRELIN.Device
{
	/// <summary>
	/// End of a backup decryption: the file, the secret key obtained, and the decrypter's result code
	/// as the error code.
	/// </summary>
	public class DecryptCompletedEventArgs : SyncCompletedEventArgs
	{
		public DecryptCompletedEventArgs(IBBBackupFileInfo file, string secretKey, object userState,
			SyncResult result, int resultCode, string errorText)
			: base(userState, file, result, resultCode, errorText, null)
		{
			File = file;
			SecretKey = secretKey;
		}

		public IBBBackupFileInfo File { get; private set; }

		public string SecretKey { get; private set; }
	}
}
