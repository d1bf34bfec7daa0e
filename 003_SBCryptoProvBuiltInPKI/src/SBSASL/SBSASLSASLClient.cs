/*
 * Implements five client-side SASL mechanisms (LOGIN, CRAM-MD5, ANONYMOUS, EXTERNAL and
 * DIGEST-MD5), each a subclass of TElSASLClient. Each class answers server challenges through
 * ProcessChallenge, which advances a per-instance step counter and returns response bytes.
 * GetComplete reports when the exchange is finished. Credentials and options live in the base
 * class's string indexer under keys such as "UserName", "Password", "AuthID" and "URI", and the
 * properties are thin wrappers over those keys. Each class has a nested MetaClass singleton that
 * reports the concrete type and creates fresh instances, and the DIGEST-MD5 client parses the
 * challenge into ParamRecord entries and caches its built response.
 */
using System;
using System.Runtime.InteropServices;
namespace SBSASL
{
// Definition of class TElSASLLoginClient
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElSASLLoginClient : TElSASLClient
{
	/// <summary>
	/// Counts ProcessChallenge calls: 0 before the first, then 1, 2 and 3. GetComplete becomes true
	/// only once it passes 2, that is, after the password has been sent.
	/// </summary>
	internal int FStep;
	#region Internals

	/// <summary>
	/// Credentials are kept in the base class's keyed values rather than in fields, so the Password
	/// and UserName properties read and write the same slots that RequestValue is asked for.
	/// </summary>
	internal System.String GetPassword()
	{
		System.String Result = this["Password"];
		return Result;
	}
	
	internal System.String GetUserName()
	{
		System.String Result = this["UserName"];
		return Result;
	}
	
	internal void SetPassword(System.String AValue)
	{
		this["Password"] = AValue;
	}
	
	internal  void SetUserName(System.String AValue)
	{
		this["UserName"] = AValue;
	}
	#endregion
	#region Abstracts

	protected internal  override bool GetComplete()
	{
		bool Result  = FStep > 2;
		return Result;
	}
	
	protected internal  override System.String GetMechanismName()
	{
		System.String Result  = "LOGIN";
		return Result;
	}
	#endregion
	#region Constructor

	public TElSASLLoginClient() :
			base()
	{
		FStep = 0;
	}
	#endregion
	#region Methods

	/// <summary>
	/// The challenge bytes are never inspected. The first call returns an empty response, the
	/// second the user name, and the third the password, each converted with BytesOfString. Further
	/// calls match no case, so they return the empty array set at the top and leave FStep at 3.
	/// </summary>
	public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
	{
		Response = SBUtils.__Global.EmptyArray();
		switch ( FStep )
		{
			case 0:
				FStep = FStep + 1;
				break;
			case 1:
				Response = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
				FStep = FStep + 1;
				break;
			case 2:
				Response = SBUtils.__Global.BytesOfString(RequestValue("Password"));
				FStep = FStep + 1;
				break;
		}
	}

	#endregion
	#region Properties
	public System.String Password
	{
		get { return GetPassword(); }
		set { SetPassword(value); }
	}
	
	public System.String UserName
	{
		get { return GetUserName(); }
		set { SetUserName(value); }
	}
	#endregion
	#region MetaClass

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	new public class MetaClass : SBSASL.TElSASLClient.MetaClass
	{
		static internal readonly MetaClass fInstance;
		#region Constructor

		static MetaClass()
		{
			fInstance = new MetaClass();
		}

		public MetaClass()
		{
		}
		#endregion
		#region Properties

		static public MetaClass Instance
		{
			get { return fInstance; }
		}
		
		public override Type ActualType
		{
			get { return typeof(TElSASLLoginClient); }
		}
		#endregion
		#region Methods

		public override Object @new()
		{
			return new TElSASLLoginClient();
		}
		#endregion
	}
	#endregion

	
	public override TElSASLClient.MetaClass GetMetaClass()
	{
		return SBSASL.TElSASLLoginClient.MetaClass.fInstance;
	}
}

// Definition of class TElSASLCRAMMD5Client
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElSASLCRAMMD5Client : TElSASLClient
{
	/// <summary>
	/// Is 0 before the first call and 1 while waiting for the server's challenge. It becomes 2 once
	/// the digest response is built, which is when GetComplete turns true.
	/// </summary>
	internal int FStep;
	#region Internals

	internal System.String GetPassword()
	{
		System.String Result = this["Password"];
		return Result;
	}
	
	internal System.String GetUserName()
	{
		System.String Result = this["UserName"];
		return Result;
	}
	
	internal void SetPassword(System.String AValue)
	{
		this["Password"] = AValue;
	}
	
	internal  void SetUserName(System.String AValue)
	{
		this["UserName"] = AValue;
	}
	#endregion
	#region Abstracts

	protected internal  override bool GetComplete()
	{
		bool Result  = FStep > 1;
		return Result;
	}
	
	protected internal  override System.String GetMechanismName()
	{
		System.String Result  = "CRAM-MD5";
		return Result;
	}
	#endregion
	#region Constructor

	public TElSASLCRAMMD5Client() :
			base()
	{
		FStep = 0;
	}
	#endregion
	#region Methods

	/// <summary>
	/// The first call only advances the step and sends nothing. The second call computes a keyed
	/// digest of the challenge with the password bytes as key, then answers with the user name, a
	/// single byte 32 separator and the textual form of the digest.
	/// </summary>
	public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
	{
		byte[] Password = default(byte[]);
		int i = 0;
		int j = 0;
		SBTypes.TMessageDigest128 Digest = default(SBTypes.TMessageDigest128);
		byte[] User = default(byte[]);
		Response = SBUtils.__Global.EmptyArray();
		SBUtils.__Global.SetLength(ref User, 0);
		switch ( FStep )
		{
			case 0:
			{
				FStep = FStep + 1;
				break;
			}
			case 1:
			{
				// An empty or null challenge is rejected before FStep moves, so the client stays
				// at step 1 and a later call with a real challenge can still succeed.
				if ((Challenge == null) || (Challenge.Length == 0))
				{
					throw new EElSASLError("Server challenge cannot be empty", 47697, 0);
				}
				Password = SBUtils.__Global.BytesOfString(RequestValue("Password"));
				Digest = SBHMAC.__Global.HashMACMD5(Challenge, (uint)Challenge.Length, Password);
				User = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
				// The size is the user length plus one separator byte plus 32 bytes for the digest
				// text. For example, user "bob" gives 3 + 1 + 32 = 36 bytes, and the digest text
				// is copied in after the separator.
				SBUtils.__Global.SetLength(ref Response, (User != null ? User.Length : 0) + 33);
				j = 0;
				i = User != null ? User.Length : 0;
				// With a null or empty user name the copy is skipped, so the response starts
				// directly with the separator byte.
				if (i > 0)
				{
					System.Buffer.BlockCopy(User, 0, Response, j, i);
					j += i;
				}
				Response[j] = (byte)32;
				j++;
				// User is reused here to hold the bytes of the digest text produced by
				// DigestToStr128.
				User = SBUtils.__Global.BytesOfString(SBUtils.__Global.DigestToStr128(Digest, true));
				System.Buffer.BlockCopy(User, 0, Response, j, User.Length);
				FStep = FStep + 1;
				break;
			}
		}
	}

	#endregion
	#region Properties
	public System.String Password
	{
		get { return GetPassword(); }
		set { SetPassword(value); }
	}
	
	public System.String UserName
	{
		get { return GetUserName(); }
		set { SetUserName(value); }
	}
	#endregion
	#region MetaClass

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	new public class MetaClass : SBSASL.TElSASLClient.MetaClass
	{
		static internal readonly MetaClass fInstance;
		#region Constructor

		static MetaClass()
		{
			fInstance = new MetaClass();
		}

		public MetaClass()
		{
		}
		#endregion
		#region Properties

		static public MetaClass Instance
		{
			get { return fInstance; }
		}
		
		public override Type ActualType
		{
			get { return typeof(TElSASLCRAMMD5Client); }
		}
		#endregion
		#region Methods

		public override Object @new()
		{
			return new TElSASLCRAMMD5Client();
		}
		#endregion
	}
	#endregion

	
	public override TElSASLClient.MetaClass GetMetaClass()
	{
		return SBSASL.TElSASLCRAMMD5Client.MetaClass.fInstance;
	}
}

// Definition of class TElSASLAnonymousClient
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElSASLAnonymousClient : TElSASLClient
{
	/// <summary>
	/// Two calls complete the exchange: the first returns nothing, and the second sends the AuthID.
	/// </summary>
	internal int FStep;
	#region Internals

	internal System.String GetAuthID()
	{
		System.String Result = this["AuthID"];
		return Result;
	}
	
	internal  void SetAuthID(System.String AValue)
	{
		this["AuthID"] = AValue;
	}
	#endregion
	#region Abstracts

	protected internal  override bool GetComplete()
	{
		bool Result  = FStep > 1;
		return Result;
	}
	
	protected internal  override System.String GetMechanismName()
	{
		System.String Result  = "ANONYMOUS";
		return Result;
	}
	#endregion
	#region Constructor

	public TElSASLAnonymousClient() :
			base()
	{
		FStep = 0;
	}
	#endregion
	#region Methods

	/// <summary>
	/// The second call encodes the AuthID value as UTF-8. A null or empty value leaves the response
	/// empty, but FStep still advances, so the exchange completes either way.
	/// </summary>
	public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
	{
		int i = 0;
		byte[] s = default(byte[]);
		Response = SBUtils.__Global.EmptyArray();
		switch ( FStep )
		{
			case 0:
			{
				FStep = FStep + 1;
				break;
			}
			case 1:
			{
				s = SBStrUtils.__Global.StrToUTF8(RequestValue("AuthID"));
				i = s != null ? s.Length : 0;
				if (i > 0)
				{
					SBUtils.__Global.SetLength(ref Response, i);
					System.Buffer.BlockCopy(s, 0, Response, 0, i);
				}
				FStep = FStep + 1;
				break;
			}
		}
	}

	#endregion
	#region Properties
	public System.String AuthID
	{
		get { return GetAuthID(); }
		set { SetAuthID(value); }
	}
	#endregion
	#region MetaClass

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	new public class MetaClass : SBSASL.TElSASLClient.MetaClass
	{
		static internal readonly MetaClass fInstance;
		#region Constructor

		static MetaClass()
		{
			fInstance = new MetaClass();
		}

		public MetaClass()
		{
		}
		#endregion
		#region Properties

		static public MetaClass Instance
		{
			get { return fInstance; }
		}
		
		public override Type ActualType
		{
			get { return typeof(TElSASLAnonymousClient); }
		}
		#endregion
		#region Methods

		public override Object @new()
		{
			return new TElSASLAnonymousClient();
		}
		#endregion
	}
	#endregion

	
	public override TElSASLClient.MetaClass GetMetaClass()
	{
		return SBSASL.TElSASLAnonymousClient.MetaClass.fInstance;
	}
}

// Definition of class TElSASLExternalClient
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElSASLExternalClient : TElSASLClient
{
	/// <summary>
	/// Completion is tracked apart from FStep because the exchange can finish on the first call
	/// (when an AuthID is available) or only on the second.
	/// </summary>
	internal bool FComplete;
	internal int FStep;
	#region Internals

	internal System.String GetAuthID()
	{
		System.String Result = this["AuthID"];
		return Result;
	}
	
	internal  void SetAuthID(System.String AValue)
	{
		this["AuthID"] = AValue;
	}
	#endregion
	#region Abstracts

	protected internal  override bool GetComplete()
	{
		bool Result = FComplete;
		return Result;
	}
	
	protected internal  override System.String GetMechanismName()
	{
		System.String Result  = "EXTERNAL";
		return Result;
	}
	#endregion
	#region Constructor

	public TElSASLExternalClient() :
			base()
	{
		FComplete = false;
		FStep = 0;
	}
	#endregion
	#region Methods

	/// <summary>
	/// At step 0 a non-empty AuthID is sent as UTF-8 and the exchange is marked complete at once.
	/// Otherwise an empty response is returned and the second call completes without sending data.
	/// Calls after that change nothing.
	/// </summary>
	public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
	{
		int i = 0;
		byte[] s = default(byte[]);
		System.String id = default(System.String);
		Response = SBUtils.__Global.EmptyArray();
		switch ( FStep )
		{
			case 0:
			{
				id = RequestValue("AuthID");
				if ((id != null) && (id.Length > 0))
				{
					s = SBStrUtils.__Global.StrToUTF8(id);
					i = s != null ? s.Length : 0;
					if (i > 0)
					{
						SBUtils.__Global.SetLength(ref Response, i);
						System.Buffer.BlockCopy(s, 0, Response, 0, i);
					}
					FComplete = true;
				}
				FStep = FStep + 1;
				break;
			}
			case 1:
			{
				FStep = FStep + 1;
				FComplete = true;
				break;
			}
		}
	}

	#endregion
	#region Properties
	public System.String AuthID
	{
		get { return GetAuthID(); }
		set { SetAuthID(value); }
	}
	#endregion
	#region MetaClass

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	new public class MetaClass : SBSASL.TElSASLClient.MetaClass
	{
		static internal readonly MetaClass fInstance;
		#region Constructor

		static MetaClass()
		{
			fInstance = new MetaClass();
		}

		public MetaClass()
		{
		}
		#endregion
		#region Properties

		static public MetaClass Instance
		{
			get { return fInstance; }
		}
		
		public override Type ActualType
		{
			get { return typeof(TElSASLExternalClient); }
		}
		#endregion
		#region Methods

		public override Object @new()
		{
			return new TElSASLExternalClient();
		}
		#endregion
	}
	#endregion

	
	public override TElSASLClient.MetaClass GetMetaClass()
	{
		return SBSASL.TElSASLExternalClient.MetaClass.fInstance;
	}
}

// Definition of class TElSASLDigestMD5Client
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class TElSASLDigestMD5Client : TElSASLClient
{
	/// <summary>
	/// Incremented only after a full response has been built. GetComplete needs it to be at least
	/// 1, together with FMore being false.
	/// </summary>
	internal int FStep;
	/// <summary>
	/// Stays true until a response is built. A challenge missing realm or nonce returns early and
	/// leaves it true, so the exchange is not reported complete.
	/// </summary>
	internal bool FMore;
	/// <summary>
	/// A 1-based index into HTTPCommandStrings used for the method part of the method:URI hash
	/// input. The value 0 selects CustomRequestMethod instead. It starts at 1.
	/// </summary>
	internal int FReqMethod;
	/// <summary>
	/// Holds the last server nonce seen. A different nonce resets FCNonceCount to 1 and draws a new
	/// client nonce, while the same nonce only increments the count.
	/// </summary>
	internal System.String FSNonce;
	internal System.String FCNonce;
	internal int FCNonceCount;
	internal System.String FCRequest;
	internal bool FUUEncodeData;
	/// <summary>
	/// Once non-empty, every later ProcessChallenge call returns a copy of this array and does not
	/// parse the new challenge.
	/// </summary>
	internal byte[] FCached;
	#region Internals

	/// <summary>
	/// Appends a trailing comma so that the last item is also terminated, then splits on commas.
	/// Items with no '=' or with '=' first are dropped. A quoted value longer than three characters
	/// loses its outer quotes, so realm="ex" gives (realm, ex), but "a" keeps its quotes. Commas
	/// inside quotes still split. Because ParamRecord is a struct, each Add stores a boxed copy,
	/// and reusing Param does not change earlier entries.
	/// </summary>
	internal SBUtils.ArrayList ParseParamsLine(System.String Params)
	{
		SBUtils.ArrayList Result = default(SBUtils.ArrayList);
		System.String i = default(System.String);
		System.String p = default(System.String);
		ParamRecord Param = default(ParamRecord);
		Param = new ParamRecord();
		Result = new SBUtils.ArrayList();
		p = Params + ",";
		while (!(System.String.IsNullOrEmpty(p) || (p.IndexOf(',') <= -1)))
		{
			i = p.Substring(0, p.IndexOf(',')).Trim();
			p = p.Substring(p.IndexOf(',') + 1, p.Length - (p.IndexOf(',') + 1)).Trim();
			if (i.IndexOf('=') > 0)
			{
				Param.Name = i.Substring(0, i.IndexOf('=')).Trim();
				Param.Value = i.Substring(i.IndexOf('=') + 1, i.Length - (i.IndexOf('=') + 1)).Trim();
				if ((Param.Value.Length > 3) && (Param.Value.Substring(0, 1) == "\"") && 
					(Param.Value.Substring(Param.Value.Length - 1, 1) == "\""))
				{
					Param.Value = Param.Value.Substring(1, Param.Value.Length - 2);
				}
				Result.Add(Param);
			}
		}
		return Result;
	}
	
	/// <summary>
	/// Case-insensitive linear search that returns the index of the first match or -1. When names
	/// are duplicated, only the first occurrence is ever used.
	/// </summary>
	internal int GetParamsPos(System.String ParamName, ref SBUtils.ArrayList Params)
	{
		int Result = 0;
		while ((Result < Params.Count) && (((ParamRecord)Params[Result]).Name.ToLower() != ParamName.ToLower()))
		{
			Result++;
		}
		if (Result == Params.Count)
		{
			Result = -1;
		}
		return Result;
	}
	
	internal System.String GetPassword()
	{
		System.String Result = this["Password"];
		return Result;
	}
	
	internal System.String GetUserName()
	{
		System.String Result = this["UserName"];
		return Result;
	}
	
	internal System.String GetURI()
	{
		System.String Result = this["URI"];
		return Result;
	}
	
	internal void SetPassword(System.String AValue)
	{
		this["Password"] = AValue;
	}
	
	internal void SetUserName(System.String AValue)
	{
		this["UserName"] = AValue;
	}
	
	internal  void SetURI(System.String AValue)
	{
		this["URI"] = AValue;
	}
	#endregion
	#region Abstracts

	protected internal  override bool GetComplete()
	{
		bool Result = (FStep >= 1) && !FMore;
		return Result;
	}
	
	protected internal  override System.String GetMechanismName()
	{
		System.String Result  = "DIGEST-MD5";
		return Result;
	}
	#endregion
	#region Constructor

	public TElSASLDigestMD5Client() :
			base()
	{
		FStep = 0;
		FMore = true;
		FReqMethod = 1;
		FCNonce = "";
		FSNonce = "";
		FCNonceCount = 0;
		FUUEncodeData = false;
		FCRequest = "";
		FCached = SBUtils.__Global.EmptyArray();
	}
	#endregion
	#region Methods

	/// <summary>
	/// Releases the nonces, the custom method string and the cached response before the base
	/// cleanup runs.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSNonce);
		SBUtils.__Global.ReleaseString(ref FCNonce);
		SBUtils.__Global.ReleaseString(ref FCRequest);
		SBUtils.__Global.ReleaseArray(ref FCached);
		base.Destroy();
	}

	/// <summary>
	/// Builds the whole response in one call. It parses the challenge, writes the username, realm,
	/// nonce, uri and optional opaque and algorithm fields, then hashes H1, H2 and the combined
	/// string into the response value. The result is cached, so later calls replay the same bytes.
	/// </summary>
	public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
	{
		TElSASLDigestMD5Client Self = this;
		byte[] Nonce = default(byte[]);
		string s = null;
		SBUtils.ArrayList Params = default(SBUtils.ArrayList);
		string QOP = null;
		int i = 0;
		string H1 = null;
		string H2 = null;
		string H3 = null;
		SBHashFunction.TElHashFunction ClientContext = default(SBHashFunction.TElHashFunction);
		Response = SBUtils.__Global.EmptyArray();
		// The cache is returned as a copy, so a caller that modifies the returned array cannot
		// alter what later calls return.
		if ((FCached != null) && (FCached.Length > 0))
		{
			Response = SBStrUtils.__Global.SBCopy(FCached);
			return;
		}
		string tempStr = SBUtils.__Global.StringOfBytes(Challenge);
		Params = Self.ParseParamsLine(tempStr);
		string tmpChallenge = new string((new char[]{'u', 's', 'e', 'r', 'n', 'a', 'm', 'e', ((char)61), '\"'}) );
		tmpChallenge = tmpChallenge 
					+ Self.UserName 
					+ (char)0x22 
					+ (char)0x2c 
					+ (char)0x20;
		// Without realm, or below without nonce, the method returns an empty response and leaves
		// FMore and FStep unchanged.
		i = Self.GetParamsPos("realm", ref Params);
		if (i == -1)
		{
			return;
		}
		tmpChallenge = tmpChallenge 
					+ "realm=\"" 
					+ ((ParamRecord)Params[i]).Value
					+ (char)0x22 
					+ (char)0x2c 
					+ (char)0x20;
		i = Self.GetParamsPos("nonce", ref Params);
		if (i == -1)
		{
			return;
		}
		tmpChallenge = tmpChallenge 
					+ "nonce=\"" 
					+ ((ParamRecord)Params[i]).Value
					+ (char)0x22 
					+ (char)0x2c 
					+ (char)0x20;
		// A new server nonce starts the count at 1 and creates a client nonce from four random
		// bytes. That client nonce is turned into lower-case text and left-padded with '0' to at
		// least eight characters.
		if (FSNonce != ((ParamRecord)Params[i]).Value)
		{
			FSNonce = ((ParamRecord)Params[i]).Value;
			FCNonceCount = 1;
			SBUtils.__Global.SetLength(ref Nonce, 4);
			SBRandom.__Global.SBRndGenerate(Nonce, 0, 4);
			FCNonce = SBUtils.__Global.BinaryToString(Nonce).ToLower();
			while (FCNonce.Length < 8)
			{
				FCNonce = "0" + FCNonce;
			}
		}
		else
		{
			FCNonceCount++;
		}
		tmpChallenge = tmpChallenge 
					+ "uri=\"" 
					+ Self.RequestURI
					+ (char)0x22 
					+ (char)0x2c 
					+ (char)0x20;
		i = Self.GetParamsPos("opaque", ref Params);
		if (i >= 0)
		{
			tmpChallenge = tmpChallenge 
						+ "opaque=\"" 
						+ ((ParamRecord)Params[i]).Value
						+ (char)0x22 
						+ (char)0x2c 
						+ (char)0x20;
		}
		// Picks "auth" when it ends any list item; otherwise it takes the first item, or the whole
		// value if there is no comma. For example, "auth,auth-int" gives auth,
		// "auth-int,auth-conf" gives auth-int, and a missing qop leaves QOP empty.
		i = Self.GetParamsPos("qop", ref Params);
		QOP  = "";
		if (i != -1)
		{
			if ((((ParamRecord)Params[i]).Value + ",").IndexOf("auth,") != -1)
			{
				QOP  = "auth";
			}
			else if (((ParamRecord)Params[i]).Value.IndexOf(',') != -1)
			{
				QOP  = ((ParamRecord)Params[i]).Value.Substring(0, ((ParamRecord)Params[i]).Value.IndexOf(','));
			}
			else
			{
				QOP  = ((ParamRecord)Params[i]).Value;
			}
		}
		// A single hash object is reused for every digest in this method through Reset. The
		// numeric id selects its algorithm, and no crypto provider is passed.
		ClientContext = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
		i = Self.GetParamsPos("realm", ref Params);
		// Realm was already confirmed present, so this lookup cannot return -1. H1 starts as the
		// hash of user:realm:password in lower-case text.
		H1 = Self.UserName + ":" + ((ParamRecord)Params[i]).Value + ":" + Self.Password;
		ClientContext.Update(SBUtils.__Global.BytesOfString(H1), 0, H1.Length);
		H1 = SBUtils.__Global.BinaryToString(ClientContext.Finish()).ToLower();
		i = Self.GetParamsPos("algorithm", ref Params);
		// For md5-sess, H1 is hashed again together with the server nonce and the client nonce,
		// and the algorithm value is echoed back in the response.
		if ((i != -1) && (((ParamRecord)Params[i]).Value.ToLower() == "md5-sess"))
		{
			tmpChallenge = tmpChallenge 
						+ "algorithm=\"" 
						+ ((ParamRecord)Params[i]).Value
						+ (char)0x22 
						+ (char)0x2c 
						+ (char)0x20;
			i = Self.GetParamsPos("nonce", ref Params);
			H1 = H1 + ":" + ((ParamRecord)Params[i]).Value + ":" + FCNonce;
			ClientContext.Reset();
			ClientContext.Update(SBUtils.__Global.BytesOfString(H1), 0, H1.Length);
			H1 = SBUtils.__Global.BinaryToString(ClientContext.Finish()).ToLower();
		}
		ClientContext.Reset();
		// H2 hashes method:URI. The method text comes from HTTPCommandStrings at RequestMethod -
		// 1, or from CustomRequestMethod when RequestMethod is 0.
		if (Self.RequestMethod != 0)
		{
			H2 = SBUtils.__Global.StringOfBytes(SBHTTPSConstants.__Global.HTTPCommandStrings[Self.RequestMethod - 1]) 
				+ ":" 
				+ Self.RequestURI;
		}
		else
		{
			H2 = FCRequest + ":" + Self.RequestURI;
		}
		ClientContext.Update(SBUtils.__Global.BytesOfString(H2), 0, H2.Length);
		H2 = SBUtils.__Global.BinaryToString(ClientContext.Finish()).ToLower();
		ClientContext.Reset();
		ClientContext.Update(SBUtils.__Global.BytesOfString(H1), 0, H1.Length);
		ClientContext.Update(SBUtils.__Global.BytesOfString(":"), 0, 1);
		i = Self.GetParamsPos("nonce", ref Params);
		ClientContext.Update(SBUtils.__Global.BytesOfString(((ParamRecord)Params[i]).Value), 0, ((ParamRecord)Params[i]).Value.Length);
		ClientContext.Update(SBUtils.__Global.BytesOfString(":"), 0, 1);
		// With no qop the hashed input is H1:nonce:H2. With a qop it becomes
		// H1:nonce:count:cnonce:qop:H2, with the count zero-padded to eight digits, so 1 becomes
		// 00000001, and the qop, client nonce and count are also appended to the response text.
		if (QOP != "")
		{
			s = SBStrUtils.__Global.IntToStr(FCNonceCount);
			while (s.Length < 8)
			{
				s = "0" + s;
			}
			ClientContext.Update(SBUtils.__Global.BytesOfString(s), 0, s.Length);
			ClientContext.Update(SBUtils.__Global.BytesOfString(":"), 0, 1);
			ClientContext.Update(SBUtils.__Global.BytesOfString(FCNonce), 0, FCNonce.Length);
			ClientContext.Update(SBUtils.__Global.BytesOfString(":"), 0, 1);
			ClientContext.Update(SBUtils.__Global.BytesOfString(QOP), 0, QOP.Length);
			ClientContext.Update(SBUtils.__Global.BytesOfString(":"), 0, 1);
			tmpChallenge = tmpChallenge 
						+ ((char)0x71) + ((char)0x6f) + ((char)0x70) + ((char)0x3d) 
						+ QOP+ ((char)0x2c) + ((char)0x20) + ((char)0x63) + ((char)0x6e) + ((char)0x6f) + ((char)0x6e) + ((char)0x63) + ((char)0x65) + ((char)0x3d) 
						+ ((char)0x22) 
						+ FCNonce+ ((char)0x22) + ((char)0x2c) + ((char)0x20) + ((char)0x6e) + ((char)0x63) + ((char)0x3d) 
						+ s+ ((char)0x2c) + ((char)0x20);
		}
		ClientContext.Update(SBUtils.__Global.BytesOfString(H2), 0, H2.Length);
		H3 = SBUtils.__Global.BinaryToString(ClientContext.Finish()).ToLower();
		// ClientContext is passed through an object variable because FreeAndNil takes an object by
		// ref. ClientContext is not touched after this point.
		object Context = ClientContext;
		SBUtils.__Global.FreeAndNil(ref Context);
		tmpChallenge = tmpChallenge 
					+ "response=\"" 
					+ H3
					+ (char)0x22;
		Response = SBUtils.__Global.BytesOfString(tmpChallenge);
		// Caching makes every later call repeat this exact response. FMore false and FStep of at
		// least 1 make GetComplete return true.
		FCached = SBStrUtils.__Global.SBCopy(Response);
		FMore = false;
		FStep = FStep + 1;
	}

	#endregion
	#region Properties
	public System.String Password
	{
		get { return GetPassword(); }
		set { SetPassword(value); }
	}
	
	public System.String UserName
	{
		get { return GetUserName(); }
		set { SetUserName(value); }
	}
	
	/// <summary>
	/// Stored under the "URI" key and used both in the uri field and in the H2 hash input, so the
	/// two always match.
	/// </summary>
	public System.String RequestURI
	{
		get { return GetURI(); }
		set { SetURI(value); }
	}
	
	/// <summary>
	/// Must be 0 or a valid 1-based index into HTTPCommandStrings, because ProcessChallenge reads
	/// the entry at RequestMethod - 1.
	/// </summary>
	public int RequestMethod
	{
		get { return FReqMethod; }
		set {  FReqMethod = value; }
	}
	
	public System.String CustomRequestMethod
	{
		get { return FCRequest; }
		set {  FCRequest = value; }
	}
	#endregion
	#region MetaClass

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	new public class MetaClass : SBSASL.TElSASLClient.MetaClass
	{
		static internal readonly MetaClass fInstance;
		#region Constructor

		static MetaClass()
		{
			fInstance = new MetaClass();
		}

		public MetaClass()
		{
		}
		#endregion
		#region Properties

		static public MetaClass Instance
		{
			get { return fInstance; }
		}
		
		public override Type ActualType
		{
			get { return typeof(TElSASLDigestMD5Client); }
		}
		#endregion
		#region Methods

		public override Object @new()
		{
			return new TElSASLDigestMD5Client();
		}
		#endregion
	}
	#endregion

	
	public override TElSASLClient.MetaClass GetMetaClass()
	{
		return SBSASL.TElSASLDigestMD5Client.MetaClass.fInstance;
	}
}

/// <summary>
/// Holds one name/value pair parsed from a DIGEST-MD5 challenge. Names are matched
/// case-insensitively by GetParamsPos.
/// </summary>
internal struct ParamRecord 
{
	public string Name;
	public string Value;
}
}
