/*
 * Provides a virtual file system layer: an abstract adapter whose storage operations are left to
 * subclasses, entry-information records, a list that owns them, and VFS error codes, alongside
 * small X509 and HTTP constant holders. Callers open files through FileOpen, which registers each
 * returned handle in FOpenedFiles under FFileListLocker. FileClose unregisters a handle and then
 * hands it to DoCloseFile, and Destroy closes whatever is still registered. AdjustPath resolves
 * paths against BasePath through JoinPaths, which splits both paths into parts and collapses "."
 * and "..". EnumDirectoryEntries turns a mask into either a regex or a list of '|'-separated masks
 * and lets CollectDirectoryEntries fill an owned TElVFSEntryInformationList.
 */
using SBTypes;
using System;
using System.Runtime.InteropServices;
using SBUtils;
namespace SBX509
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBaseCertStorage : TSBControlBase
	{
		/// <summary>
		/// Lets derived storages place a certificate into a chain through the chain's own DoAdd
		/// member, which is not reachable from outside the assembly family.
		/// </summary>
		protected internal void AddToChain(TElX509CertificateChain Chain, TElX509Certificate Certificate)
		{
			Chain.DoAdd(Certificate);
		}
		
		public TElBaseCertStorage() : base()
		{
		}
		
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElX509Error : ESecureBlackboxError
	{
		public EElX509Error(string Message) : base(Message)
		{
		}
		
		/// <summary>
		/// Passes the message and code straight to ESecureBlackboxError; the other overloads differ
		/// only in which base constructor they forward to.
		/// </summary>
		public EElX509Error(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElX509Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
		
	}
}
namespace SBHTTPSConstants
{
	using SBUtils;
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Request kinds from FIRST to LAST (1..8) map onto HTTPCommandStrings at index code - 1,
		/// so POST (2) is at index 1; CUSTOM (0) has no entry there.
		/// </summary>
		public const int SB_HTTP_REQUEST_CUSTOM = 0;
		public const int SB_HTTP_REQUEST_FIRST = 1;
		public const int SB_HTTP_REQUEST_GET = 1;
		public const int SB_HTTP_REQUEST_POST = 2;
		public const int SB_HTTP_REQUEST_HEAD = 3;
		public const int SB_HTTP_REQUEST_OPTIONS = 4;
		public const int SB_HTTP_REQUEST_DELETE = 5;
		public const int SB_HTTP_REQUEST_TRACE = 6;
		public const int SB_HTTP_REQUEST_PUT = 7;
		public const int SB_HTTP_REQUEST_CONNECT = 8;
		public const int SB_HTTP_REQUEST_LAST = SB_HTTP_REQUEST_CONNECT;
		public static readonly byte[] HTTP10ByteArray = new byte[]{72, 84, 84, 80, 47, 49, 46, 48};
		public static readonly byte[] HTTP11ByteArray = new byte[]{72, 84, 84, 80, 47, 49, 46, 49};
		/// <summary>
		/// Holds the same bytes as HTTP10ByteArray and HTTP11ByteArray in that order, as separate
		/// array instances, so a version can be picked by index.
		/// </summary>
		public static readonly byte[][] HTTPVersionStrings = new byte[][]{
			new byte[]{72, 84, 84, 80, 47, 49, 46, 48}, new byte[]{72, 84, 84, 80, 47, 49, 46, 49}
		};

		/// <summary>
		/// Order must stay aligned with the SB_HTTP_REQUEST_* codes above, since lookups rely on
		/// position rather than on the names.
		/// </summary>
		public static readonly byte[][] HTTPCommandStrings = new byte[][]{
			SBUtils.__Global.BytesOfString("GET"), SBUtils.__Global.BytesOfString("POST"), SBUtils.__Global.BytesOfString("HEAD"), SBUtils.__Global.BytesOfString("OPTIONS"), SBUtils.__Global.BytesOfString("DELETE"), SBUtils.__Global.BytesOfString("TRACE"), SBUtils.__Global.BytesOfString("PUT"), SBUtils.__Global.BytesOfString("CONNECT")
		};

		/// <summary>
		/// Index 0 is Monday here, so an index taken from a Sunday-first day number must be shifted
		/// before lookup.
		/// </summary>
		public static readonly string[] WkDays = new string[]{
			"Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"
		};

		public static readonly string[] WeekDays = new string[]{
			"Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"
		};

		/// <summary>
		/// Index 0 is January, so a 1-based month number needs to be reduced by one before lookup.
		/// </summary>
		public static readonly string[] Months = new string[]{
			"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
		};
		public const string SInvalidDateTime = "Invalid date/time parameter";
		
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}
}
namespace SBCustomFSAdapter
{
	using SBUtils;
	using SBStrUtils;
	using SBStringList;
	using SBSharedResource;
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Open-mode bits are combined with OR, e.g. fileOpenRead | fileOpenWrite gives 3; FileOpen
		/// tests only the fileOpenCreate bit itself.
		/// </summary>
		public const int fileOpenRead = 0x0001;
		public const int fileOpenWrite = 0x0002;
		public const int fileOpenCreate = 0x0004;
		public const int fileOpenAppend = 0x0008;
		public const int fileOpenTruncate = 0x0010;
		public const int fileAttributeReadonly = 0x0001;
		public const int fileAttributeHidden = 0x0002;
		public const int fileAttributeSystem = 0x0004;
		public const int fileAttributeArchive = 0x0020;
		public const int fileAttributeSymlink = 0x0040;
		/// <summary>
		/// Flags telling SetEntryInformation which fields of the record to apply.
		/// </summary>
		public const int entryInfoAttributes = 0x0001;
		public const int entryInfoModifyDate = 0x0002;
		public const int entryInfoCreateDate = 0x0004;
		public const int entryInfoAccessDate = 0x0008;
		/// <summary>
		/// Equals 2 | 4 | 8 = 14, which FileSetTimes passes so that all three dates are applied
		/// together.
		/// </summary>
		public const int entryInfoAllFileDate = entryInfoModifyDate | entryInfoCreateDate | entryInfoAccessDate;
		/// <summary>
		/// Codes are built as facility plus flag plus a small number, e.g. FILE_NOT_FOUND = 102400
		/// + 1024 + 2 = 103426.
		/// </summary>
		public const int ERROR_FACILITY_VFS = 100 << 10;
		public const int ERROR_VFS_ERROR_FLAG = 1 << 10;
		public const int ERROR_VFS_CUSTOM_ERROR_FLAG = 2 << 10;
		public const int SB_VFS_ERROR_FILE_NOT_FOUND = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 2;
		public const int SB_VFS_ERROR_PATH_NOT_FOUND = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 3;
		public const int SB_VFS_ERROR_ACCESS_DENIED = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 5;
		public const int SB_VFS_ERROR_WRITE_PROTECT = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 19;
		public const int SB_VFS_ERROR_ERROR_CRC = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 23;
		public const int SB_VFS_ERROR_NOT_SUPPORTED = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 50;
		public const int SB_VFS_ERROR_INVALID_PARAMETER = ERROR_FACILITY_VFS + ERROR_VFS_ERROR_FLAG + 87;
		public const int SB_VFS_ERROR_NO_MEDIA = 104536;
		public const int SB_VFS_UNSPECIFIED_ERROR = ERROR_FACILITY_VFS + ERROR_VFS_CUSTOM_ERROR_FLAG + 0;
		public const string SFileSystemOperationFailed = "File system operation failed with error. Requested path is ";
		
		/// <summary>
		/// Always throws, so a call to it never returns; the path is appended to the fixed message
		/// text.
		/// </summary>
		public static void RaiseVFSAdapterError(int ErrorCode, string FileName)
		{
			throw new EElVFSAdapterError(SFileSystemOperationFailed + FileName, ErrorCode, 0);
		}
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElVFSAdapterError : ESecureBlackboxError
	{
		public EElVFSAdapterError(string Message) : base(Message)
		{
		}
		
		public EElVFSAdapterError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElVFSAdapterError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
		
	}
	/// <summary>
	/// Plain record describing one file system entry; the adapter fills it in GetEntryInformation
	/// and reads it in SetEntryInformation and the file-time helpers.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElVFSEntryInformation : TSBDisposableBase
	{
		protected int FAccessMode;
		protected int FAttributes;
		protected DateTime FDateAccessed;
		protected DateTime FDateCreated;
		protected DateTime FDateModified;
		protected TSBFileType FFileType;
		protected string FName;
		protected string FFullName;
		protected string FOwnerName;
		protected long FSize;
		/// <summary>
		/// Releases the three string fields before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FFullName);
			SBUtils.__Global.ReleaseString(ref FOwnerName);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies every field from Source, so afterwards this record describes the same entry;
		/// OwnerName goes through its property, which just stores the value.
		/// </summary>
		public void Assign(TElVFSEntryInformation Source)
		{
			TElVFSEntryInformation _self = this;
			this.FAccessMode = Source.AccessMode;
			this.FAttributes = Source.Attributes;
			this.FDateAccessed = Source.DateAccessed;
			this.FDateCreated = Source.DateCreated;
			this.FDateModified = Source.DateModified;
			this.FFileType = Source.FileType;
			this.FName = Source.Name;
			this.FFullName = Source.FullName;
			_self.OwnerName = Source.OwnerName;
			this.FSize = Source.Size;
		}
		
		public int AccessMode
		{
			get
			{
				return FAccessMode;
			}
			set
			{
				FAccessMode = value;
			}
		}
		
		public int Attributes
		{
			get
			{
				return FAttributes;
			}
			set
			{
				FAttributes = value;
			}
		}
		
		public DateTime DateAccessed
		{
			get
			{
				return FDateAccessed;
			}
			set
			{
				FDateAccessed = value;
			}
		}
		
		public DateTime DateCreated
		{
			get
			{
				return FDateCreated;
			}
			set
			{
				FDateCreated = value;
			}
		}
		
		public DateTime DateModified
		{
			get
			{
				return FDateModified;
			}
			set
			{
				FDateModified = value;
			}
		}
		
		public TSBFileType FileType
		{
			get
			{
				return FFileType;
			}
			set
			{
				FFileType = value;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		
		public string FullName
		{
			get
			{
				return FFullName;
			}
			set
			{
				FFullName = value;
			}
		}
		
		public string OwnerName
		{
			get
			{
				return FOwnerName;
			}
			set
			{
				FOwnerName = value;
			}
		}
		
		public long Size
		{
			get
			{
				return FSize;
			}
			set
			{
				FSize = value;
			}
		}
		
	}
	/// <summary>
	/// Owns its items: Destroy frees each entry, so entries added to FList must not be freed
	/// elsewhere.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElVFSEntryInformationList : TSBDisposableBase
	{
		/// <summary>
		/// Exposed to the adapter so CollectDirectoryEntries can append entries directly into it.
		/// </summary>
		protected internal ArrayList FList;
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		protected internal TElVFSEntryInformation GetItem(int index)
		{
			// The as-cast yields null for an element that is not an entry record; an out-of-range
			// index throws from ArrayList.
			TElVFSEntryInformation result = (FList[index] as TElVFSEntryInformation);
			return result;
		}
		
		public TElVFSEntryInformationList() : base()
		{
			FList = new ArrayList();
		}
		
		public override void Destroy()
		{
			// Each item is freed before the list itself, so nothing the list owns outlives it.
			if (FList != null)
			{
				{
					int stop13 = FList.Count - 1;
					for (int i = 0; i <= stop13; i++)
					{
						(FList[i] as TElVFSEntryInformation).Free();
					}
				}
			}
			object ListObj = FList;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			FList = (ArrayList)ListObj;
			base.Destroy();
		}
		
		public int Count
		{
			get
			{
				TElVFSEntryInformationList _self = this;
				int result = _self.GetCount();
				return result;
			}
		}
		
		public TElVFSEntryInformation this[int index]
		{
			get
			{
				TElVFSEntryInformationList _self = this;
				TElVFSEntryInformation result = _self.GetItem(index);
				return result;
			}
		}
		
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[SBTypes.PopulateAsyncMethods(true)]
	public abstract class TElCustomFileSystemAdapter : TSBControlBase
	{
		/// <summary>
		/// Stored without a trailing separator; SetBasePath removes one when present.
		/// </summary>
		protected string FBasePath;
		protected bool FCaseSensitive;
		/// <summary>
		/// Handles returned by FileOpen, guarded by FFileListLocker because opens and closes may
		/// come from several threads.
		/// </summary>
		protected ArrayList FOpenedFiles;
		protected TElSharedResource FFileListLocker;
		protected char FPathSeparator;
		/// <summary>
		/// A zero char disables the second separator; every separator test checks for zero before
		/// comparing.
		/// </summary>
		protected char FPathSeparator2;
		protected abstract int DoOpenFile(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle);
		protected abstract void DoCloseFile(object FileHandle);
		protected abstract bool CollectDirectoryEntries(string Path, string SubPath, string RegexValue, TElStringList MaskList, bool Recursive, ArrayList List);
		/// <summary>
		/// Scans from the end for the last separator, so "dir\sub\file.txt" gives DirName "dir\sub"
		/// and FileName "file.txt"; with no separator DirName is "" and FileName is the whole path.
		/// </summary>
		protected virtual void SplitPath(string Path, ref string DirName, ref string FileName)
		{
			int fp = 0;
			{
				int stop14 = (Path != null ? Path.Length : 0) - 1;
				for (int i = stop14; i >= 0; i--)
				{
					if (Path[i] == FPathSeparator || FPathSeparator2 != 0 && Path[i] == FPathSeparator2)
					{
						fp = i;
						break;
					}
				}
			}
			if (fp == 0)
			{
				DirName = "";
				FileName = Path;
			}
			else
			{
				DirName = Path.Substring(0, fp);
				FileName = Path.Substring(fp + 1, Path.Length - fp - 1);
			}
		}
		
		/// <summary>
		/// Absolute means starting with either separator, or a letter followed by a colon in a
		/// string longer than two chars, e.g. "c:\x" after upper-casing; null or empty gives false.
		/// </summary>
		protected virtual bool IsAbsolutePath(string Path)
		{
			string TmpPath;
			bool result = true;
			if (Path == null || Path.Length == 0)
			{
				result = false;
				return result;
			}
			if (Path[0] == FPathSeparator || FPathSeparator2 != 0 && Path[0] == FPathSeparator2)
			{
				return result;
			}
			TmpPath = Path.ToUpper();
			if (Path.Length > 2 && TmpPath[0] >= 65 && TmpPath[0] <= 90 && TmpPath[1] == ':')
			{
				return result;
			}
			result = false;
			return result;
		}
		
		/// <summary>
		/// Only drops the handle from the registry under the write lock; closing the handle itself
		/// is left to DoCloseFile. An unknown handle is ignored because IndexOf returns -1.
		/// </summary>
		protected virtual void ReleaseHandle(object FileHandle)
		{
			int n;
			if (!(IsAccessible()))
			{
				return;
			}
			if (FileHandle == null)
			{
				return;
			}
			FFileListLocker.WaitToWrite();
			try
			{
				n = FOpenedFiles.IndexOf(FileHandle);
				if (n >= 0)
				{
					FOpenedFiles.RemoveAt(n);
				}
			}
			finally
			{
				FFileListLocker.Done();
			}
		}
		
		/// <summary>
		/// Strips a single trailing separator, so "C:\data\" is stored as "C:\data"; null or empty
		/// becomes "".
		/// </summary>
		protected void SetBasePath(string Value)
		{
			if (Value == null || Value.Length == 0)
			{
				FBasePath = "";
			}
			else if (Value[Value.Length - 1] == FPathSeparator || FPathSeparator2 != 0 && Value[Value.Length - 1] == FPathSeparator2)
			{
				FBasePath = Value.Substring(0, Value.Length - 1);
			}
			else
			{
				FBasePath = Value;
			}
		}
		
		protected virtual void SetCaseSensitive(bool Value)
		{
			FCaseSensitive = Value;
		}
		
		private int FindDirectorySeparator(string Path, int Start)
		{
			// Both separators are searched and the nearer one is returned, so in "a/b\c" starting
			// at 0 the slash at index 1 is found before the backslash at index 3.
			int result = Path.IndexOf(FPathSeparator, Start);
			if (FPathSeparator2 != 0)
			{
				int result2 = Path.IndexOf(FPathSeparator2, Start);
				if (result2 >= 0 && (result < 0 || result2 < result))
				{
					result = result2;
				}
			}
			if (result < 0)
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Appends each separator-delimited part to List and counts them. A leading separator
		/// (found at index 0) is skipped, while any later first separator resets sp to -1 so
		/// parsing starts at the first char. Tracing "a\b\c": parts "a", "b", "c", Count 3; a
		/// trailing separator adds no empty part.
		/// </summary>
		private void SplitPathIntoParts(string Path, TElStringList List, out int Count)
		{
			int sp;
			int np;
			string P;
			TElCustomFileSystemAdapter _self = this;
			Count = 0;
			if (Path == null || Path.Length == 0)
			{
				return;
			}
			sp = _self.FindDirectorySeparator(Path, 0);
			// When the first separator is not at index 0, the path has no leading separator and
			// the first part starts at char 0.
			if (sp > 0)
			{
				sp = -1;
			}
			do
			{
				{
					np = _self.FindDirectorySeparator(Path, sp + 1);
					if (np >= 0)
					{
						P = Path.Substring(sp + 1, np - sp - 1);
						List.Add(P);
						Count++;
						sp = np;
					}
					else if (sp < Path.Length - 1)
					{
						P = Path.Substring(sp + 1);
						List.Add(P);
						Count++;
					}
				}
			} while (!(np < 0));
		}
		
		/// <summary>
		/// Returns the index of the first "." or ".." in the list with Kind 0 or 1 respectively, or
		/// -1 when neither occurs.
		/// </summary>
		private int FindDotOrDotdot(TElStringList List, out int Kind)
		{
			int result = -1;
			Kind = 0;
			{
				int stop15 = List.Count - 1;
				for (int i = 0; i <= stop15; i++)
				{
					if (List[i] == ".")
					{
						Kind = 0;
						result = i;
						return result;
					}
					else if (List[i] == "..")
					{
						Kind = 1;
						result = i;
						return result;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// True only for a two-char string of a letter and a colon, e.g. "c:" but not "c:x" or
		/// "1:".
		/// </summary>
		private bool IsDriveLetter(string S)
		{
			bool result = S != null && S.Length == 2 && char.ToUpper(S[0]) >= 65 && char.ToUpper(S[0]) <= 90 && S[1] == ':';
			return result;
		}
		
		/// <summary>
		/// Both paths are split into one list, with pBase holding how many parts came from Base.
		/// With Lock set, a ".." may only remove a part at index pBase or later, so resolution
		/// cannot climb above Base: Base "\root\dir" plus "..\x" gives "\root\dir\x", whereas
		/// without Lock it gives "\root\x".
		/// </summary>
		protected string JoinPaths(string Base, string Relative, bool Lock)
		{
			TElCustomFileSystemAdapter _self = this;
			TElStringList BaseList;
			int pBase;
			int pRel;
			int pParent;
			int Kind;
			string P = "";
			BaseList = new TElStringList();
			try
			{
				_self.SplitPathIntoParts(Base, BaseList, out pBase);
				_self.SplitPathIntoParts(Relative, BaseList, out pRel);
				if (!(Lock))
				{
					// Clearing pBase lets ".." remove any earlier part, including those that came
					// from Base.
					pBase = 0;
				}
				// Removes one "." or ".." per pass until none remain; a ".." never removes a
				// drive-letter part, so "C:\..\x" keeps "C:".
				do
				{
					{
						pParent = _self.FindDotOrDotdot(BaseList, out Kind);
						if (pParent >= 0)
						{
							BaseList.RemoveAt(pParent);
							if (Kind == 1 && pParent - 1 >= 0 && !(_self.IsDriveLetter(BaseList[pParent - 1])) && pParent - 1 >= pBase)
							{
								BaseList.RemoveAt(pParent - 1);
							}
						}
					}
				} while (!(pParent < 0));
				// A leading separator is added unless the path begins with a drive letter; an
				// empty result therefore becomes just the separator.
				if (BaseList.Count == 0 || !(_self.IsDriveLetter(BaseList[0])))
				{
					P = new string(FPathSeparator, 1);
				}
				{
					int stop16 = BaseList.Count - 1;
					for (int i = 0; i <= stop16; i++)
					{
						if (i < BaseList.Count - 1)
						{
							P = P + BaseList[i] + new string(FPathSeparator, 1);
						}
						else
						{
							P += BaseList[i];
						}
					}
				}
				// A bare drive such as "C:" gets a separator appended, giving "C:\".
				if (_self.IsDriveLetter(P))
				{
					P += new string(FPathSeparator, 1);
				}
			}
			finally
			{
				object BaseListObj = BaseList;
				SBUtils.__Global.FreeAndNil(ref BaseListObj);
				BaseList = (TElStringList)BaseListObj;
			}
			return P;
		}
		
		/// <summary>
		/// Base parts are locked only when BasePath is non-empty, so ".." cannot leave the base
		/// directory.
		/// </summary>
		protected virtual string AdjustPath(string Path)
		{
			TElCustomFileSystemAdapter _self0 = this;
			TElCustomFileSystemAdapter _self1 = this;
			string result = _self1.JoinPaths(_self0.BasePath, Path, (_self0.BasePath != null ? _self0.BasePath.Length : 0) > 0);
			return result;
		}
		
		/// <summary>
		/// Matching follows the adapter's CaseSensitive setting.
		/// </summary>
		public virtual bool NameMatchesMask(string Path, string Mask)
		{
			TElCustomFileSystemAdapter _self = this;
			bool result = SBStrUtils.__Global.FilenameMatchesMask(Path, Mask, _self.CaseSensitive);
			return result;
		}
		
		/// <summary>
		/// Returns 0 whenever DoOpenFile yields a non-null handle, regardless of DoOpenFile's own
		/// return code; otherwise that code is returned. Without the create flag, a missing file
		/// gives FILE_NOT_FOUND without calling DoOpenFile.
		/// </summary>
		public int FileOpen(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle)
		{
			int result;
			if (!IsAccessible())
			{
				result = __Global.SB_VFS_ERROR_NO_MEDIA;
				return result;
			}
			if ((OpenMode & __Global.fileOpenCreate) == __Global.fileOpenCreate || FileExists(Path))
			{
				FileHandle = null;
				result = DoOpenFile(Path, OpenMode, ShareMode, ref FileHandle);
				// Only handles that were actually produced are registered, so Destroy can close
				// them later.
				if (FileHandle != null)
				{
					FFileListLocker.WaitToWrite();
					try
					{
						FOpenedFiles.Add(FileHandle);
					}
					finally
					{
						FFileListLocker.Done();
					}
					result = 0;
				}
			}
			else
			{
				result = __Global.SB_VFS_ERROR_FILE_NOT_FOUND;
			}
			return result;
		}
		
		/// <summary>
		/// Unregistration comes first, so the handle is no longer listed when DoCloseFile runs.
		/// </summary>
		public void FileClose(object FileHandle)
		{
			ReleaseHandle(FileHandle);
			DoCloseFile(FileHandle);
		}
		
		public abstract int GetFileStream(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref System.IO.Stream FileStream);
		
		public abstract bool FileExists(string Path);
		
		/// <summary>
		/// The three times are written only when GetEntryInformation returns 0; otherwise the
		/// caller's values stay as they were.
		/// </summary>
		public virtual int FileGetTimes(string Path, ref DateTime CreationTime, ref DateTime ModificationTime, ref DateTime LastAccessTime)
		{
			TElVFSEntryInformation EI = new TElVFSEntryInformation();
			int _result;
			try
			{
				_result = GetEntryInformation(Path, EI);
				if (_result == 0)
				{
					CreationTime = EI.DateCreated;
					ModificationTime = EI.DateModified;
					LastAccessTime = EI.DateAccessed;
				}
			}
			finally
			{
				object EIObj = EI;
				SBUtils.__Global.FreeAndNil(ref EIObj);
				EI = (TElVFSEntryInformation)EIObj;
			}
			return _result;
		}
		
		/// <summary>
		/// The record is passed with entryInfoAllFileDate so that only its three dates are applied.
		/// </summary>
		public virtual int FileSetTimes(string Path, DateTime CreationTime, DateTime ModificationTime, DateTime LastAccessTime)
		{
			TElVFSEntryInformation EI = new TElVFSEntryInformation();
			try
			{
				EI.DateCreated = CreationTime;
				EI.DateModified = ModificationTime;
				EI.DateAccessed = LastAccessTime;
				return SetEntryInformation(Path, EI, __Global.entryInfoAllFileDate);
			}
			finally
			{
				object EIObj = EI;
				SBUtils.__Global.FreeAndNil(ref EIObj);
				EI = (TElVFSEntryInformation)EIObj;
			}
		}
		
		/// <summary>
		/// Copies in 1 MiB blocks until a read returns 0 or a write comes up short. A 2.5 MiB file
		/// takes reads of 1 MiB, 1 MiB, 0.5 MiB and then 0, and a short write ends the loop with
		/// SB_VFS_UNSPECIFIED_ERROR.
		/// </summary>
		public virtual int FileCopy(string FromName, string ToName)
		{
			TElCustomFileSystemAdapter _self = this;
			object SrcFile = null;
			object DstFile = null;
			byte[] TmpBuf = null;
			int BytesRead = 0;
			int BytesWritten = 0;
			int result = _self.FileOpen(FromName, __Global.fileOpenRead, TSBFileShareMode.ssmDenyWrite, ref SrcFile);
			if (result != 0)
			{
				return result;
			}
			try
			{
				// If the destination fails to open, its code is returned and the outer finally
				// still closes the source.
				result = _self.FileOpen(ToName, __Global.fileOpenCreate, TSBFileShareMode.ssmDenyWrite, ref DstFile);
				if (result != 0)
				{
					return result;
				}
				try
				{
					int BlockSize = 1048576;
					SBUtils.__Global.SetLength(ref TmpBuf, BlockSize);
					do
					{
						BytesRead = FileRead(SrcFile, TmpBuf, 0, BlockSize);
						if (BytesRead > 0)
						{
							BytesWritten = FileWrite(DstFile, TmpBuf, 0, BytesRead);
						}
						else
						{
							BytesWritten = 0;
						}
					} while (!(BytesRead == 0 || BytesWritten < BytesRead));
					if (BytesWritten < BytesRead)
					{
						result = __Global.SB_VFS_UNSPECIFIED_ERROR;
					}
					else
					{
						result = 0;
					}
				}
				finally
				{
					// The buffer is released and the destination closed before the source, which
					// the outer finally closes last.
					SBUtils.__Global.ReleaseArray(ref TmpBuf);
					_self.FileClose(DstFile);
				}
			}
			finally
			{
				_self.FileClose(SrcFile);
			}
			return result;
		}
		
		public abstract int FileRead(object FileHandle, byte[] Buffer, int Index, int Size);
		
		public abstract int FileWrite(object FileHandle, byte[] Buffer, int Index, int Size);
		
		public abstract long FileGetSize(object FileHandle);
		
		public abstract void FileSetSize(object FileHandle, long NewSize);
		
		public abstract long FileGetPosition(object FileHandle);
		
		public abstract long FileSeek(object FileHandle, long Position, TSBFileSeekOrigin Origin);
		
		public abstract int FileDelete(string Path);
		
		public abstract int FileMove(string FromName, string ToName);
		
		public abstract int WriteFileTag(string Path, string TagName, string TagValue);
		
		public abstract int ReadFileTag(string Path, string TagName, ref string TagValue);
		
		public abstract int DeleteFileTag(string Path, string TagName);
		
		public abstract bool DirectoryExists(string Path);
		
		public abstract int DirectoryMake(string Path);
		
		public abstract int DirectoryRemove(string Path);
		
		/// <summary>
		/// Fails with NO_MEDIA when inaccessible, INVALID_PARAMETER for an empty mask, and
		/// PATH_NOT_FOUND when the directory is missing. EntryInfos is set to null once the mask is
		/// accepted, and on a failed collection the new list is freed and EntryInfos ends up null.
		/// </summary>
		public virtual int EnumDirectoryEntries(string Path, string Mask, bool Recursive, ref TElVFSEntryInformationList EntryInfos)
		{
			string AdjPath;
			TElStringList MaskList = null;
			TElStringTokenizer MaskTokz = null;
			string RegexValue;
			int result;
			if (!(IsAccessible()))
			{
				result = __Global.SB_VFS_ERROR_NO_MEDIA;
				return result;
			}
			if (Mask == null || Mask.Length == 0)
			{
				result = __Global.SB_VFS_ERROR_INVALID_PARAMETER;
				return result;
			}
			EntryInfos = null;
			if (DirectoryExists(Path))
			{
				AdjPath = AdjustPath(Path);
				EntryInfos = new TElVFSEntryInformationList();
				// A case-insensitive "regex:" prefix makes the rest a regex; the length check
				// keeps Substring(0, 6) in range.
				if (Mask.Length > 5 && Mask.Substring(0, 6).ToLower().Equals("regex:"))
				{
					RegexValue = Mask.Substring(6, Mask.Length - 6);
					MaskList = null;
				}
				else
				{
					RegexValue = "";
					// Plain masks are split on '|', so "*.txt|*.doc" becomes two masks.
					MaskTokz = new TElStringTokenizer();
					MaskTokz.Delimiters = "|";
					MaskTokz.SourceString = Mask;
					MaskList = MaskTokz.GetAll();
				}
				if (CollectDirectoryEntries(AdjPath, "", RegexValue, MaskList, Recursive, EntryInfos.FList))
				{
					result = 0;
				}
				else
				{
					result = __Global.SB_VFS_ERROR_FILE_NOT_FOUND;
				}
				object Obj;
				if (MaskList != null)
				{
					Obj = MaskList;
					SBUtils.__Global.FreeAndNil(ref Obj);
					MaskList = (TElStringList)Obj;
				}
				if (result != 0 && EntryInfos != null)
				{
					Obj = EntryInfos;
					SBUtils.__Global.FreeAndNil(ref Obj);
					EntryInfos = (TElVFSEntryInformationList)Obj;
				}
			}
			else
			{
				result = __Global.SB_VFS_ERROR_PATH_NOT_FOUND;
			}
			return result;
		}
		
		/// <summary>
		/// The base version reports success (0) without touching EntryInfo.
		/// </summary>
		public virtual int GetEntryInformation(string Path, TElVFSEntryInformation EntryInfo)
		{
			int result = 0;
			return result;
		}
		
		/// <summary>
		/// The base version reports success (0) and applies nothing.
		/// </summary>
		public virtual int SetEntryInformation(string Path, TElVFSEntryInformation EntryInfo, int InfoFlags)
		{
			int result = 0;
			return result;
		}
		
		public abstract TElCustomFileSystemAdapter Clone();
		
		/// <summary>
		/// The base version always reports true; FileOpen, ReleaseHandle and EnumDirectoryEntries
		/// check it first.
		/// </summary>
		public virtual bool IsAccessible()
		{
			bool result = true;
			return result;
		}
		
		public bool CaseSensitive
		{
			get
			{
				return FCaseSensitive;
			}
			set
			{
				SetCaseSensitive(value);
			}
		}
		
		public string BasePath
		{
			get
			{
				return FBasePath;
			}
			set
			{
				TElCustomFileSystemAdapter _self = this;
				_self.SetBasePath(value);
			}
		}
		
		public char PathSeparator
		{
			get
			{
				return FPathSeparator;
			}
			set
			{
				FPathSeparator = value;
			}
		}
		
		public char PathSeparator2
		{
			get
			{
				return FPathSeparator2;
			}
			set
			{
				FPathSeparator2 = value;
			}
		}
		
		/// <summary>
		/// Defaults to backslash as the main separator and slash as the second, so both styles are
		/// accepted in paths.
		/// </summary>
		public TElCustomFileSystemAdapter() : base()
		{
			TElCustomFileSystemAdapter _self = this;
			FPathSeparator = '\\';
			FPathSeparator2 = '/';
			FBasePath = "";
			FOpenedFiles = new ArrayList();
			FFileListLocker = new TElSharedResource();
		}
		
		public override void Destroy()
		{
			TElCustomFileSystemAdapter _self = this;
			// Closes the most recently opened handle first; each entry is removed before it is
			// closed, so the loop shrinks the list by one per pass even when IsAccessible is false.
			while (FOpenedFiles.Count > 0)
			{
				object Handle = FOpenedFiles[FOpenedFiles.Count - 1];
				FOpenedFiles.RemoveAt(FOpenedFiles.Count - 1);
				_self.FileClose(Handle);
			}
			// The registry and its lock are freed only after every remaining handle has been
			// closed.
			object Obj = FOpenedFiles;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FOpenedFiles = (ArrayList)Obj;
			Obj = FFileListLocker;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FFileListLocker = (TElSharedResource)Obj;
			base.Destroy();
		}
	}
}
