/*
 * Wraps PEM encoding and decoding in a component that keeps the header, passphrase, algorithm id
 * and cipher mode as settings and passes them to __Global.EncodeEx and __Global.Decode. Each
 * operation may call its routine twice: the first call learns the output length through the header
 * argument, and the second runs with OutBuffer sized to that length. The result is then trimmed to
 * that length, or emptied on failure. Decoding also writes the parsed header back into FHeader.
 */
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBSHA2;
using SBSHA;
using SBConstants;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBTypes;
using Windows.Storage;
using SBBlowfish;
using SBDES;
using SBRSA;
using SBRC2;
using SBRC4;
using SBSymmetricCrypto;
using SBPEM;
using SBCustomCertStorage;
using  System.IO.Compression;

namespace SBPEM
{
	public class TElPEMProcessor : TSBComponentBase
	{
		protected string FHeader;
		protected string FPassphrase;
		protected int FEncryptionAlgorithm;
		protected TSBSymmetricCryptoMode FEncryptionMode;
		
		public TElPEMProcessor(TSBComponentBase AOwner) : base()
		{
			// New processors start with algorithm id 28675 in CBC mode; both can be changed
			// through the properties before encoding.
			FEncryptionAlgorithm = 28675;
			FEncryptionMode = TSBSymmetricCryptoMode.cmCBC;
		}
		
		public bool PEMEncode(byte[] InBuffer, ref byte[] OutBuffer, bool Encrypt)
		{
			int algorithm;
			int header = 0;
			bool result;

			// Without encryption a fixed id 28682 is passed in place of the configured one, so
			// EncryptionAlgorithm only takes effect when Encrypt is true.
			if (Encrypt)
				algorithm = FEncryptionAlgorithm;
			else
				algorithm = 28682;
			
			result = __Global.EncodeEx(InBuffer, ref OutBuffer, ref header, FHeader, 
				algorithm, FEncryptionMode, FPassphrase);
			// The first call's result is discarded; only the second call, made after OutBuffer is
			// resized to the length reported in header, decides the outcome.
			SBUtils.__Global.SetLength(ref OutBuffer, header);
			result = __Global.EncodeEx(InBuffer, ref OutBuffer, ref header, FHeader, 
				algorithm, FEncryptionMode, FPassphrase);
			if (result)
			{
				if ((OutBuffer != null ? OutBuffer.Length : 0) != header)
					SBUtils.__Global.SetLength(ref OutBuffer, header);
			}
			else
				SBUtils.__Global.SetLength(ref OutBuffer, 0);
			return result;
		}

		public int PEMDecode(byte[] InBuffer, ref byte[] OutBuffer)
		{
			int header = 0;
			// FHeader is passed by reference, so a decode replaces the Header property with
			// whatever the input carried.
			int result = __Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref header, ref FHeader);

			// Only a first result of 7427 leads to a retry with OutBuffer resized to the length in
			// header; any other first result, including 0, leaves OutBuffer empty and is returned
			// as is.
			if (result == 7427)
			{
				SBUtils.__Global.SetLength(ref OutBuffer, header);
				result = __Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref header, ref FHeader);
				if (result == 0)
				{
					if ((OutBuffer != null ? OutBuffer.Length : 0) != header)
						SBUtils.__Global.SetLength(ref OutBuffer, header);
				}
				else
					SBUtils.__Global.SetLength(ref OutBuffer, 0);
			}
			else
				SBUtils.__Global.SetLength(ref OutBuffer, 0);
			return result;
		}

        public string Header
        {
            get { return FHeader; }
            set { FHeader = value; }
        }

        public string Passphrase
        {
            get { return FPassphrase; }
            set { FPassphrase = value; }
        }

        public int EncryptionAlgorithm
        {
            get { return FEncryptionAlgorithm; }
            set { FEncryptionAlgorithm = value; }
        }

        public TSBSymmetricCryptoMode EncryptionMode
        {
            get { return FEncryptionMode; }
            set { FEncryptionMode = value; }
        }
	}

	public class EElPEMError : ESecureBlackboxError
	{
		public EElPEMError(string Message) : base(Message)
		{
		}
		
		public EElPEMError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElPEMError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
