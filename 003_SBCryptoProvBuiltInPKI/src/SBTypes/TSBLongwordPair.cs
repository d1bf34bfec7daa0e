namespace SBTypes
{
	/// <summary>An element of TSBArrayOfPairs (the capability lists TElMessageEncryptor chooses from).</summary>
	public struct TSBLongwordPair
	{
	}
}
