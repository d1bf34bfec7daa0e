/*
 * Converts between Unicode code points and single- or multi-byte charsets, and also supplies a
 * UTF-8/UTF-16 string converter and port-knock error and entry types. Table charsets assemble
 * their conversion table from numbered base64 resource strings, cache it in a shared list keyed by
 * resource ID, and build the reverse table on construction when it is missing. Mixed charsets hold
 * up to 16 child charsets and try them in order, while converting charsets delegate to one base
 * charset and remap its byte pairs. Each charset class has a singleton metaclass that creates
 * instances with the same three constructor shapes. ASCII and ISO-8859-1 pass their metaclass to
 * RegisterCharset in static constructors.
 */
namespace SBChSConvBase
{
	using System;
	using System.Text;
	using System.IO;
	using System.Reflection;
	
	using SBUnicode;
	using SBStrUtils;
	using SBUtils;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public partial class TPlTableCharset : TPlCharset
	{
		/// <summary>
		/// Table used by CanConvert and ConvertFromUCS; constructors fill it, and FinalizeCharset
		/// sets it back to the nil table.
		/// </summary>
		private TPlConversionTable fTable;

		#region Вспомогательные функции

		/// <summary>
		/// Returns the conversion table for GetResID(), loading it from embedded resources on first
		/// use and caching it in the shared ConversionTablesHashTable. The cached table is looked
		/// up under a short lock first, before any loading is attempted.
		/// </summary>
		protected TPlConversionTable GetConversionTableFromResource()
		{
			System.Reflection.Assembly assembly;
			 System.Resources.ResourceManager manager;
			Stream _x=null;
			// The result is discarded; only the call's effect matters before the shared list is
			// locked below.
			GetMetaClass().GetConversionTablesHashTable();
			object o=null;
			int ind1;


			string resid=GetResID();
			lock (__Global.ConversionTablesHashTable)
			{
				ind1 =__Global.ConversionTablesHashTable.IndexOf(resid);
				if (ind1 >= 0)
					o = (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(ind1);
				else
					o = null;
			}
			if (o == null)
			{
				// Second lookup under the monitor: another thread may have loaded and added this
				// ID between the first lock and here, so checking again avoids loading twice and
				// adding a duplicate entry.
				System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
				try
				{
  					ind1 =__Global.ConversionTablesHashTable.IndexOf(resid);
					if (ind1 >= 0)
						o = (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(ind1);
					else
						o = null;
					if (o == null)
					{
						assembly = typeof(TPlTableCharset).GetTypeInfo().Assembly;
						// Resources are looked up in the assembly that defines TPlTableCharset.
						manager = new System.Resources.ResourceManager("MivaZo.SecureBlackbox.Unicode.NET_WinRT", assembly);
						string s;
						int  i;
						byte [] b;
						try
						{
							// Keys are the ID, a colon and an index from 1, so ID "X" reads "X:1",
							// "X:2" and so on; each value is base64-decoded and appended in order,
							// and the first missing (null) or empty value ends the loop.
							i=1;
							_x=null;
							while (true)
							{
								try
								{
									s= manager.GetString(resid+":"+SBStrUtils.__Global.IntToStr(i));
								}
								catch(System.Exception )
								{
									// Это признак конца строк ресурса
									break;
								}
								if (s?.Length > 0)
								{
									if (_x == null)
										_x =new MemoryStream();
									b=SBEncoding.__Global.Base64DecodeArray(s);
									_x.Write(b,0,b.Length);
								}
								else
									break;
								i++;
							}
						}
						catch (System.Exception e)
						{
							// Any failure while reading or decoding the parts, including a bad
							// base64 string, is wrapped with the ID.
							throw new  System.Exception("Charset ID: \""+resid+"\" not defined in resource",e);
						}
						// Still null means even the first part was missing or empty.
						if (_x == null)
							throw new  System.Exception("Charset ID: \""+resid+"\" not defined in resource");
						// Rewind so the table parser reads from the first decoded byte.
						_x.Position=0;
						// Parts decoding to zero bytes give the nil table, which is returned but
						// not cached, so the next call reads the resources again.
						if (_x.Length == 0)
						{
							o=__Global.cNilConvTable;
						}
						else
						{
							o = MakeConversionTableFromStream(_x);

							// Only parsed tables are cached; this runs while the monitor is still
							// held, so a table is added under a given ID at most once.
							__Global.ConversionTablesHashTable.AddObject(resid, (TPlConversionTable)o);
							if (_x != null) _x.Dispose();
						}
					}
					else
						o = (TPlConversionTable)o;
				}
				finally
				{
					System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);
				}
			}
			else
				o = (TPlConversionTable)o;
			return (TPlConversionTable)o;
		}

		/// <summary>
		/// Never loads from resources: if the shared list does not exist or this ID has not been
		/// loaded yet, the nil table comes back.
		/// </summary>
		protected TPlConversionTable GetConversionTableFromCache()
		{
			int ind;
			string resid;
            if (__Global.ConversionTablesHashTable == null)
                return __Global.cNilConvTable;
			resid=GetResID();
			lock (__Global.ConversionTablesHashTable)
			{
				ind =__Global.ConversionTablesHashTable.IndexOf(resid);
				if (ind >= 0)
					return (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(ind);
				else
					return (TPlConversionTable)__Global.cNilConvTable;
			}
		}

		#endregion

		/// <summary>
		/// These static helpers always call the TPlTableCharset metaclass singleton, not the
		/// metaclass of a derived charset.
		/// </summary>
		protected internal static bool AllowSerializationData()
		{
			return TPlTableCharset.MetaClass.fInstance.AllowSerializationData();
		}

		protected internal static TPlConversionTable MakeConversionTableFromStream(Stream Stream)
		{
			return TPlTableCharset.MetaClass.fInstance.MakeConversionTableFromStream(Stream);
		}

		protected internal static bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
		{
			return TPlTableCharset.MetaClass.fInstance.IsEqualConversionTables(Tab1, Tab2);
		}

		/// <summary>
		/// Default is an empty array; TPlASCII overrides it.
		/// </summary>
		protected internal virtual byte[] GetAdditionalFromUCS()
		{
			byte []result = null;
			SBUtils.__Global.SetLength(ref result, 0);
			return result;
		}

		/// <summary>
		/// Unlike the static helpers, this asks the instance's own metaclass, so a derived
		/// metaclass can turn resource loading off.
		/// </summary>
		protected internal virtual TPlConversionTable GetConversionTable()
		{
			if ((GetMetaClass() as TPlTableCharset.MetaClass).AllowSerializationData()) 
				return GetConversionTableFromResource();
			else
				return __Global.cNilConvTable;
		}

		/// <summary>
		/// Drops the cached table for this ID under the monitor, so the next
		/// GetConversionTableFromResource reads the resources again; does nothing when the shared
		/// list does not exist.
		/// </summary>
		protected internal override void FinalizeCharset()
		{
			string resid;
            if (__Global.ConversionTablesHashTable == null)
                return;
            System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
			try
			{
				resid=GetResID();
				__Global.ConversionTablesHashTable.Remove(resid as object);
				fTable = __Global.cNilConvTable;
			}
			finally
			{
				System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);
			}
		}

		/// <summary>
		/// If fTable already differs from the nil table, it is kept and nothing is loaded. After
		/// loading, a table with pages but no reverse items gets them from GenerateBackTable.
		/// </summary>
		public TPlTableCharset():base()
		{
			if (!(GetMetaClass() as TPlTableCharset.MetaClass).IsEqualConversionTables(fTable, __Global.cNilConvTable))
				return;
			fTable = GetConversionTable();
			if ((GetMetaClass() as TPlTableCharset.MetaClass).IsEqualConversionTables(fTable, __Global.cNilConvTable))
				return;
			if ((fTable.BackItemsCount == 0) && (fTable.Pages != null))
				GenerateBackTable();
		}

		/// <summary>
		/// The shift is set only after the full table setup done by the parameterless constructor.
		/// </summary>
		public TPlTableCharset(int Shift):this()
		{
			fShift = Shift;
		}

		/// <summary>
		/// NoInit skips resource loading and takes only an already cached table, or the nil table.
		/// </summary>
		public TPlTableCharset(bool NoInit):base(NoInit)
		{
			if (!NoInit)
				fTable = GetConversionTableFromCache();
		}

		/// <summary>
		/// Code points up to MaxDirectMapped map to the byte Char + fShift and are valid only if
		/// that lands in 0..255; with MaxDirectMapped 0x7F and fShift 0x80, 0x7F gives 0xFF
		/// (valid). Other code points below BackItemsCount use ToSingleByte: one byte per code
		/// point (0 = unmapped) for tables with fewer than 2 pages, otherwise a page index and byte
		/// pair at Char*2 and Char*2+1.
		/// </summary>
		public override bool CanConvert(uint Char)
		{
			bool result = Char < fTable.BackItemsCount || Char <= fTable.MaxDirectMapped;
			if (result)
			{
				if (Char <= fTable.MaxDirectMapped)
					result = ((int)Char + fShift >= 0 && (int)Char + fShift <= 0xFF);
				else
					if (fTable.PagesCount < 2)
						result = !(fTable.ToSingleByte[Char] == 0);
					else
						result =  (fTable.ToSingleByte[Char * 2 + 0] > (int)0) || (fTable.ToSingleByte[Char * 2 + 1] != 0);
			} 
			return result;
		}

		/// <summary>
		/// Returns the number of bytes written to Buffer, or -1 when the code point has no mapping.
		/// Char 0 is always written directly.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			byte [] Data = new byte[1];
			int pos;
			byte [] str = new byte[32];
			int length;

			if(Char == 0 || Char <= fTable.MaxDirectMapped)
			{
				length = 1;
				Data[0] = (byte)((int)Char + fShift);
				Buffer.Put(Data, 0, 1);
			}
			else
				if (Char < fTable.BackItemsCount)
				{
					length = -1;
					if (fTable.PagesCount < 2)
					{
						Data[0] = fTable.ToSingleByte[Char];
						if (Data[0] != 0)
						{
							length = 1;
							Data[0] = (byte)(Data[0] + (byte)fShift);
							Buffer.Put(Data, 0, 1);
						}
					}
					else
					{
						// Walks the page chain backwards from the final byte and fills str from
						// its end, so the bytes come out in order. Example: entry (pos 3, byte
						// 0x41) with Pages[3] holding (0x81, 0): pass one writes 0x41 at str[31]
						// and loads 0x81 and pos 0; the byte is nonzero, so pass two writes 0x81
						// at str[30]; if Pages[0] holds (0, 0) the loop ends with length 2 and
						// output 0x81 0x41. The scratch array holds at most 32 bytes.
						pos = fTable.ToSingleByte[Char * 2 + 0];
						Data[0] = fTable.ToSingleByte[Char * 2 + 1];
						length = 0;
						while (!(pos <= 0 && (Data[0] == 0)))
						{
							length ++;
							str[32-length] = (byte)(Data[0] + fShift);
							Data[0] = fTable.Pages[pos].PriorPageChar;
							pos = fTable.Pages[pos].PriorPageIndex;
						}
						if (length > 0)
							Buffer.Put(str, 32-length, length);
						else
							length = -1;
					}
				}
				else
				{
					length = -1;
				}
			return length;
		}

		/// <summary>
		/// Constructors cast the result to TPlTableCharset.MetaClass, so metaclasses of derived
		/// charsets must derive from it.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlTableCharset.MetaClass.fInstance;
		}



        #region MetaClass

		[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlCharset.MetaClass
		{
			/// <summary>
			/// Singleton returned by Instance and by GetMetaClass.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlTableCharset);
				}
			}

			protected internal override bool AllowSerializationData()
			{
				bool result;
				result = true;
				return result;
			}

			protected internal virtual bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
			{
				bool result;
				// Pages and ToSingleByte are compared with ==, which for arrays means the same
				// instance, not equal contents.
				result = Tab1.MaxDirectMapped == Tab2.MaxDirectMapped && Tab1.PagesCount == Tab2.PagesCount && Tab1.Pages ==  Tab2.Pages && Tab1.BackItemsCount == Tab2.BackItemsCount && Tab1.ToSingleByte == Tab2.ToSingleByte;
				return result;
			}


			#region Implementation of IPlMetaClass

			/// <summary>
			/// The three factory overloads match the three constructors; mixed and converting
			/// charsets create their children through them.
			/// </summary>
			public override object @new()
			{
				return new TPlTableCharset();
			}

			public override object @new(int Shift)
			{
				return new TPlTableCharset(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlTableCharset(NoInit);
			}

			#endregion

        }
        #endregion
	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class TPlMixedCharset : TPlCharset
	{
		/// <summary>
		/// Number of active entries in FCharsets, taken from GetCharsetsCount; at most 16, the
		/// array's length.
		/// </summary>
		protected internal int FCount;

		/// <summary>
		/// The defaults give no class, a count of 0 and a shift of 0, so with them the constructor
		/// creates no children.
		/// </summary>
		protected internal virtual TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result = null;
			return result;
		}

		protected internal virtual int GetCharsetsCount()
		{
			int result = 0;
			return result;
		}

		protected internal virtual int GetCharsetShift(int Index)
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Children get the same buffer, so whichever child converts writes into the buffer the
		/// caller gave this charset.
		/// </summary>
		protected internal override void SetBuffer(IPlConvBuffer Value)
		{
			base.SetBuffer(Value);
			for (int i_ = 0, stop_ = FCount - 1; i_ <= stop_; i_++)
			{ 
				FCharsets[i_].Buffer = Value;
			};
		}

		protected internal static bool AllowSerializationData()
		{
			return TPlMixedCharset.MetaClass.fInstance.AllowSerializationData();
		}

		/// <summary>
		/// Field initializers run before the base constructor, so the array exists even if base
		/// construction calls SetBuffer.
		/// </summary>
		protected internal  TPlCharset [] FCharsets = new TPlCharset[16];

		public TPlMixedCharset():base()
		{
			FCount = GetCharsetsCount();
			for (int i = 0, stop = FCount - 1; i <= stop; i++)
				FCharsets[i] = GetCharsetClass(i).@new(GetCharsetShift(i)) as TPlCharset;
		}

		/// <summary>
		/// The shift is added to each child's own shift: a child created with shift 0x80 ends at
		/// 0x81 when Shift is 1.
		/// </summary>
		public TPlMixedCharset(int Shift):this()
		{
			fShift = Shift;
			for (int i = 0, stop = FCount - 1; i <= stop; i++)
			{
				FCharsets[i].fShift += Shift;
			}
		}

		/// <summary>
		/// Creates no children and leaves FCount at 0, so no code point can be converted.
		/// </summary>
		public TPlMixedCharset(bool NoInit):base(NoInit)
		{}

		/// <summary>
		/// True as soon as any child in index order can convert the code point.
		/// </summary>
		public override bool CanConvert(uint Char)
		{
			bool result = false;
			int i = 0;
			while (!(i >= FCount || result))
			{
				result = FCharsets[i].CanConvert(Char);
				i ++;
			}
			return result;
		}

		/// <summary>
		/// The first child that reports CanConvert does the encoding; returns 0, not -1, when no
		/// child can.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			int result = 0;
			int i = 0;
			while (i < FCount)
			{
				if (FCharsets[i].CanConvert(Char)) 
				{
					result = FCharsets[i].ConvertFromUCS(Char);
					break;
				}
				i ++;
			}
			return result;
		}

		/// <summary>
		/// Each child reads the same stream in turn; the first that consumes bytes and yields
		/// something other than the replacement character U+FFFD wins. Otherwise the last child's
		/// result and character are returned.
		/// </summary>
		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			int i = 0;
			int result = 0;
			Char = 0xFFFD;
			while (i < FCount)
			{
				result = FCharsets[i].ConvertToUCS(Stream, out Char);
				if (result > 0 && 65533 != Char)
					break;
				i ++;
			}
			return result;
		}

		/// <summary>
		/// Same first-match rule as ConvertToUCS, applied to the caller's byte range.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int i = 0;
			int result = 0;
			Char = 0xFFFD;
			while (i < FCount)
			{
				result = FCharsets[i].ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
				if ((result > 0) && (Char !=  0xFFFD))
					break;
				i ++;
			}
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMixedCharset.MetaClass.fInstance;
		}

        #region MetaClass

		[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlCharset.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlMixedCharset);
				}
			}

			protected internal override bool AllowSerializationData()
			{
				bool result;
				result = true;
				return result;
			}



			#region Implementation of IPlMetaClass

			public override object @new()
			{
				return new TPlMixedCharset();
			}

			public override object @new(int Shift)
			{
				return new TPlMixedCharset(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlMixedCharset(NoInit);
			}

			#endregion

        }
        #endregion
	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class TPlConvertingCharset : TPlCharset
	{
		/// <summary>
		/// Charset that does the real encoding and decoding; set by the parameterless constructor,
		/// left null by the NoInit constructor.
		/// </summary>
		protected internal TPlCharset fBase;

		/// <summary>
		/// Derived classes must override ConvertFrom, ConvertTo and GetBaseCharsetClass; the
		/// parameterless constructor calls GetBaseCharsetClass.
		/// </summary>
		protected internal virtual void ConvertFrom(ref int C1, ref int C2)
		{
			__Global.AbstractError(GetType().Name, "ConvertFrom");
		}

		protected internal virtual void ConvertTo(ref int C1, ref int C2)
		{
			__Global.AbstractError(GetType().Name, "ConvertTo");
		}

		protected internal virtual TPlCharset.MetaClass GetBaseCharsetClass()
		{
			__Global.AbstractError(GetType().Name, "GetBaseCharsetClass");
			TPlCharset.MetaClass result = null;
			return result;
		}

		/// <summary>
		/// The base charset shares this buffer, so its output can be taken back and rewritten by
		/// ConvertFromUCS.
		/// </summary>
		protected internal override void SetBuffer(IPlConvBuffer Value)
		{
			base.SetBuffer(Value);
			fBase.Buffer = Value;
		}

		public TPlConvertingCharset():base()
		{
			fBase =  GetBaseCharsetClass().@new() as TPlCharset;
		}

		public TPlConvertingCharset(int Shift):this()
		{
			fShift = Shift;
		}

		public TPlConvertingCharset(bool NoInit):base(NoInit)
		{}

		public override bool CanConvert(uint Char)
		{
			bool result = fBase.CanConvert(Char);
			return result;
		}

		/// <summary>
		/// Only two-byte results are remapped: the bytes are taken back from the buffer last-first,
		/// transformed, and written again. A negative value after ConvertFrom means the pair has no
		/// mapping; the result is then -1 and the two bytes stay removed.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			int C1; int C2;
			int result = fBase.ConvertFromUCS(Char);
			if (2 == result) 
			{
				C2 = fBuffer.RevokeByte();
				C1 = fBuffer.RevokeByte();
				ConvertFrom(ref C1, ref C2);
				if (C1 < 0 || C2 < 0)
				{
					result = -1;
				} 
				else 
				{
					fBuffer.PutByte((byte)C1);
					fBuffer.PutByte((byte)C2);
				}
			}
			return result;
		}

		/// <summary>
		/// Reads two bytes, remaps them with ConvertTo, pushes the remapped bytes back (fb2 first)
		/// and lets the base charset decode them.
		/// </summary>
		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool hasMore;
			int b1, b2, fb1, fb2;
			int result = 0;
			hasMore = false;
			Char = 0xFFFD;
			b1 = Buffer.GetByte(Stream, ref hasMore);
			if (hasMore)
			{
				b2 = Buffer.GetByte(Stream, ref hasMore);
				if (hasMore)
				{
					fb1 = b1;
					fb2 = b2;
					ConvertTo(ref fb1, ref fb2);
					if (fb1 < 0 || fb2 < 0)
					{
						Char = 0xFFFD;
					} 
					else
					{
                
						Buffer.ReturnByte((byte)fb2);
						Buffer.ReturnByte((byte)fb1);
						result = fBase.ConvertToUCS(Stream, out Char);
						// On failure the remapped bytes are read off again and the original two
						// pushed back with a result of 0, so another charset can try the raw
						// bytes. With only one byte available it is returned and the result stays
						// 0.
						if (65533 == Char)
						{
							fb1 = Buffer.GetByte(Stream, ref hasMore);
							fb2 = Buffer.GetByte(Stream, ref hasMore);
						}
					}
					if (65533 == Char)
					{
						result = 0;
						Buffer.ReturnByte((byte)b2);
						Buffer.ReturnByte((byte)b1);
					}
				} 
				else
				{
					Buffer.ReturnByte();
				}
			} 
			return result;
		}

		/// <summary>
		/// Needs at least two bytes; the remapped pair goes into a fresh array that is decoded as a
		/// last chunk, and the result is kept only if the base charset consumed exactly 2 bytes,
		/// otherwise 0 with U+FFFD.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			byte []buf;
			int b1, b2, result;
			if (Count > 1)
			{
				b1 = Buffer[Offset];
				b2 = Buffer[Offset + 1];
				ConvertTo(ref b1, ref b2);
				if (b1 < 0 || b2 < 0)
				{
					result = 0;
					Char = 0xFFFD;
				}
				else
				{
					buf = new byte[2];
					buf[0] = (byte)b1;
					buf[1] = (byte)b2;
					result = fBase.ConvertBufferToUCS(buf, 0, 2, true, out Char);
					if (result != 2) 
					{
						result = 0;
						Char = 0xFFFD;
					}
				}
			} 
			else 
			{
				Char = 0xFFFD;
				result = 0;
			} 
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlConvertingCharset.MetaClass.fInstance;
		}



        #region MetaClass

		[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlCharset.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlConvertingCharset);
				}
			}



			#region Implementation of IPlMetaClass

			public override object @new()
			{
				return new TPlConvertingCharset();
			}

			public override object @new(int Shift)
			{
				return new TPlConvertingCharset(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlConvertingCharset(NoInit);
			}

			#endregion

        }
        #endregion

	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class TPlASCII : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			// Comma-separated list of names this charset is known by.
			string result = "us-ascii,ansi_x3.4-1968,ANSI_X3.4-1986,ISO_646.irv:1991,ASCII,ISO646-US,us,IBM367,cp367,csASCII,iso-ir-6,20127";
			return result;
		}

		protected internal override byte[] GetAdditionalFromUCS()
		{
			// Returns the shared array itself, not a copy.
			byte []result = (byte[])__Global.ASCIIAdditionalFromUCS;
			return result;
		}

		public override string GetCategory()
		{
			string result = "United States";
			return result;
		}

		public override string GetDescription()
		{
			string result = "US-ASCII (7 bit)";
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlASCII.MetaClass.fInstance;
		}

		public TPlASCII():base()
		{}

		public TPlASCII(int Shift):base(Shift)
		{}

		public TPlASCII(bool NoInit):base(NoInit)
		{}

		/// <summary>
		/// Runs once when the type is first used.
		/// </summary>
		static TPlASCII()
		{
			__Global.RegisterCharset(TPlASCII.MetaClass.Instance);
		}

        #region MetaClass

		[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlASCII);
				}
			}



			#region Implementation of IPlMetaClass

			public override object @new()
			{
				return new TPlASCII();
			}

			public override object @new(int Shift)
			{
				return new TPlASCII(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlASCII(NoInit);
			}

			#endregion

        }
        #endregion
	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class TPlISO_8859_1 : TPlASCII
	{
		/// <summary>
		/// Table and additional-bytes behaviour is inherited from TPlASCII; only the names and
		/// descriptions differ here.
		/// </summary>
		protected internal override string GetAliases()
		{
			string result = "iso-8859-1,CP819,IBM819,iso_8859-1,iso_8859-1:1987,iso8859-1,iso-ir-100,latin1,l1,csISOLatin1,x-ansi,28591";
			return result;
		}

		public override string GetCategory()
		{
			string result = "Western European";
			return result;
		}

		public override string GetDescription()
		{
			string result = "Western European (ISO-8859-1)";
			return result;
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_1.MetaClass.fInstance;
		}

		public TPlISO_8859_1():base()
		{}

		public TPlISO_8859_1(int Shift):base(Shift)
		{}

		public TPlISO_8859_1(bool NoInit):base(NoInit)
		{}

		static TPlISO_8859_1()
		{
			__Global.RegisterCharset(TPlISO_8859_1.MetaClass.Instance);
		}

        #region MetaClass

		/// <summary>
		/// Deriving from TPlASCII.MetaClass keeps this metaclass a TPlTableCharset.MetaClass, which
		/// the table constructors cast to.
		/// </summary>
		[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
				: base()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TPlISO_8859_1);
				}
			}



			#region Implementation of IPlMetaClass

			public override object @new()
			{
				return new TPlISO_8859_1();
			}

			public override object @new(int Shift)
			{
				return new TPlISO_8859_1(Shift);
			}

			public override object @new(bool NoInit)
			{
				return new TPlISO_8859_1(NoInit);
			}

			#endregion

        }
        #endregion
	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public class TCriticalSection
	{
		public TCriticalSection()
		{}

		/// <summary>
		/// Locks this object's monitor; calls nest on the same thread, and each Enter needs a Leave
		/// on the same thread.
		/// </summary>
		public void Enter()
		{
			System.Threading.Monitor.Enter(this);
		}

		public void Leave()
		{
			System.Threading.Monitor.Exit(this);
		}
	}
}

namespace SBUnicode
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using SBChSConvBase;

	using SBStrUtils;

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Replaces the global string converter with a new TElUnicodeConverter on every call.
		/// </summary>
		public static void Initialize()
		{
			SBStrUtils.__Global.SetGlobalConverter(new TElUnicodeConverter());
		}

		/// <summary>
		/// Each call returns a new converter.
		/// </summary>
		public static TElStringConverter CreateUnicodeStringConverter()
		{
			TElStringConverter result = new TElUnicodeConverter();
			return result;
		}
	}

	/// <summary>
	/// Adds nothing; the static members of __Global can also be reached through Unit.
	/// </summary>
	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class Unit : __Global
	{}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class TElUnicodeConverter : TElStringConverter
	{
		/// <summary>
		/// Stores the name as given, without checking it.
		/// </summary>
		protected internal override  void SetDefCharset(string Value)
		{
			FDefCharset = Value;
		}

		public TElUnicodeConverter():base()
		{
			// New converters start with "utf-8" as the default charset.
			FDefCharset = "utf-8";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// UTF-8 without a byte order mark; a null Source throws.
		/// </summary>
		public override byte [] StrToUtf8(string Source)
		{
			byte []result=Encoding.UTF8.GetBytes(Source);
			return result;
		}

		public override string Utf8ToStr(byte [] Source)
		{
			string result=Encoding.UTF8.GetString(Source,0,Source.Length);
			return result;
		}


		/// <summary>
		/// UTF-16 little-endian without a byte order mark, two bytes per char: "Ab" gives 41 00 62
		/// 00.
		/// </summary>
		public override byte [] StrToWideStr(string Source)
		{
			byte []result=Encoding.Unicode.GetBytes(Source);
			return result;
		}

		/// <summary>
		/// Reads the whole array as UTF-16 little-endian; a null Source throws.
		/// </summary>
		public override string WideStrToStr(byte [] Source)
		{
			string result=Encoding.Unicode.GetString(Source,0,Source.Length);
			return result;
		}




	}
}

namespace SBPortKnock
{
	using System;
	using System.Collections.Generic;

	using SBStrUtils;
	using SBUtils;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class __Global
	{
		internal const string SErrorParsingKnockRules = "Error occured when trying to parse the knock rule";
	}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class Unit : __Global
	{}

	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   public class EElPortKnockError : SBUtils.ESecureBlackboxError
	{
		public EElPortKnockError(string Message) : base(Message)
		{
		}

		/// <summary>
		/// All three constructors pass their arguments, including Fake, to ESecureBlackboxError
		/// unchanged.
		/// </summary>
		public EElPortKnockError(string Message, int Code, int Fake = 0):base(Message, Code, Fake)
		{
		}
		
		public EElPortKnockError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}

	/// <summary>
	/// Holds only a port and protocol number and adds no behaviour.
	/// </summary>
	[StructLayout(LayoutKind.Auto,CharSet=System.Runtime.InteropServices.CharSet.Auto)]
	   internal class TElPortKnockEntry
	{
		internal protected int Port;
		internal protected int Protocol;
	}
}
