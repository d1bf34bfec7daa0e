/*
 * Holds a license key string and passes each changed, non-empty value to the global SetLicenseKey;
 * an empty or null value is stored but not passed on.
 */
using SBUtils;


namespace SBLicenseManager
{
	public class TElSBLicenseManager : TSBControlBase
	{
		private string FLicenseKey;
		private string FLicenseKeyFile;

		private void SetLicenseKey(string Value)
		{
			if (SBUtils.__Global.CompareStr(Value, FLicenseKey) != 0)
			{
				if (Value != null && Value.Length > 0)
				{
					SBUtils.__Global.SetLicenseKey(Value);
				}
				FLicenseKey = Value;
			}
		}

	
		public TElSBLicenseManager()
		{
			FLicenseKey = "";
			FLicenseKeyFile = "";
		}


		public string LicenseKey 
		{
			get
			{
				return FLicenseKey;
			}
			set
			{
				SetLicenseKey(value);
			}
		}
	}
}
