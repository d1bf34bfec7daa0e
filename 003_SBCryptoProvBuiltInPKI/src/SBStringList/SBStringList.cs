/*
 * Keeps an ordered list of strings with a parallel list of attached objects, and splits text into
 * tokens. Every method here that adds, removes, moves or sorts strings does the same to fObjects,
 * so index i of both lists stays paired. Changes go through TriggerChange, which fires OnChange at
 * once or, between BeginUpdate and EndUpdate, once when the outermost EndUpdate runs. When Sorted
 * is on, adds go through a binary search for their slot and the insert methods throw.
 * TElStringTokenizer reads its source string one token per call, honouring quotes and an escape
 * char, and can collect the tokens into a TElStringList.
 */
namespace SBStringList {
#pragma warning disable 1574, 1584, 1591, 1573
using System;
using System.IO;
using System.Text;
using System.Collections;
using SBUtils;
using SBConstants;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TElStringList : SBUtils.ArrayList {
	
	/// <summary>
	/// Attached object for the string at the same index; null where a string was added without one.
	/// </summary>
	protected SBUtils.ArrayList fObjects;
	protected bool fCaseSensitive;
	protected bool fUnicode;
	protected SBUtils.TNotifyEvent fOnChange;
	protected bool fChanged;
	/// <summary>
	/// Nesting depth of BeginUpdate calls; while above zero, a change only sets fChanged.
	/// </summary>
	protected int FUpdating;
	protected char FDelimiter;
	protected char FQuoteChar;
	protected bool fSorted;
	
	public event SBUtils.TNotifyEvent OnChange
	{
		add
		{
			fOnChange = Delegate.Combine(fOnChange, value) as SBUtils.TNotifyEvent;
		}
		remove
		{
			fOnChange = Delegate.Remove(fOnChange, value) as SBUtils.TNotifyEvent;
		}
	}
	
	
	/// <summary>
	/// With no comparer, compares as strings using the option picked from BoolStringCompareOption
	/// by CaseSensitive, the same rule Find uses, so a sort with no comparer matches Find's binary
	/// search.
	/// </summary>
	protected int DoCompare(object obj1, object obj2, System.Collections.IComparer comparer) {
		int Result = 0;
		if (comparer != null)
			Result = comparer.Compare(obj1, obj2);
		else
			Result = String.Compare(obj1 as string, obj2 as string, SBConstants.__Global.BoolStringCompareOption[fCaseSensitive ? 1 : 0]);
		return Result;
	}
	
	/// <summary>
	/// Quicksort over indices L..R inclusive: partitions around the middle item, recurses into the
	/// left part and loops on the right part instead of recursing. Each swap moves a string and its
	/// object together. L and R must be valid indices.
	/// </summary>
	protected void QuickSort(int L, int R, System.Collections.IComparer comparer) {
		TElStringList _this = this;
		int I = 0;
		do {
			I = L;
			int J = R;
			// The pivot is held by value, so later swaps can't change what is compared against.
			int P = (L + R) >> 1;
			object PIVOT = base[P];
			do {
				while (_this.DoCompare(this[I], PIVOT, comparer) < 0) {
					I++;
				}
				while (_this.DoCompare(this[J], PIVOT, comparer) > 0) {
					J--;
				}
				if (I <= J) {
					if (I != J) {
						object tmp1 = base[I];
						base[I] = base[J];
						base[J] = tmp1;
						object tmp2 = fObjects[I];
						fObjects[I] = fObjects[J];
						fObjects[J] = tmp2;
					}
					I++;
					J--;
				}
			} while (!(!(I <= J)));
			if (L < J) {
				_this.QuickSort(L, J, comparer);
			}
			L = I;
		} while (!(!(I < R)));
	}
	
	protected virtual void TriggerChange() {
		if (FUpdating > 0) {
			fChanged = true;
		} else if (fOnChange != null) {
			fOnChange(this);
		}
	}
	
	/// <summary>
	/// Appends CRLF after every item, the last included: ["a","b"] gives "a\r\nb\r\n", and an empty
	/// list gives an empty string.
	/// </summary>
	protected string GetText() {
		StringBuilder Result = new StringBuilder();
		int I = 0;
		int _stop = Count - 1;
		if (I <= _stop)
			do {
				Result.Append(this[I]);
				Result.Append("\r\n");
				I++;
			} while (I != _stop + 1);
		return Result.ToString();
	}
	
	protected void SetText(string Value) {
		TElStringList _this = this;
		_this.BeginUpdate();
		try {
			Clear();
			int StrStart = 1;
			int I = 1;
			int L;
			if (Value != null)
				L = Value.Length;
			else
				L = 0;
			if (L > 0) {
				string S;
				while (true) {
					if (I > L)
						break;
					if (Value[I - 1] != '\r' && Value[I - 1] != '\n') {
						I++;
						continue;
					}
					int j = I;
					S = Value.Substring(StrStart - 1, j - StrStart);
					_this.Add(S);
					j++ ;
					StrStart = j;
					I++;
					// A CR directly followed by LF counts as one break, so the LF is skipped too.
					if ((I> 1 && I <= L && Value[I - 2] == '\r') && Value[I - 1] == '\n') {
						StrStart++;
						I++;
					}
				}
				// Adds the text after the last break only when there is some.
				if (I > StrStart) {
					S = Value.Substring(StrStart - 1, I - StrStart);
					_this.Add(S);
				}
			}
			TriggerChange();
		} finally {
			_this.EndUpdate();
		}
	}
	
	protected bool GetCaseSensitive() {
		bool Result = fCaseSensitive;
		return Result;
	}
	
	protected void SetCaseSensitive(bool Value) {
		fCaseSensitive = Value;
	}
	
	protected bool GetSorted() {
		bool Result = fSorted;
		return Result;
	}
	
	/// <summary>
	/// Turning Sorted on sorts the current items once; turning it off leaves the order as it is.
	/// </summary>
	protected void SetSorted(bool bSorted) {
		TElStringList _this = this;
		if (fSorted != bSorted) {
			if (bSorted && _this.Count > 0) {
				_this.Sort(this as System.Collections.IComparer);
			}
			fSorted = bSorted;
		}
	}
	
	protected string GetString(int index) {
		string Result = base[index] as string;
		return Result;
	}
	
	protected void SetString(int index, string Value) {
		base[index] = Value;
		TriggerChange();
	}
	
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public object GetObject(int index) {
		object Result = fObjects[index];
		return Result;
	}
	
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public void SetObject(int index, object Value) {
		fObjects[index] = Value;
	}
	
	public TElStringList() {
		fObjects = new SBUtils.ArrayList();
	}
	
	/// <summary>
	/// Copies only the strings through Text, so attached objects are not carried over and this
	/// list's objects all become null; a null source clears the list.
	/// </summary>
	public void Assign(TElStringList Source) {
		TElStringList _this = this;
		if (Source != null) {
			_this.Text = Source.Text;
		} else {
			_this.Text = "";
		}
	}
	
	public void BeginUpdate() {
		FUpdating++ ;
	}

	/// <summary>
	/// Must pair with BeginUpdate; a pending change fires only when the count returns to zero.
	/// </summary>
	public void EndUpdate() {
		FUpdating-- ;
		if (FUpdating == 0 && fChanged) {
			fChanged = false;
			TriggerChange();
		}
	}
	
	public int Add(string value) {
		TElStringList _this = this;
		int Result = _this.AddObject(value, null);
		return Result;
	}
	
	public int Add(byte[] Value) {
		TElStringList _this = this;
		int Result = _this.Add(SBUtils.__Global.StringOfBytes(Value));
		return Result;
	}
	
	public int Add(string name, string value) {
		TElStringList _this = this;
		int Result = _this.AddObject(name + "=" + value, null);
		return Result;
	}
	
	/// <summary>
	/// Appends at the end when unsorted; when sorted, Find supplies the index that keeps the order,
	/// next to an equal entry if one exists. Returns the index used.
	/// </summary>
	public int AddObject(string Value, object obj) {
		TElStringList _this = this;
		_this.BeginUpdate();
		int Result = 0;
		try {
			if (!_this.Sorted) {
				Result = Count;
			} else {
				Find(Value, ref Result);
			}
			// Cast to object so this resolves to the base Insert(int, object) rather than this
			// class's Insert(int, string), which throws on sorted lists.
			Insert(Result, Value as object);
			fObjects.Insert(Result, obj);
			TriggerChange();
		} finally {
			_this.EndUpdate();
		}
		return Result;
	}
	
	public override void Clear() {
		base.Clear();
		fObjects.Clear();
		TriggerChange();
	}
	
	/// <summary>
	/// Gives the copy its own clone of fObjects, so the two lists keep separate object lists
	/// alongside their strings.
	/// </summary>
	public override object Clone() {
		TElStringList Result = base.Clone() as TElStringList;
		Result.fObjects = fObjects.Clone() as SBUtils.ArrayList;
		object __Result = Result;
		return __Result;
	}
	
	public virtual bool ContainsObject(object item) {
		bool Result = fObjects.Contains(item);
		return Result;
	}
	
	public virtual void Exchange(int index1, int index2) {
		object Tmp;
		Tmp = base[index1];
		base[index1] = base[index2];
		base[index2] = Tmp;
		Tmp = fObjects[index1];
		fObjects[index1] = fObjects[index2];
		fObjects[index2] = Tmp;
		TriggerChange();
	}
	
	/// <summary>
	/// Unsorted: linear search, and Index is the match or -1. Sorted: binary search; on a hit it
	/// stops at that match, which need not be the first of equal entries, and on a miss Index is
	/// where S would be inserted. Example: in ["a","c","e"], finding "d" ends with L=2, so Index=2
	/// and the result is false.
	/// </summary>
	public virtual bool Find(string S, ref int Index) {
		TElStringList _this = this;
		bool Result = false;
		if (!_this.Sorted) {
			Index = _this.IndexOf(S);
			Result = Index >= 0;
		} else {
			Result = false;
			int L = 0;
			int H = _this.Count - 1;
			while (true) {
				if (!(L <= H))
					break;
				int I = (L + H) >> 1;
				int C = String.Compare(_this[I], S, SBConstants.__Global.BoolStringCompareOption[fCaseSensitive ? 1 : 0]);
				if (C < 0) {
					L = I + 1;
				} else {
					H = I - 1;
					if (C == 0) {
						Result = true;
						L = I;
					}
				}
			}
			Index = L;
		}
		return Result;
	}
	
	public virtual SBUtils.ArrayList GetObjectsRange(int index, int Count) {
		SBUtils.ArrayList Result = fObjects.GetRange(index, Count);
		return Result;
	}
	
	/// <summary>
	/// Sorted lists use Find, unsorted ones a linear scan; either way -1 means not found.
	/// </summary>
	public int IndexOf(string Value) {
		TElStringList _this = this;
		int Result = 0;
		if (_this.Sorted) {
			if (!Find(Value, ref Result))
				Result = -1;
		} else
			Result = _this.IndexOf(Value, 0, _this.Count);
		return Result;
	}
	
	public int IndexOf(string Value, int StartIndex) {
		TElStringList _this = this;
		int Result = _this.IndexOf(Value, StartIndex, _this.Count - StartIndex);
		return Result;
	}


	
	/// <summary>
	/// Scans StartIndex..StartIndex+Count-1 forward. When not case-sensitive, both sides go through
	/// ToLower, so a null Value raises there.
	/// </summary>
	public int IndexOf(string Value, int StartIndex, int Count) {
		TElStringList _this = this;
        int I = 0;
        if (fCaseSensitive) {
            for (I = StartIndex; I <= StartIndex + Count - 1; I++) {
                if (_this[I].Equals(Value))
                    return I;
            }
        } else {
            string _value = Value.ToLower();
            for (I = StartIndex; I <= StartIndex + Count - 1; I++) {
                if (_this[I].ToLower().Equals(_value))
                    return I;
            }
        }
		return -1;
	}

	
	public int IndexOfObject(object obj) {
		int Result = fObjects.IndexOf(obj);
		return Result;
	}
	
	public int IndexOfObject(object obj, int StartIndex) {
		int Result = fObjects.IndexOf(obj, StartIndex);
		return Result;
	}
	
	public int IndexOfObject(object obj, int StartIndex, int Count) {
		int Result = fObjects.IndexOf(obj, StartIndex, Count);
		return Result;
	}

	
	/// <summary>
	/// Matches on the text before the first '=' of each item; items with no '=' never match. When
	/// not case-sensitive, both sides are lowered.
	/// </summary>
	public int IndexOfName(string name) {
		TElStringList _this = this;
		string uname = name.ToLower();
		for (int i = 0; i <= _this.Count - 1; i++) {
			string s = _this[i];
			int apos = s.IndexOf('=', 0, s.Length);
			if (apos != -1) {
				if (!_this.CaseSensitive) {
					if (s.Substring(0, apos).ToLower().Equals(uname))
						return i;
				} else if (s.Substring(0, apos).Equals(name))
					return i;
			}
		}
		return -1;
	}

	
	/// <summary>
	/// Text before the first '=', or "" if there is none: "a=b=c" gives "a".
	/// </summary>
	public string Name(int Index) {
		TElStringList _this = this;
		string S = _this[Index];
        int P = S.IndexOf('=', 0, S.Length);
        string Result;
		if (P == -1)
			Result = "";
		else
			Result = S.Substring(0, P);
		return Result;
	}
	
	/// <summary>
	/// Text after the first '=', or "" if there is none: "a=b=c" gives "b=c".
	/// </summary>
	public string Value(int Index) {
		TElStringList _this = this;
		string S = _this[Index];
        int P = S.IndexOf('=', 0, S.Length);
        string Result;
		if (P == -1)
			Result = "";
		else
			Result = S.Substring(P + 1, S.Length - P - 1);
		return Result;
	}
	
	/// <summary>
	/// Returns "" both when the name is missing and when its value is empty, so the result alone
	/// can't tell those apart.
	/// </summary>
	public string Value(string Name) {
		TElStringList _this = this;
		int P = _this.IndexOfName(Name);
        string Result;
		if (P == -1)
			Result = "";
		else {
			string S = _this[P];
            int tmp = S.IndexOf('=', 0, S.Length);
            P = tmp + 1;
			if (tmp == -1)
				Result = "";
			else
				Result = S.Substring(P, S.Length - P);
		}
		return Result;
	}

	
	/// <summary>
	/// Pads fObjects with one null per inserted item so the two lists stay aligned.
	/// </summary>
	public void InsertRange(int Index, System.Collections.ICollection C) {
		TElStringList _this = this;
		if (_this.Sorted)
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		base.InsertRange(Index, C);
		for (int I = 0; I <= C.Count - 1; I++)
			fObjects.Insert(Index + I, null);
		TriggerChange();
	}

	
	public int LastIndexOf(string Value) {
		TElStringList _this = this;
		int Result = _this.LastIndexOf(Value, 0, _this.Count);
		return Result;
	}
	
	/// <summary>
	/// Searches the items from StartIndex to the end of the list, starting at the end.
	/// </summary>
	public int LastIndexOf(string Value, int StartIndex) {
		TElStringList _this = this;
		int Result = _this.LastIndexOf(Value, StartIndex, _this.Count - StartIndex);
		return Result;
	}
	
	/// <summary>
	/// Scans backwards from StartIndex+Count-1 down to StartIndex, with the same case rule as
	/// IndexOf.
	/// </summary>
	public int LastIndexOf(string Value, int StartIndex, int Count) {
		TElStringList _this = this;
        int i = 0;
        if (fCaseSensitive) {
            for (i = StartIndex + Count - 1; i >= StartIndex; i--) {
                if (_this[i].Equals(Value))
                    return i;
            }
        } else {
            string lValue = Value.ToLower();
            for (i = StartIndex + Count - 1; i >= StartIndex; i--) {
                if (_this[i].ToLower().Equals(lValue))
                    return i;
            }
        }
		return -1;
	}

	
	public int LastIndexOfObject(object obj) {
		int Result = fObjects.LastIndexOf(obj);
		return Result;
	}
	
	public int LastIndexOfObject(object obj, int StartIndex) {
		int Result = fObjects.LastIndexOf(obj, StartIndex);
		return Result;
	}
	
	public int LastIndexOfObject(object obj, int StartIndex, int Count) {
		int Result = fObjects.LastIndexOf(obj, StartIndex, Count);
		return Result;
	}

	
	/// <summary>
	/// Reads from the stream's current position to its end, so the stream must report Length and
	/// Position; the decoded text replaces the list's contents through Text.
	/// </summary>
	public void LoadFromStream(Stream Stream, Encoding Encoding) {
		TElStringList _this = this;
		byte[] Buffer = null;
		SBUtils.__Global.SetLength(ref Buffer, (int)(Stream.Length - Stream.Position));
		Stream.Read(Buffer, 0, (int)(Stream.Length - Stream.Position));
		_this.Text = Encoding.GetString(Buffer, 0, Buffer != null ? Buffer.Length : 0);
		SBUtils.__Global.ReleaseArray(ref Buffer);
	}
	
	/// <summary>
	/// Writes the Text form, CRLF after each item, encoded with the given encoding.
	/// </summary>
	public void SaveToStream(Stream Stream, Encoding Encoding) {
		TElStringList _this = this;
		byte[] S = Encoding.GetBytes(_this.Text);
		try {
			Stream.Write(S, 0, S != null ? S.Length : 0);
		} finally {
			SBUtils.__Global.ReleaseArray(ref S);
		}
	}
	
	/// <summary>
	/// A missing string gives -1, which RemoveAt ignores, so removing an absent string does
	/// nothing.
	/// </summary>
	public virtual void Remove(string s) {
		TElStringList _this = this;
		int n = _this.IndexOf(s);
		_this.RemoveAt(n);
	}
	
	public void RemoveAt(int Index) {
		if (Index != -1) {
			base.RemoveAt(Index);
			fObjects.RemoveAt(Index);
			TriggerChange();
		}
	}

	public override void RemoveRange(int Index, int Count) {
		base.RemoveRange(Index, Count);
		fObjects.RemoveRange(Index, Count);
		TriggerChange();
	}
	
	public void Reverse() {
		base.Reverse();
		fObjects.Reverse();
		TriggerChange();
	}

	public void Reverse(int Index, int Count) {
		base.Reverse(Index, Count);
		fObjects.Reverse(Index, Count);
		TriggerChange();
	}
	
	public void Sort() {
		TElStringList _this = this;
		_this.Sort(0, _this.Count, null);
	}
	
	public void Sort(System.Collections.IComparer Comparer) {
		TElStringList _this = this;
		_this.Sort(0, _this.Count, Comparer);
	}
	
	/// <summary>
	/// The end is clamped to the last item: with 5 items, Sort(2, 10, c) sorts indices 2..4. When
	/// Count is zero or less nothing happens, OnChange included.
	/// </summary>
	public void Sort(int Index, int Count, System.Collections.IComparer Comparer) {
		TElStringList _this = this;
		if (Count > 0) {
			if (Index + Count < _this.Count) {
				_this.QuickSort(Index, Index + Count - 1, Comparer);
			} else {
				_this.QuickSort(Index, _this.Count - 1, Comparer);
			}
			TriggerChange();
		}
	}

	/// <summary>
	/// Refused on sorted lists because an arbitrary index could break the order; the new string
	/// gets a null object.
	/// </summary>
	public int Insert(int Index, string value) {
		TElStringList _this = this;
		if (_this.Sorted)
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		base.Insert(Index, value);
		fObjects.Insert(Index, null);
		int Result = Index;
		TriggerChange();
		return Result;
	}

	
	public int InsertObject(int Index, string value, object obj) {
		TElStringList _this = this;
		if (_this.Sorted)
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		base.Insert(Index, value);
		fObjects.Insert(Index, obj);
		int Result = Index;
		TriggerChange();
		return Result;
	}
	
	public string Text
	{
		get
		{
			TElStringList _this = this;
			string Result = _this.GetText();
			return Result;
		}
		set
		{
			TElStringList _this = this;
			_this.SetText(value);
		}
	}
	
	public bool CaseSensitive
	{
		get
		{
			TElStringList _this = this;
			bool Result = _this.GetCaseSensitive();
			return Result;
		}
		set
		{
			TElStringList _this = this;
			_this.SetCaseSensitive(value);
		}
	}
	
	/// <summary>
	/// Named Strings for other .NET languages; a read returns null for a non-string item.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Strings")]
	public string this[int index]
	{
		get
		{
			TElStringList _this = this;
			string Result = _this.GetString(index);
			return Result;
		}
		set
		{
			TElStringList _this = this;
			_this.SetString(index, value);
		}
	}

	
	public object get_Objects(int index) {
		TElStringList _this = this;
		object Result = _this.GetObject(index);
		return Result;
	}

	
	public void set_Objects(int index, object value) {
		TElStringList _this = this;
		_this.SetObject(index, value);
	}

	public bool Sorted
	{
		get
		{
			TElStringList _this = this;
			bool Result = _this.GetSorted();
			return Result;
		}
		set
		{
			TElStringList _this = this;
			_this.SetSorted(value);
		}
	}
}
#pragma warning restore 1574, 1584, 1591, 1573
}
namespace SBStringList {
#pragma warning disable 1574, 1584, 1591, 1573
using System;
using SBStringList;
using SBUtils;
using SBConstants;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
class EElStringListError : ESecureBlackboxError {
	
	public EElStringListError(string Message) : base(Message) { }
	public EElStringListError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake) { }
	public EElStringListError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake) { }
}

/// <summary>
/// Every option setter calls Reset, so changing an option restarts tokenizing from the beginning of
/// the source string.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TElStringTokenizer {
	
	/// <summary>
	/// Index of the next character to read; GetNext and GetRest advance it, and Reset sets it to 0.
	/// </summary>
	protected int FPosition;
	/// <summary>
	/// Carries quote state across calls; cleared only by a closing quote or Reset.
	/// </summary>
	protected bool FInQuote;
	protected bool FReturnEmptyTokens;
	protected string FDelimiters;
	protected char FEscapeChar;
	protected char FOpeningQuote;
	protected char FClosingQuote;
	protected string FSourceString;
	protected bool FTrimQuotes;
	protected bool FTrimSpaces;
	
	/// <summary>
	/// Reads one token starting at FPosition. Characters inside quotes are copied without delimiter
	/// checks, and the quote chars themselves stay in the token. With CareForDelimiters false, as
	/// from GetRest, it reads to the end. Returns false with nothing read when already at the end.
	/// </summary>
	protected bool DoGetNext(bool CareForDelimiters, ref string Value) {
		TElStringTokenizer _this = this;
		bool Result = false;
		int StartPosition;
		bool AtStringEnd;
		System.Text.StringBuilder StrBld;
		Result = false;
		AtStringEnd = false;
		if (FPosition >= (FSourceString != null ? FSourceString.Length : 0))
			return Result;
		StartPosition = FPosition;
		StrBld = new System.Text.StringBuilder();
		while (true) {
			if (FPosition >= (FSourceString != null ? FSourceString.Length : 0))
				AtStringEnd = true;
			if (!AtStringEnd) {
				if (FInQuote) {
					// Inside quotes, an escape char before the closing quote is dropped and the
					// quote is copied as a literal without ending the quote; any other escape char
					// is kept.
					if (FSourceString[FPosition] == FEscapeChar) {
						if (FPosition + 1 < (FSourceString != null ? FSourceString.Length : 0) && FSourceString[FPosition + 1] == FClosingQuote)
							FPosition++;
					} else if (FSourceString[FPosition] == FClosingQuote) {
						FInQuote = false;
					}
					StrBld.Append(FSourceString[FPosition]);
					FPosition++;
					continue;
				} else {
					// Quoting works only when both quote chars are non-zero.
					if (FSourceString[FPosition] == FOpeningQuote && FClosingQuote != (char)0 && FOpeningQuote != (char)0) {
						FInQuote = true;
						StrBld.Append(FSourceString[FPosition]);
						FPosition++;
						continue;
					}
				}
			}
			// An unclosed quote at the end of the string still ends the token here.
			if (AtStringEnd || (CareForDelimiters && FDelimiters.IndexOf(FSourceString[FPosition]) >= 0)) {
				// Empty token: a delimiter at the token's start. Trace "a,,b" with delimiter ",":
				// tokens are "a", then "" if ReturnEmptyTokens is set (otherwise the second comma
				// is skipped), then "b". A trailing delimiter gives no final empty token, because
				// the next call sees the end and returns false.
				if (FPosition == StartPosition) {
					if (_this.ReturnEmptyTokens) {
						FPosition++;
						Result = true;
						break;
					} else {
						StrBld = new System.Text.StringBuilder();
						StartPosition = FPosition + 1;
						FPosition++;
						if (AtStringEnd)
							break;
						continue;
					}
				} else {
					// Steps past the delimiter so the next call starts after it.
					FPosition++;
					Result = true;
					break;
				}
			} else {
				StrBld.Append(FSourceString[FPosition]);
				FPosition++;
				continue;
			}
		}
		Value = StrBld.ToString();
		// Trimming applies only to a returned token; TrimSpaces runs before TrimQuotes, so quotes
		// behind spaces are still found.
		if (Result) {
			if (_this.TrimSpaces)
				Value = Value.Trim();
			if ((_this.TrimQuotes && (Value != null ? Value.Length : 0) >= 1)) {
				// Drops one trailing closing quote, only when at least two chars remain, then one
				// leading opening quote: "\"abc\"" becomes abc.
				if ((Value != null ? Value.Length : 0) >= 2 && Value[(Value != null ? Value.Length : 0) - 1] == FClosingQuote)
					Value = Value.Substring(0, (Value != null ? Value.Length : 0) - 1);
				if (Value[0] == FOpeningQuote)
					Value = Value.Substring(1, (Value != null ? Value.Length : 0) - 1);
			}
		}
		return Result;
	}

	
	protected void SetClosingQuote(char Value) {
		TElStringTokenizer _this = this;
		FClosingQuote = Value;
		_this.Reset();
	}
	
	protected void SetReturnEmptyTokens(bool Value) {
		TElStringTokenizer _this = this;
		FReturnEmptyTokens = Value;
		_this.Reset();
	}
	
	protected void SetDelimiters(string Value) {
		TElStringTokenizer _this = this;
		FDelimiters = Value;
		_this.Reset();
	}
	
	protected void SetEscapeChar(char Value) {
		TElStringTokenizer _this = this;
		FEscapeChar = Value;
		_this.Reset();
	}
	
	protected void SetOpeningQuote(char Value) {
		TElStringTokenizer _this = this;
		FOpeningQuote = Value;
		_this.Reset();
	}
	
	protected void SetSourceString(string Value) {
		TElStringTokenizer _this = this;
		FSourceString = Value;
		_this.Reset();
	}
	
	protected void SetTrimQuotes(bool Value) {
		TElStringTokenizer _this = this;
		FTrimQuotes = Value;
		_this.Reset();
	}
	
	protected void SetTrimSpaces(bool Value) {
		TElStringTokenizer _this = this;
		FTrimSpaces = Value;
		_this.Reset();
	}
	
	public char ClosingQuote
	{
		get
		{
			return FClosingQuote;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetClosingQuote(value);
		}
	}
	
	public bool ReturnEmptyTokens
	{
		get
		{
			return FReturnEmptyTokens;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetReturnEmptyTokens(value);
		}
	}
	
	public string Delimiters
	{
		get
		{
			return FDelimiters;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetDelimiters(value);
		}
	}
	
	public char EscapeChar
	{
		get
		{
			return FEscapeChar;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetEscapeChar(value);
		}
	}
	
	public char OpeningQuote
	{
		get
		{
			return FOpeningQuote;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetOpeningQuote(value);
		}
	}
	
	public string SourceString
	{
		get
		{
			return FSourceString;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetSourceString(value);
		}
	}
	
	public bool TrimQuotes
	{
		get
		{
			return FTrimQuotes;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetTrimQuotes(value);
		}
	}
	
	public bool TrimSpaces
	{
		get
		{
			return FTrimSpaces;
		}
		set
		{
			TElStringTokenizer _this = this;
			_this.SetTrimSpaces(value);
		}
	}

	
	/// <summary>
	/// With empty delimiters, GetNext returns the rest of the string as one token.
	/// </summary>
	public TElStringTokenizer() {
		FDelimiters = "";
		FSourceString = "";
	}

	
	public SBStringList.TElStringList GetAll() {
		TElStringTokenizer _this = this;
		SBStringList.TElStringList Result = new SBStringList.TElStringList();
		_this.GetAll(Result);
		return Result;
	}
	
	/// <summary>
	/// Starts from the current position, not from the beginning, and appends with Add, so a sorted
	/// ResultList holds the tokens in sorted order.
	/// </summary>
	public void GetAll(SBStringList.TElStringList ResultList) {
		TElStringTokenizer _this = this;
		string Value = null;
		while (true) {
			if (!_this.GetNext(ref Value))
				break;
			ResultList.Add(Value);
		}
	}
	
	public bool GetNext(ref string Value) {
		TElStringTokenizer _this = this;
		bool Result = _this.DoGetNext(true, ref Value);
		return Result;
	}
	
	/// <summary>
	/// Returns everything left from the current position as one token, trimmed as the options say.
	/// </summary>
	public bool GetRest(ref string Value) {
		TElStringTokenizer _this = this;
		bool Result = _this.DoGetNext(false, ref Value);
		return Result;
	}
	
	public void Reset() {
		FPosition = 0;
		FInQuote = false;
	}
}
#pragma warning restore 1574, 1584, 1591, 1573
}
