// Stand-in for MonoMac.Foundation.NSError: a failed file operation's reason.
namespace MonoMac.Foundation
{
	public class NSError : NSObject
	{
		public NSError (string description)
		{
			LocalizedDescription = description;
		}

		public string LocalizedDescription { get; private set; }

		public override string Description {
			get { return LocalizedDescription; }
		}
	}
}
