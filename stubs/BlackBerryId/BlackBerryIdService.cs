// Stand-in for BlackBerry's ID key service, which gives the backup secret key of a BlackBerry ID
// to whoever signs in with its password. It reads accounts from a local file instead of a server:
// one account a line, "<BlackBerry ID><TAB><SHA-256 of the password, lowercase hex><TAB><secret key>".
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BlackBerryId
{
	public static class BlackBerryIdService
	{
		/// <summary>The accounts file; a missing file stands for an unreachable service.</summary>
		public static string AccountsFile = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".bbid/accounts");

		/// <summary>
		/// The secret key of the account when the password is its own; null when the account is
		/// unknown or the password wrong. Throws IOException when the service can't be reached.
		/// </summary>
		public static string RequestSecretKey(string blackBerryId, string password)
		{
			string hash;
			using (SHA256 sha = SHA256.Create())
			{
				hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "").ToLowerInvariant();
			}
			foreach (string line in File.ReadAllLines(AccountsFile))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3 && string.Equals(parts[0], blackBerryId, StringComparison.OrdinalIgnoreCase) && parts[1] == hash)
				{
					return parts[2];
				}
			}
			return null;
		}
	}
}
