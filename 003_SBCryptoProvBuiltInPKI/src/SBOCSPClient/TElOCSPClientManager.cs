namespace SBOCSPClient
{
	/// <summary>Makes OCSP clients for the responder locations it supports.</summary>
	public abstract class TElCustomOCSPClientFactory
	{
		public abstract bool SupportsLocation(string URI);

		public abstract TElOCSPClient GetClientInstance(object Validator);
	}

	/// <summary>
	/// The shared list of OCSP client factories (see __Global.OCSPClientManagerAddRef) that a
	/// certificate validator asks for a client of a responder location.
	/// </summary>
	public class TElOCSPClientManager : SBUtils.TSBDisposableBase
	{
		private SBUtils.ArrayList FFactoryList;

		public TElOCSPClientManager()
		{
			FFactoryList = new SBUtils.ArrayList();
		}

		public override void Destroy()
		{
			SBUtils.__Global.FreeAndNil(ref FFactoryList);
			base.Destroy();
		}

		/// <summary>
		/// Factories are tried in registration order; the first that supports Location makes the
		/// client. Null when none does.
		/// </summary>
		public TElOCSPClient FindOCSPClientByLocation(string Location, object Validator)
		{
			for (int I = 0; I < FFactoryList.Count; I++)
			{
				TElCustomOCSPClientFactory Factory = FFactoryList[I] as TElCustomOCSPClientFactory;
				if (Factory.SupportsLocation(Location))
					return Factory.GetClientInstance(Validator);
			}
			return null;
		}
	}
}
