/*
 * Indexes ranges in a centered interval tree so that a point query returns every range containing
 * that point. The constructor picks a median endpoint as the node's center. Ranges that straddle
 * the center go into two center lists, one sorted by start and one by end. Ranges lying wholly
 * left or right of the center are passed to child trees. A node whose ranges all have size 1 skips
 * splitting and keeps them for a linear scan. The public Intersect walks a single path down the
 * tree and returns the matches ordered by size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynotor.Ng
{
	/// <summary>
	/// This class represents a Interval Tree.
	/// This class is taken from stackoverflow
	/// http://stackoverflow.com/questions/8466364/complete-interval-tree-implementation-c-sharp
	/// A branch that holds only ranges of size 1 is searched linearly.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class IntervalTree<T>
	{
		int Branches	//just used for debugging
		{
			get { var a = 0; GetBranches( ref a ); return a; }
		}

		/// <summary>
		/// Adds this node and then every descendant to the shared counter through the ref
		/// parameter.
		/// </summary>
		void GetBranches( ref int Count )
		{
			Count++;
			if( LeftTree != null ) LeftTree.GetBranches( ref Count );
			if( RightTree != null ) RightTree.GetBranches( ref Count );
		}

		private enum Location
		{
			Left,
			Right,
			Center
		}

		private readonly IntervalTree<T> LeftTree;
		private readonly IntervalTree<T> RightTree;
		private readonly long Center;
		private readonly bool LastBranch;
		private readonly List<Range<T>> CenterStartSorted = new List<Range<T>>();
		private readonly List<Range<T>> CenterEndSorted = new List<Range<T>>();

		public IntervalTree( IEnumerable<Range<T>> Intervals )
		{
			//last branch contains only ranges of size=1.. this is slow, linearly search
			var LocalLastBranch = true;

			// An empty input never enters the loop, so it also leaves LocalLastBranch true and
			// yields a leaf with empty lists.
			foreach( var Interval in Intervals )
			{
				if( Interval.Size != 1 )
				{
					LocalLastBranch = false;
					break;
				}
			}

			LastBranch = LocalLastBranch;

			if( !LocalLastBranch )
			{
				Center = FindCenter( Intervals );

				var LeftInterval = new List<Range<T>>();
				var RightInterval = new List<Range<T>>();

				foreach( Range<T> Interval in Intervals )
				{
					switch( GetLocation( Interval ) )
					{
						case Location.Left:
							LeftInterval.Add( Interval );
							break;
						case Location.Right:
							RightInterval.Add( Interval );
							break;
						case Location.Center:
							AddToLists( Interval );
							break;
					}
				}

				if( LeftInterval.Count > 0 ) LeftTree = new IntervalTree<T>( LeftInterval );
				if( RightInterval.Count > 0 ) RightTree = new IntervalTree<T>( RightInterval );
			}
            else
            {
                foreach( Range<T> Interval in Intervals )
                    AddToLists( Interval );
            }


			// Sorting also runs in a leaf, because the leaf scan's early break depends on start
			// order.
			Sort();
		}

		/// <summary>
		/// Debug helper to give an overview of the branches
		/// </summary>
		/// <returns></returns>
		public override string ToString( )
		{
			return string.Format( "IntervalTree: Left ({0}) Right ({1}) Center ({2}) Branches ({3})",
				LeftTree == null ? 0 : LeftTree.Count,
				RightTree == null ? 0 : RightTree.Count,
				CenterStartSorted.Count,
				Branches );
		}

		/// <summary>
		/// With n ranges there are 2n endpoints, so index n is the upper median. For [1,3] and
		/// [5,9] the sorted ends are 1,3,5,9 and the center is 5. Then [1,3] goes left, and [5,9]
		/// stays in the center because its start is not greater than 5.
		/// </summary>
		private long FindCenter( IEnumerable<Range<T>> Intervals )
		{
			List<long> Ends = new List<long>( Intervals.Count() * 2 );

			foreach( var Interval in Intervals )
			{
				Ends.Add( Interval.Start );
				Ends.Add( Interval.End );
			}

			Ends.Sort();

			var MedianIndex = Intervals.Count();
			return Ends[MedianIndex];
		}

		private void Sort()
		{
			CenterStartSorted.Sort( ( r1, r2 ) => r1.Start.CompareTo( r2.Start ) );
			CenterEndSorted.Sort( ( r1, r2 ) => r1.End.CompareTo( r2.End ) );
		}

		private Location GetLocation( long Point )
		{
			// A point equal to Center counts as Left; the start-ordered center scan still finds
			// every range that straddles it.
			if( Point <= Center ) return Location.Left;
			else return Location.Right;
		}

		private Location GetLocation( Range<T> Range )
		{
			//If a range doesn't overlap the center location to the right or left
			if( Range.End < Center ) return Location.Left;
			if( Range.Start > Center ) return Location.Right;
			return Location.Center;
		}

		private void AddToLists( Range<T> Range )
		{
			CenterStartSorted.Add( Range );
			CenterEndSorted.Add( Range );
		}

		/// <summary>
		/// Searches a range in the tree
		/// </summary>
		/// <param name="Point"></param>
		/// <returns></returns>
		public IEnumerable<Range<T>> Intersect( long Point )
		{
			List<Range<T>> Ranges = new List<Range<T>>();
			Intersect( Ranges, Point );
			// Orders the results by ascending Size, so the narrowest matching range comes first.
			Ranges.Sort( ( r1, r2 ) => r1.Size == r2.Size ? 0 : r1.Size >= r2.Size ? 1 : -1 );
			return Ranges;
		}

		private void Intersect( List<Range<T>> Ranges, long Point )
		{
			if( LastBranch == true )
			{
				// Leaf ranges have size 1, so Start equals End and a match means Start == Point.
				// Start order lets the scan stop at the first larger start.
				foreach( var r in CenterStartSorted )
				{
					if( r.Start == Point )
						Ranges.Add( r );
					else if( r.Start > Point )
						break;
				}
			}
			else
			{
				switch( GetLocation( Point ) )
				{
					case Location.Left:

						if( LeftTree != null ) LeftTree.Intersect( Ranges, Point );
						// Every center range contains Center and here Point <= Center, so a range
						// holds Point exactly when Start <= Point. The scan in start order stops
						// at the first range that fails.
						for( int i = 0; i < CenterStartSorted.Count; i++ )
						{
							var r = CenterStartSorted[i];
							if( Point >= r.Start )
								Ranges.Add( r );
							else
								break;
						}

						break;

					case Location.Right:

						if( RightTree != null ) RightTree.Intersect( Ranges, Point );
						// Here Point > Center >= Start, so a range holds Point exactly when End >=
						// Point. The scan from the largest end downward stops at the first end
						// that is too small.
						for( int i = CenterEndSorted.Count - 1; i >= 0; i-- )
						{
							var r = CenterEndSorted[i];
							if( Point <= r.End )
								Ranges.Add( r );
							else
								break;
						}

						break;
				}
			}
		}

		/// <summary>
		/// Returns the counted items in the tree
		/// </summary>
		public int Count
		{
			get
			{
				// Each range lands in the center lists of exactly one node, so summing those lists
				// over all nodes counts each range once.
				var Count = CenterEndSorted.Count;
				if( LeftTree != null ) Count += LeftTree.Count;
				if( RightTree != null ) Count += RightTree.Count;
				return Count;
			}
		}
	}

}
