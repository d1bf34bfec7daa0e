using System;
using System.Text;
using Cynotor.Ng.Encryption.Md5;
namespace Cynotor.Ng.Messaging
{
	/// <summary>
	/// Appends text to a shared builder instead of returning a new string.
	/// </summary>
	interface IToStringable
	{
		void ToString(ref StringBuilder sb);
	}
	/// <summary>
	/// Resets an object to its empty state, as after a failed decode.
	/// </summary>
	public interface IClearable
	{
		void Clear();
	}
	/// <summary>
	/// Interface for Field definitions
	/// </summary>
	public interface IField
	{
		/// <summary>
		/// Encode contents into a buffer.
		/// </summary>
		/// <param name="Buffer">Buffer to receive data</param>
		/// <param name="BufferPos">Position to write in buffer</param>
		/// <returns>True if encode is a success, or false if encodee failed</returns>
		bool Encode(ref byte[] Buffer, ref int BufferPos);
		/// <summary>
		/// Encode received buffer into operative structure.
		/// </summary>
		/// <param name="Buffer">Buffer to read data from</param>
		/// <param name="BufferPos">Position to start read from</param>
		/// <returns>True if decode is a success, or false if decode failed</returns>
		/// <remarks>Upon failure, target structure may have have been written to. May be restored by
		/// a clear followed by data wrt buffer.</remarks>
		bool Decode(ref byte[] Buffer, ref int BufferPos);
	}
	/// <summary>
	/// Interface for Information Element definitions
	/// </summary>
	public interface IIE
	{
		/// <summary>
		/// Indicates if this information element in within in the current instance.
		/// </summary>
		/// <value>True if associcated IE is present</value>
		bool Present
		{
			// False means the IE was not present and its other contents carry no value.
			get;
		}
		/// <summary>
		/// IE hash to byte array (used by Encode/Decode)
		/// </summary>
		/// <value>Byte of IE.HashNumber</value>
		byte[] IEHashBytes
		{
			// The IE identifier written to and read from the wire.
			get;
		}
		/// <summary>
		/// Convenient access to hash value
		/// </summary>
		/// <value>Pulls bytes out from IEHashBytes and converts to a U32 number</value>
		long IEHashNumber
		{
			// Gets the same hash as an unsigned 32-bit number held in a long, so it is never
			// negative.
			get;
		}
		/// <summary>
		/// Encode into byte array
		/// </summary>
		/// <param name="aBuffer">Buffer into which IE data gets written</param>
		/// <param name="iBufferPos">Buffer Position at which IE data gets written (updated by an Encode)</param>
		/// <returns>True if write to array was a sucess, False if it failed.</returns>
		bool Encode(ref byte[] aBuffer, ref int iBufferPos);
		/// <summary>
		/// Decode from byte array
		/// </summary>
		/// <param name="pbBuffer">Buffer from which IE data is read</param>
		/// <param name="iBufferPos">Buffer Position from which IE data is read (updated by a Decode)</param>
		/// <param name="iSize">Size of IE data being decoded (ErrorResult if information not available a-priori)</param>
		/// <returns>True if read from array was sucessful, False if it failed.</returns>
		bool Decode(ref byte[] pbBuffer, ref int iBufferPos, int iSize);
	}
}
