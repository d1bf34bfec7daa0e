/*
 * Supplies the base types the rest of the library builds on: a disposal pattern that routes
 * Dispose to overridable Destroy or DestroyUnmanaged hooks, an ArrayList over List<object> that
 * adapts comparers for sorting, an exception hierarchy rooted at ESecureBlackboxError that carries
 * a numeric code, a set type TElSet with union, difference and intersection operators, and a
 * bounds-checked bool array. TElSet keeps its members in an ArrayList and decides membership
 * through its own Compare, so every set operator depends on that equality rule. ArrayList's Sort
 * overloads hand comparers to TElInternalObjectComparer, which must be initialised before it
 * compares.
 */
using SBMath;
using SBStrUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SBUtils
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Base for disposable library objects: subclasses override Destroy and DestroyUnmanaged
	/// instead of Dispose.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TSBDisposableBase : IDisposable
	{
		protected bool FDisposed;

		/// <summary>
		/// Runs a cleanup hook once: Destroy when Disposing is true, DestroyUnmanaged otherwise.
		/// FDisposed is set in the finally block, so a hook that throws still marks the object
		/// disposed and any later call does nothing.
		/// </summary>
		protected virtual void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						Destroy();
					}
					else
					{
						DestroyUnmanaged();
					}
				}
				finally
				{
					FDisposed = true;
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Keeps a finalizer declared by a subclass from running after cleanup has already
			// happened.
			GC.SuppressFinalize(this);
		}

		public TSBDisposableBase()
		{
			FDisposed = false;
		}

		/// <summary>
		/// Override to release managed resources; reached only through Dispose(true), at most once
		/// per object.
		/// </summary>
		public virtual void Destroy()
		{
		}

		/// <summary>
		/// Override to release unmanaged resources; reached when Dispose is called with false.
		/// </summary>
		public virtual void DestroyUnmanaged()
		{
		}

		public void Free()
		{
			Dispose();
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElDisposalHelper
	{
		private bool FDisposed;

		public TElDisposalHelper()
		{
			FDisposed = false;
		}

		/// <summary>
		/// The flag belongs to the helper, not the target: after one call with a non-null target,
		/// any further call does nothing, even for another target. A null target leaves the flag
		/// unset. On the false path DestroyUnmanaged runs only if the target also implements
		/// IElDisposalTargetEx; otherwise nothing is called, but the helper is still marked
		/// disposed.
		/// </summary>
		public void DisposeOfMe(IElDisposalTarget Target, bool Disposing)
		{
			if (!FDisposed && !(Target == null))
			{
				try
				{
					if (Disposing)
					{
						Target.Destroy();
					}
					else if (!Disposing && Target is IElDisposalTargetEx)
					{
						((IElDisposalTargetEx)(object)Target).DestroyUnmanaged();
					}
				}
				finally
				{
					FDisposed = true;
				}
			}
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Component
	{
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TSBControlBase : TSBDisposableBase
	{
		/// <summary>
		/// Caller-owned value; this class never reads it and does not clear it on disposal.
		/// </summary>
		private object FTag;

		public object Tag
		{
			get
			{
				return FTag;
			}
			set
			{
				FTag = value;
			}
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TSBComponentBase : TSBDisposableBase
	{
		private object FTag;

		public object Tag
		{
			get
			{
				return FTag;
			}
			set
			{
				FTag = value;
			}
		}
	}

	/// <summary>
	/// Walks an ArrayList by index over the live list, so items added or removed during the walk
	/// are seen rather than reported as an error.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ArrayListEnumerator : IEnumerator
	{
		protected internal ArrayList FList;

		protected internal int FIndex;

		/// <summary>
		/// Returns null once the index is past the end instead of throwing. Before the first
		/// MoveNext the index is -1, which the list indexer rejects with
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected object GetCurrent()
		{
			object result;
			if (FIndex < FList.Count)
			{
				result = FList[FIndex];
			}
			else
			{
				result = null;
			}
			return result;
		}

		public ArrayListEnumerator(ArrayList List)
		{
			FList = List;
			// -1 puts the cursor before the first item, so the first MoveNext lands on index 0.
			FIndex = -1;
		}

		public void Reset()
		{
			FIndex = -1;
		}

		public bool MoveNext()
		{
			// Advances even when already past the end, so Current stays null from then on.
			FIndex = FIndex + 1;
			bool result = FIndex < FList.Count;
			return result;
		}

		public object Current
		{
			get
			{
				ArrayListEnumerator self = this;
				object result = self.GetCurrent();
				return result;
			}
		}
	}

	/// <summary>
	/// Implements the non-generic IList contract over a List&lt;object&gt;; it never reports itself
	/// read-only or fixed-size.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ArrayList : IList, ICollection, IEnumerable
	{
		private List<object> FList;

		private bool FSynchronized;

		private object FSyncRoot;

		protected bool GetReadOnly()
		{
			bool result = false;
			return result;
		}

		protected bool GetFixedSize()
		{
			bool result = false;
			return result;
		}

		protected bool GetSynchronized()
		{
			bool result = FSynchronized;
			return result;
		}

		protected int GetCapacity()
		{
			int result = FList.Capacity;
			return result;
		}

		protected void SetCapacity(int Value)
		{
			FList.Capacity = Value;
		}

		public ArrayList()
		{
			FList = new List<object>();
			FSynchronized = false;
		}

		public ArrayList(ICollection Source)
		{
			FList = new List<object>();
			FSynchronized = false;
			// Copies Source in its enumeration order.
			IEnumerator e = Source.GetEnumerator();
			while (true)
			{
				if (!e.MoveNext())
					break;
				FList.Add(e.Current);
			}
		}

		public ArrayList(int Capacity)
		{
			// Capacity only presizes storage; Count still starts at zero.
			FList = new List<object>(Capacity);
		}

		public virtual int Add(object Value)
		{
			FList.Add(Value);
			// The new item is always last, so its index is Count - 1.
			int result = FList.Count - 1;
			return result;
		}

		public virtual void AddRange(ICollection C)
		{
			// Inserting at Count makes InsertRange append every item.
			InsertRange(Count, C);
		}

		public virtual bool Contains(object value)
		{
			bool result = FList.Contains(value);
			return result;
		}

		public virtual void Clear()
		{
			FList.Clear();
		}

		public virtual object Clone()
		{
			// Shallow copy: the new list holds the same object references as this one.
			object result = new ArrayList(this);
			return result;
		}

		public virtual ArrayList GetRange(int Index, int Count)
		{
			int I;
			ArrayList Result = null;
			Result = new ArrayList(Count);
			// Count is clamped to what remains after Index. For example, with 6 items, Index 3 and
			// Count 5, Count becomes 3 and items 3, 4 and 5 are copied. A negative Index with a
			// positive Count fails in the indexer.
			if (Index + Count > this.Count)
			{
				Count = this.Count - Index;
			}
			for (I = 0; I <= (Count - 1); I++)
			{
				Result.Add(this[Index + I]);
			}
			return Result;
		}

		public virtual int IndexOf(object value)
		{
			int result = FList.IndexOf(value);
			return result;
		}

		public virtual int IndexOf(object value, int StartIndex)
		{
			int result = FList.IndexOf(value, StartIndex);
			return result;
		}

		public virtual int IndexOf(object value, int StartIndex, int Count)
		{
			int result = FList.IndexOf(value, StartIndex, Count);
			return result;
		}

		public virtual void Insert(int index, object value)
		{
			FList.Insert(index, value);
		}

		public virtual void InsertRange(int Index, ICollection C)
		{
			ArrayList Self = this;
			// Grows capacity once up front when the spare room cannot hold C, rather than letting
			// each insert grow the list.
			if (Self.Capacity - Self.Count < C.Count)
			{
				Self.Capacity = Self.Capacity + C.Count;
			}
			IEnumerator e = C.GetEnumerator();
			while (true)
			{
				if (!e.MoveNext())
					break;
				// Index advances after each item so the inserted items keep their order; for
				// example, inserting [x, y] at 1 into [a, b] gives [a, x, y, b]. Once Index
				// reaches the end, items are appended.
				if (Index >= Self.Count)
				{
					FList.Add(e.Current);
				}
				else
				{
					FList.Insert(Index, e.Current);
				}
				Index = Index + 1;
			}
		}

		public virtual int LastIndexOf(object value)
		{
			int result = FList.LastIndexOf(value);
			return result;
		}

		public virtual int LastIndexOf(object value, int StartIndex)
		{
			int result = FList.LastIndexOf(value, StartIndex);
			return result;
		}

		public virtual int LastIndexOf(object value, int StartIndex, int Count)
		{
			int result = FList.LastIndexOf(value, StartIndex, Count);
			return result;
		}

		public virtual void Remove(object value)
		{
			FList.Remove(value);
		}

		public virtual void RemoveAt(int index)
		{
			FList.RemoveAt(index);
		}

		public virtual void RemoveRange(int Index, int Count)
		{
			FList.RemoveRange(Index, Count);
		}

		public virtual void Reverse()
		{
			FList.Reverse();
		}

		public virtual void Reverse(int Index, int Count)
		{
			FList.Reverse(Index, Count);
		}

		public virtual void Sort()
		{
			FList.Sort();
		}

		/// <summary>
		/// The non-generic comparer is wrapped because List&lt;object&gt;.Sort takes a generic
		/// comparer or a Comparison delegate. A null comparer uses the default ordering, which
		/// needs the items to implement IComparable.
		/// </summary>
		public virtual void Sort(IComparer Comparer)
		{
			if (Comparer != null)
			{
				TElInternalObjectComparer C = new TElInternalObjectComparer();
				try
				{
					C.Init(Comparer);
					FList.Sort((x, y) => C.Compare(x, y));
				}
				finally
				{
					C = null;
				}
			}
			else
			{
				FList.Sort();
			}
		}

		/// <summary>
		/// Init&lt;T&gt; throws ESecureBlackboxError unless Comparer is also an
		/// IComparer&lt;object&gt;; for example, an IComparer&lt;string&gt; is rejected.
		/// </summary>
		public virtual void Sort<T>(IComparer<T> Comparer)
		{
			if (Comparer != null)
			{
				TElInternalObjectComparer C = new TElInternalObjectComparer();
				try
				{
					C.Init(Comparer);
					FList.Sort(C);
				}
				finally
				{
					C = null;
				}
			}
			else
			{
				FList.Sort();
			}
		}

		/// <summary>
		/// As in the overloads above, a null comparer sorts the range with the default
		/// ordering.
		/// </summary>
		public virtual void Sort(int Index, int Count, IComparer Comparer)
		{
			TElInternalObjectComparer C = new TElInternalObjectComparer();
			try
			{
				C.Init(Comparer);
				FList.Sort(Index, Count, Comparer != null ? C : null);
			}
			finally
			{
				C = null;
			}
		}

		/// <summary>
		/// A null Comparer is not mapped to the default ordering here: null is not an
		/// IComparer&lt;object&gt;, so Init&lt;T&gt; throws.
		/// </summary>
		public virtual void Sort<T>(int Index, int Count, IComparer<T> Comparer)
		{
			TElInternalObjectComparer C = new TElInternalObjectComparer();
			try
			{
				C.Init(Comparer);
				FList.Sort(Index, Count, C);
			}
			finally
			{
				C = null;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			// Returns the backing List's enumerator, which throws InvalidOperationException if the
			// list changes during enumeration, unlike ArrayListEnumerator.
			IEnumerator result = FList.GetEnumerator() as IEnumerator;
			return result;
		}

		public virtual void CopyTo(Array AnArray)
		{
			// The cast accepts only object[] targets; any other array type throws
			// InvalidCastException.
			FList.CopyTo((object[])AnArray);
		}

		public virtual void CopyTo(Array AnArray, int index)
		{
			FList.CopyTo((object[])AnArray, index);
		}

		public virtual void CopyTo(int Index, Array AnArray, int ArrayIndex, int aCount)
		{
			FList.CopyTo(Index, (object[])AnArray, ArrayIndex, aCount);
		}

		/// <summary>
		/// Setting a value below Count makes the backing List throw ArgumentOutOfRangeException.
		/// </summary>
		public int Capacity
		{
			get
			{
				ArrayList Self = this;
				int result = Self.GetCapacity();
				return result;
			}
			set
			{
				ArrayList Self = this;
				Self.SetCapacity(value);
			}
		}

		public object this[int index]
		{
			get
			{
				return FList[index];
			}
			set
			{
				FList[index] = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				ArrayList Self = this;
				bool result = Self.GetReadOnly();
				return result;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				ArrayList Self = this;
				bool result = Self.GetFixedSize();
				return result;
			}
		}

		public int Count
		{
			get
			{
				return FList.Count;
			}
		}

		/// <summary>
		/// Null until a caller assigns it; nothing in this class locks on it.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return FSyncRoot;
			}
			set
			{
				FSyncRoot = value;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				ArrayList Self = this;
				bool result = Self.GetSynchronized();
				return result;
			}
		}
	}

	/// <summary>
	/// Root of the library's error types; ErrorCode is 0 unless a constructor that takes a code is
	/// used.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ESecureBlackboxError : Exception
	{
		protected int FCode;

		public ESecureBlackboxError(string Message) : base(Message)
		{
			FCode = 0;
		}

		/// <summary>
		/// Always appends the code: Message "Bad" with Code 5 gives "Bad (error code is 5)".
		/// </summary>
		public ESecureBlackboxError(string Message, int Code, int Fake = 0) : base(Message + " (error code is " + Code.ToString() + ")")
		{
			FCode = Code;
		}

		/// <summary>
		/// The code is appended to the message only when InsertCodeToErrorMessage is set.
		/// </summary>
		public ESecureBlackboxError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(InsertCodeToErrorMessage ? Message + " (error code is " + Code.ToString() + ")" : Message)
		{
			FCode = Code;
		}

		public int ErrorCode
		{
			get
			{
				return FCode;
			}
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Win32Exception : ESecureBlackboxError
	{
		/// <summary>
		/// Uses the message-only base constructor, so the code appears in the text but ErrorCode
		/// stays 0.
		/// </summary>
		public Win32Exception(int Code) : base("Win32 exception: " + SBStrUtils.__Global.IntToStr(Code))
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElLicenseError : ESecureBlackboxError
	{
		public EElLicenseError(string Message) : base(Message)
		{
		}

		public EElLicenseError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElLicenseError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElEncryptionError : ESecureBlackboxError
	{
		public EElEncryptionError(string Message) : base(Message)
		{
		}

		public EElEncryptionError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElEncryptionError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElCertificateError : ESecureBlackboxError
	{
		public EElCertificateError(string Message) : base(Message)
		{
		}

		public EElCertificateError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElCertificateError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElOIDError : ESecureBlackboxError
	{
		public EElOIDError(string Message) : base(Message)
		{
		}

		public EElOIDError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElOIDError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElUnicodeError : ESecureBlackboxError
	{
		public EElUnicodeError(string Message) : base(Message)
		{
		}

		public EElUnicodeError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElUnicodeError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElOperationCancelledError : ESecureBlackboxError
	{
		public EElOperationCancelledError(string Message) : base(Message)
		{
		}

		public EElOperationCancelledError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElOperationCancelledError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}

	/// <summary>
	/// Derives from Exception directly, so handlers for ESecureBlackboxError do not catch it.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EConvertError : Exception
	{
		public EConvertError()
		{
		}

		public EConvertError(string message) : base(message)
		{
		}

		public EConvertError(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TSBObjectList : ArrayList
	{
		public TSBObjectList()
		{
		}

		/// <summary>
		/// Removes the first item that List&lt;object&gt;.IndexOf finds equal to Item and returns
		/// the argument itself, not the stored element. Null means not found, which cannot be told
		/// apart from extracting a null item.
		/// </summary>
		public object Extract(object Item)
		{
			int I;
			object Result = null;
			I = IndexOf(Item);
			if (I >= 0)
			{
				Result = Item;
				RemoveAt(I);
			}
			return Result;
		}
	}

	/// <summary>
	/// Holds set members in an insertion-ordered ArrayList. Include and the operators avoid adding
	/// duplicates, but the object[] constructor and the implicit conversions copy elements as
	/// given, so a set can hold repeats.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElSet : TSBDisposableBase
	{
		protected ArrayList FElements;

		protected object GetElement(int Index)
		{
			object result = FElements[Index];
			return result;
		}

		protected int GetCount()
		{
			int result = FElements.Count;
			return result;
		}

		/// <summary>
		/// The first argument picks the rule: integer types and decimal are compared as decimals,
		/// so (int)5 equals (long)5; other IComparable values use CompareTo; anything else uses
		/// reference equality. Any exception, such as CompareTo on mismatched types, counts as not
		/// equal, so Compare(5.0, 5) is false while Compare(5, 5.0) is true.
		/// </summary>
		protected bool Compare(object ObjA, object ObjB)
		{
			TElSet Self = this;
			try
			{
				if (ObjA is byte || ObjA is decimal || ObjA is Int16 || ObjA is int || ObjA is Int64 || ObjA is sbyte || ObjA is UInt16 || ObjA is UInt32 || ObjA is UInt64)
				{
					return Self.CompareIntegers(ObjA, ObjB);
				}
				bool Result;
				if (ObjA is IComparable)
				{
					Result = ((IComparable)ObjA).CompareTo(ObjB) == 0;
				}
				else
					Result = ObjA == ObjB;
				return Result;
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected bool CompareIntegers(object ObjA, object ObjB)
		{
			object A = Convert.ToDecimal(ObjA);
			object B = Convert.ToDecimal(ObjB);
			bool Result = ((IComparable)A).CompareTo(B) == 0;
			return Result;
		}

		public TElSet()
		{
			FElements = new ArrayList();
		}

		/// <summary>
		/// Copies every element in order without removing duplicates; a null array gives an empty
		/// set.
		/// </summary>
		public TElSet(object[] Elems)
		{
			FElements = new ArrayList();
			int I = 0;
			int _high = ((Elems != null) ? Elems.Length : 0) - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					FElements.Add(Elems[I]);
					I = I + 1;
				}
				while (I != _high);
			}
		}

		/// <summary>
		/// Returns the index of the first element that Compare finds equal, or appends Obj and
		/// returns its new index.
		/// </summary>
		public int Include(object Obj)
		{
			TElSet Self = this;
			int I;
			bool R;
			int Result = -1;
			I = 0;
			int _high = FElements.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					try
					{
						R = Self.Compare(FElements[I], Obj);
						if (R)
						{
							Result = I;
							break;
						}
					}
					catch (Exception)
					{
					}
					I = I + 1;
				}
				while (I != _high);
			}
			if (Result == -1)
			{
				Result = FElements.Add(Obj);
			}
			return Result;
		}

		public void ExcludeAt(int Index)
		{
			FElements.RemoveAt(Index);
		}

		/// <summary>
		/// Removes only the first equal element; an object that is not present is ignored.
		/// </summary>
		public void Exclude(object Obj)
		{
			TElSet Self = this;
			int I = 0;
			bool R;
			int _high = FElements.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					try
					{
						R = Self.Compare(FElements[I], Obj);
						if (R)
						{
							FElements.RemoveAt(I);
							break;
						}
					}
					catch (Exception)
					{
					}
					I = I + 1;
				}
				while (I != _high);
			}
		}

		public void Clear()
		{
			FElements.Clear();
		}

		public bool Included(object Obj)
		{
			TElSet Self = this;
			int I;
			bool Result = false;
			I = 0;
			int _high = FElements.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					try
					{
						Result = Self.Compare(FElements[I], Obj);
						if (Result)
						{
							break;
						}
					}
					catch (Exception)
					{
					}
					I = I + 1;
				}
				while (I != _high);
			}
			return Result;
		}

		/// <summary>
		/// Sets are equal when each side's elements are all included in the other, so counts may
		/// differ: a set built from [1, 2] equals one built from [2, 1, 1]. Each inclusion test is
		/// a linear scan, so the check is quadratic in size.
		/// </summary>
		public bool Equals(TElSet Dest)
		{
			TElSet Self = this;
			int I;
			bool Result = false;
			I = 0;
			int _high = Self.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Dest.Included(Self[I]))
					{
						return Result;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			I = 0;
			_high = Dest.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Self.Included(Dest[I]))
					{
						return Result;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			Result = true;
			return Result;
		}

		public bool Equals(object[] Dest)
		{
			TElSet Self = this;
			TElSet DestSet;
			DestSet = new TElSet(Dest);
			try
			{
				return Self.Equals(DestSet);
			}
			finally
			{
				object Obj = DestSet;
				// The temporary set goes to __Global.FreeAndNil whether the comparison returns or
				// throws.
				__Global.FreeAndNil(ref Obj);
				DestSet = (TElSet)Obj;
			}
		}

		/// <summary>
		/// Joins elements with ", " inside brackets. With elements 1, 2, 3, the loop covers the
		/// first two to build "[1, 2, ", then "3" and "]" are appended. An empty set gives "[]".
		/// </summary>
		public override string ToString()
		{
			TElSet Self = this;
			int I;
			string Result = "[";
			I = 0;
			int _high = Self.Count - 2;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					Result = Result + Self[I].ToString() + ", ";
					I = I + 1;
				}
				while (I != _high);
			}
			if (Self.Count > 0)
			{
				Result = Result + Self[Self.Count - 1].ToString();
			}
			Result = Result + "]";
			return Result;
		}

		public void Test()
		{
		}

		public static implicit operator TElSet(object[] Value)
		{
			TElSet Result = new TElSet(Value);
			return Result;
		}

		/// <summary>
		/// Copies through GetValue, so value-type arrays are boxed element by element; duplicates
		/// are kept.
		/// </summary>
		public static implicit operator TElSet(Array Value)
		{
			TElSet Result;
			object[] A = null;
			__Global.SetLength(ref A, (Value != null) ? Value.Length : 0);
			int I = 0;
			int _high = ((Value != null) ? Value.Length : 0) - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					A[I] = Value.GetValue(I);
					I = I + 1;
				}
				while (I != _high);
			}
			Result = new TElSet(A);
			return Result;
		}

		/// <summary>
		/// Union in order: all of Left, then each Right element that Left does not already include.
		/// A is sized for both and trimmed to the filled length J; for example, {1, 2} + {2, 3}
		/// fills 3 of 4 slots and gives {1, 2, 3}. Each Right element is checked only against Left.
		/// </summary>
		public static TElSet operator +(TElSet Left, TElSet Right)
		{
			TElSet Result;
			int I;
			int J;
			object[] A = null;
			__Global.SetLength(ref A, Left.Count + Right.Count);
			I = 0;
			int _high = Left.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					A[I] = Left[I];
					I = I + 1;
				}
				while (I != _high);
			}
			J = Left.Count;
			I = 0;
			_high = Right.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Left.Included(Right[I]))
					{
						A[J] = Right[I];
						J = J + 1;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			__Global.SetLength(ref A, J);
			Result = new TElSet(A);
			return Result;
		}

		public static TElSet operator +(TElSet Left, object[] Right)
		{
			TElSet Result;
			int I;
			int J;
			object[] A = null;
			__Global.SetLength(ref A, Left.Count + ((Right != null) ? Right.Length : 0));
			I = 0;
			int _high = Left.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					A[I] = Left[I];
					I = I + 1;
				}
				while (I != _high);
			}
			J = Left.Count;
			I = 0;
			_high = ((Right != null) ? Right.Length : 0) - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Left.Included(Right[I]))
					{
						A[J] = Right[I];
						J = J + 1;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			__Global.SetLength(ref A, J);
			Result = new TElSet(A);
			return Result;
		}

		/// <summary>
		/// Here the set's elements come first and the array's elements follow.
		/// </summary>
		public static TElSet operator +(object[] Left, TElSet Right)
		{
			TElSet Result;
			int I;
			int J;
			object[] A = null;
			__Global.SetLength(ref A, ((Left != null) ? Left.Length : 0) + Right.Count);
			I = 0;
			int _high = Right.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					A[I] = Right[I];
					I = I + 1;
				}
				while (I != _high);
			}
			J = Right.Count;
			I = 0;
			_high = ((Left != null) ? Left.Length : 0) - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Right.Included(Left[I]))
					{
						A[J] = Left[I];
						J = J + 1;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			__Global.SetLength(ref A, J);
			Result = new TElSet(A);
			return Result;
		}

		/// <summary>
		/// Keeps the elements of Left that Right does not include, adding them through Include so
		/// the result holds no equal pair.
		/// </summary>
		public static TElSet operator -(TElSet Left, TElSet Right)
		{
			TElSet Result;
			int I;
			Result = new TElSet();
			I = 0;
			int _high = Left.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (!Right.Included(Left[I]))
					{
						Result.Include(Left[I]);
					}
					I = I + 1;
				}
				while (I != _high);
			}
			return Result;
		}

		public static TElSet operator -(TElSet Left, object[] Right)
		{
			TElSet RightSet = new TElSet(Right);
			try
			{
				return Left - RightSet;
			}
			finally
			{
				object Obj = RightSet;
				__Global.FreeAndNil(ref Obj);
				RightSet = (TElSet)Obj;
			}
		}

		/// <summary>
		/// Intersection keeps Left's order and grows the array by one slot per match.
		/// </summary>
		public static TElSet operator *(TElSet Left, TElSet Right)
		{
			TElSet Result;
			int I;
			int R;
			object[] A = null;
			R = 0;
			__Global.SetLength(ref A, 0);
			I = 0;
			int _high = Left.Count - 1;
			if (I <= _high)
			{
				_high = _high + 1;
				do
				{
					if (Right.Included(Left[I]))
					{
						__Global.SetLength(ref A, R + 1);
						A[R] = Left[I];
						R = R + 1;
					}
					I = I + 1;
				}
				while (I != _high);
			}
			Result = new TElSet(A);
			return Result;
		}

		/// <summary>
		/// Exposes membership as a static op_In method that calls Right.Included(Left).
		/// </summary>
		[SpecialName]
		public static bool op_In(object Left, TElSet Right)
		{
			bool Result = Right.Included(Left);
			return Result;
		}

		/// <summary>
		/// == calls Left.Equals even when an operand is null, so Left must not be null; the same
		/// holds for the other equality operators.
		/// </summary>
		public static bool operator ==(TElSet Left, TElSet Right)
		{
			bool Result = Left.Equals(Right);
			return Result;
		}

		public static bool operator ==(TElSet Left, object[] Right)
		{
			bool Result = Left.Equals(Right);
			return Result;
		}

		public static bool operator !=(TElSet Left, TElSet Right)
		{
			bool Result = !(Left.Equals(Right));
			return Result;
		}

		public static bool operator !=(TElSet Left, object[] Right)
		{
			bool Result = !(Left.Equals(Right));
			return Result;
		}

		[IndexerName("Elements")]
		public object this[int Index]
		{
			get
			{
				TElSet Self = this;
				object Result = Self.GetElement(Index);
				return Result;
			}
		}

		public int Count
		{
			get
			{
				TElSet Self = this;
				int Result = Self.GetCount();
				return Result;
			}
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBits
	{
		private bool[] FValues;

		/// <summary>
		/// Valid indices run from 0 to Size - 1; for Size 8, index 8 or -1 throws
		/// ArgumentOutOfRangeException. The single-string constructor treats the text as the
		/// parameter name.
		/// </summary>
		private bool GetBits(int Index)
		{
			bool InRange;
			if (Index >= 0)
			{
				bool[] Values = FValues;
				int Length = 0;
				if (Values != null)
				{
					Length = Values.Length;
				}
				InRange = Index < Length;
			}
			else
			{
				InRange = false;
			}
			bool Result;
			if (InRange)
			{
				Result = FValues[Index];
			}
			else
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
			return Result;
		}

		private void SetBits(int Index, bool Value)
		{
			bool InRange;
			if (Index >= 0)
			{
				bool[] Values = FValues;
				int Length = 0;
				if (Values != null)
				{
					Length = Values.Length;
				}
				InRange = Index < Length;
			}
			else
			{
				InRange = false;
			}
			if (InRange)
			{
				FValues[Index] = Value;
			}
			else
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}
		}

		private int GetSize()
		{
			bool[] Values = FValues;
			int Length = 0;
			if (Values != null)
			{
				Length = Values.Length;
			}
			int Result = Length;
			return Result;
		}

		private void SetSize(int Value)
		{
			// Resizing goes through __Global.SetLength. A new TElBits starts with Size 0, so Size
			// must be set before any index is used.
			__Global.SetLength(ref FValues, Value);
		}

		public TElBits()
		{
			__Global.SetLength(ref FValues, 0);
		}

		[IndexerName("Bits")]
		public bool this[int Index]
		{
			get
			{
				TElBits Self = this;
				bool Result = Self.GetBits(Index);
				return Result;
			}
			set
			{
				TElBits Self = this;
				Self.SetBits(Index, value);
			}
		}

		public int Size
		{
			get
			{
				TElBits Self = this;
				int Result = Self.GetSize();
				return Result;
			}
			set
			{
				TElBits Self = this;
				Self.SetSize(value);
			}
		}
	}

	/// <summary>
	/// Adapts either a non-generic IComparer or an IComparer&lt;object&gt; to the
	/// IComparer&lt;object&gt; that List&lt;object&gt;.Sort expects.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class TElInternalObjectComparer : IComparer<object>
	{
		protected IComparer FOrigComparer;

		protected IComparer<object> FOrigComparerObj;

		public TElInternalObjectComparer()
		{
			FOrigComparer = null;
			FOrigComparerObj = null;
		}

		public void Init(IComparer OrigComparer)
		{
			FOrigComparer = OrigComparer;
		}

		public void Init<T>(IComparer<T> OrigComparer)
		{
			if (!(OrigComparer is IComparer<object>))
			{
				throw new ESecureBlackboxError("Only IComparer<Object> parameter is supported");
			}
			FOrigComparerObj = OrigComparer as IComparer<object>;
		}

		/// <summary>
		/// Uses the non-generic comparer when one was given. Init must run first: if neither
		/// comparer is set, the call fails on a null reference.
		/// </summary>
		public int Compare(object X, object Y)
		{
			int Result;
			if (FOrigComparer != null)
			{
				Result = FOrigComparer.Compare(X, Y);
			}
			else
			{
				Result = FOrigComparerObj.Compare(X, Y);
			}
			return Result;
		}
	}
}
