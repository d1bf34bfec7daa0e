namespace SBChSConvBase
{
	/// <summary>Creates an instance of the charset class Handle.</summary>
	public delegate IPlCharset TCharsetCreateProc(TPlCharset.MetaClass Handle);

	/// <summary>Registers one charset class of a library, with its factory.</summary>
	public delegate void TCharsetLibraryRegProc(string Category, string Description, string Aliases, TPlCharset.MetaClass Handle, TCharsetCreateProc CreateProc);
}
