using System;

namespace Cynotor.Ng
{
	/// <summary>Helper class for Range type object of eg. IntervalTree or EP Manager</summary>
	public class Range<T>
	{
		/// <summary>1st item of range</summary>
		public readonly long Start;
		/// <summary>last item of range</summary>
		public readonly long End;
		/// <summary>already calculated size</summary>
		public readonly long Size;
		/// <summary>each range object can be belong to an object</summary>
		public readonly T Value;

		/// <summary>standard constructor of range object</summary>
		/// <returns></returns>
		public Range( long Start, long End, T Value )
		{ 
			#pragma warning disable
			// Rejects End < Start, so Size is always at least 1.
			if( End < Start ) throw new ArgumentException( "End must be equal to or larger than Start", "End" );
			#pragma warning restore
			this.Start = Start;
			this.End = End;
			// Both ends are inclusive, so [3,5] has Size 3 and [4,4] has Size 1.
			this.Size = End - Start + 1;
			this.Value = Value;
		}

		/// <summary>Overrides the default to string function to gives out a string display for a range</summary>
		/// <returns>the range displaystring</returns>
		public override string ToString()
		{
			return string.Format( "Range{{{0}, {1}}} {2}", Start, End, Value );
		}
	}
}
