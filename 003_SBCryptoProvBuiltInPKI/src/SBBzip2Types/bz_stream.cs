namespace SBBzip2Types
{
	/// <summary>
	/// A bzip2 stream as the caller drives it (libbzip2's bz_stream): the input waiting at
	/// next_in (avail_in bytes), the room at next_out (avail_out bytes); each call moves the
	/// pointers on and lowers the counts by what it took and gave.
	/// </summary>
	public class bz_stream
	{
		public SBBzip2Utils.TSBByteArrayPointer next_in;

		public int avail_in;

		public long total_in;

		public SBBzip2Utils.TSBByteArrayPointer next_out;

		public int avail_out;

		public long total_out;

		/// <summary>
		/// The engine's own state (SBBzlib).
		/// </summary>
		public object state;
	}
}
