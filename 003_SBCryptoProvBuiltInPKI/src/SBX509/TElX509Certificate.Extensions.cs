namespace SBX509
{
	public partial class TElX509Certificate
	{
		private SBX509Ext.TElCertificateExtensions FExtensions;
		private object FExtensionsSource;

		/// <summary>
		/// The certificate's extensions, read by SBX509Ext's TElExtensionReader. The same object
		/// stays in place across loads; it is refilled after another certificate was loaded.
		/// An extension whose value cannot be read is left empty (the reader is not strict).
		/// </summary>
		public SBX509Ext.TElCertificateExtensions Extensions
		{
			get
			{
				if (FExtensions == null)
					FExtensions = new SBX509Ext.TElCertificateExtensions();
				if (FExtensionsSource != FExtensionList)
				{
					FExtensions.ClearExtensions();
					if (FExtensionList != null)
					{
						SBX509Ext.TElExtensionReader reader = new SBX509Ext.TElExtensionReader(FExtensions, false);
						foreach (var ext in FExtensionList)
							reader.ParseExtension(ext.OID, ext.Critical, ext.Value);
					}
					FExtensionsSource = FExtensionList;
				}
				return FExtensions;
			}
		}
	}
}
