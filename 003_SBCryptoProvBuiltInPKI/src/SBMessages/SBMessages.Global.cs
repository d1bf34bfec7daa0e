namespace SBMessages
{
	public partial class __Global
	{
		/// <summary>
		/// Runs when the library's version or owner data do not match; the licence is then
		/// checked again, which raises SBUtils.EElLicenseError as no valid key exists.
		/// </summary>
		public static void TickCounter()
		{
			SBUtils.__Global.CheckLicenseKey();
		}
	}
}
