/*
 * Holds a GOST R 34.10-94 key for the built-in crypto provider. It keeps the P, Q and A values,
 * the secret X, the public Y, and the OIDs of its own, digest and encryption parameter sets. The
 * constructor calls Reset, which loads a default parameter set, so P, Q and A are filled before
 * anything else runs. Values arrive through Generate, the Import methods, or SetKeyProp one
 * property at a time, and these paths set the flags that GetIsPublic and GetIsSecret report.
 * Export, GetKeyProp, Clone and Equals read the same fields back, and the nested MetaClass lets
 * the provider create instances by type.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBUtils;
using System.Runtime.InteropServices;
using SBConstants;
using SBMath;
using SBCryptoProvUtils;
using SBGOST341001;
using SBGOST341094;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Key object used by the built-in provider; P, Q and A must all be non-empty before Generate
	/// can run or before either key flag can become true.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class TElBuiltInGOST341094CryptoKey : TElBuiltInCryptoKey
	{
		
		/// <summary>
		/// P value, loaded by LoadParamset or set directly through SetKeyProp. LoadParamset sizes
		/// it to 64 or 128 bytes, depending on the parameter set.
		/// </summary>
		internal byte[] FP;
		
		/// <summary>
		/// Q value; every parameter set in LoadParamset sizes it to 32 bytes.
		/// </summary>
		internal byte[] FQ;
		
		/// <summary>
		/// A value, sized like P by LoadParamset.
		/// </summary>
		internal byte[] FA;
		
		/// <summary>
		/// Public value. Its presence, together with P, Q and A, makes UpdateKeyFlags report a
		/// public key.
		/// </summary>
		internal byte[] FY;
		
		/// <summary>
		/// Secret value. Its presence, together with P, Q and A, makes UpdateKeyFlags report a
		/// secret key.
		/// </summary>
		internal byte[] FX;
		
		/// <summary>
		/// Stored and returned through the C key property. Generate and Equals do not read it.
		/// </summary>
		internal byte[] FC;
		
		/// <summary>
		/// Stored and returned through the D key property. Generate and Equals do not read it.
		/// </summary>
		internal byte[] FD;
		
		/// <summary>
		/// Set from the x0 key property as an unsigned value, and cast back to int when GetKeyProp
		/// returns it.
		/// </summary>
		internal uint Fx0;
		
		/// <summary>
		/// OID of the parameter set that P, Q and A were loaded from. Reset sets it to the CP_A
		/// set.
		/// </summary>
		internal byte[] FParamSet;
		
		/// <summary>
		/// Digest parameter set OID. It is stored and compared, but setting it never changes P, Q,
		/// A or the flags.
		/// </summary>
		internal byte[] FDigestParamSet;
		
		/// <summary>
		/// Encryption parameter set OID, handled the same way as the digest parameter set.
		/// </summary>
		internal byte[] FEncryptionParamSet;
		
		/// <summary>
		/// Set by Generate, ImportPublic and UpdateKeyFlags, and cleared by Reset.
		/// </summary>
		internal bool FPublicKey;
		
		/// <summary>
		/// Set by Generate, ImportSecret and UpdateKeyFlags, and cleared by Reset and ClearSecret.
		/// </summary>
		internal bool FSecretKey;
		
		/// <summary>
		/// Passes P, Q, A and Y to TrimParam after generation. X is passed only when a secret key
		/// is held.
		/// </summary>
		internal void TrimParams()
		{
			__Global.TrimParam( FP );
			__Global.TrimParam( FQ );
			__Global.TrimParam( FA );
			__Global.TrimParam( FY );
			if ( FSecretKey )
			__Global.TrimParam( FX );
		}

		protected override bool GetIsPublic()
		{
			bool result = FPublicKey;
			return result;
		}

		protected override bool GetIsSecret()
		{
			bool result = FSecretKey;
			return result;
		}

		/// <summary>
		/// The secret part is always reported as exportable; ExportSecret copies X out with no
		/// further check.
		/// </summary>
		protected override bool GetIsExportable()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// The key exists only in memory, which matches the null storage returned by GetKeyStorage.
		/// </summary>
		protected override bool GetIsPersistent()
		{
			bool result = false;
			return result;
		}

		protected override bool GetIsValid()
		{
			bool result = true;
			return result;
		}

		protected override int GetAlgorithm()
		{
			int result = 29700;
			return result;
		}

		protected override TElCustomCryptoKeyStorage GetKeyStorage()
		{
			TElCustomCryptoKeyStorage result = null;
			return result;
		}

		/// <summary>
		/// Fills P, Q and A from the hex table of the parameter set named by the OID. The two
		/// buffers are first sized to fLen, and Q to 32, then StringToBinary writes into them.
		/// </summary>
		protected void LoadParamset(byte[] Paramset)
		{
			int fLen;
			// The TEST set is the only one with a 64-byte P and A; every other set uses 128 bytes.
			if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_TEST ) )
			{
				fLen = 64;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "EE8172AE8996608FB69359B89EB82A69854510E2977A4D63BC97322CE5DC3386EA0A12B343E9190F23" +
					"177539845839786BB0C345D165976EF2195EC9B1C379E3", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "9E96031500C8774A869582D4AFDE2127AFAD2538B4B6270A6F7C8837B50D50F206755984A49E5093" +
					"04D648BE2AB5AAB18EBE2CD46AC3D8495B142AA6CE23E21C", ref FA, ref fLen );

				// fLen is set back to 32 here, because the value passed for P and A does not fit
				// the 32-byte Q.
				fLen = 32;
				SBUtils.__Global.StringToBinary( "98915E7EC8265EDFCDA31E88F24809DDB064BDC7285DD50D7289F0AC6F49DD2D", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "B4E25EFB018E3C8B87505E2A67553C5EDC56C2914B7E4F89D23F03F03377E70A2903489DD60E78418" +
					"D3D851EDB5317C4871E40B04228C3B7902963C4B7D85D52B9AA88F2AFDBEB28DA8869D6DF846A1D98924E925561BD69" +
					"300B9DDD05D247B5922D967CBB02671881C57D10E5EF72D3E6DAD4223DC82AA1F7D0294651A480DF", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "8FD36731237654BBE41F5F1F8453E71CA414FFC22C25D915309E5D2E62A2A26C7111F3FC79568DAF" +
					"A028042FE1A52A0489805C0DE9A1A469C844C7CABBEE625C3078888C1D85EEA883F1AD5BC4E6776E8E1A0750912DF64" +
					"F79956499F1E182475B0B60E2632ADCD8CF94E9C54FD1F3B109D81F00BF2AB8CB862ADF7D40B9369A", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "972432A437178B30BD96195B773789AB2FFF15594B176DD175B63256EE5AF2CF", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_B ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "C6971FC57524B30C9018C5E621DE15499736854F56A6F8AEE65A7A404632B1BCF0349FFCAFCB0A1031" +
					"77971FC1612ADCDB8C8CC938C70225C8FD12AFF01B1D064E0AD6FDE6AB9159166CB9F2FC171D92F0CC7B6A6B2CD7FA34" +
					"2ACBE2C9315A42D576B1ECCE77A963157F3D0BD96A8EB0B0F3502AD238101B05116334F1E5B7AB", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "3D26B467D94A3FFC9D71BF8DB8934084137264F3C2E9EB16DCA214B8BC7C872485336744934FD2EF5" +
					"943F9ED0B745B90AA3EC8D70CDC91682478B664A2E1F8FB56CEF2972FEE7EDB084AF746419B854FAD02CC3E3646FF2E" +
					"1A18DD4BEB3C44F7F2745588029649674546CC9187C207FB8F2CECE8E2293F68395C4704AF04BAB5", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "B09D634C10899CD7D4C3A7657403E05810B07C61A688BAB2C37F475E308B0607", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_C ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "9D88E6D7FE3313BD2E745C7CDD2AB9EE4AF3C8899E847DE74A33783EA68BC30588BA1F738C6AAF8AB3" +
					"50531F1854C3837CC3C860FFD7E2E106C3F63B3D8A4C034CE73942A6C3D585B599CF695ED7A3C4A93B2B947B7157BB1A" +
					"1C043AB41EC8566C6145E938A611906DE0D32E562494569D7E999A0DDA5C879BDD91FE124DF1E9", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "7447ED7156310599070B12609947A5C8C8A8625CF1CF252B407B331F93D639DDD1BA392656DECA992D" +
					"D035354329A1E95A6E32D6F47882D960B8F10ACAFF796D13CD9611F853DAB6D2623483E46788708493937A1A2944259" +
					"8AEC2E0742022563440FE9C18740ECE6765AC05FAF024A64B026E7E408840819E962E7E5F401AE3", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "FADD197ABD19A1B4653EECF7ECA4D6A22B1F7F893B641F901641FBB555354FAF", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_D ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "80F102D32B0FD167D069C27A307ADAD2C466091904DBAA55D5B8CC7026F2F7A1919B890CB652C40E05" +
					"4E1E9306735B43D7B279EDDF9102001CD9E1A831FE8A163EED89AB07CF2ABE8242AC9DEDDDBF98D62CDDD1EA4F5F15D3" +
					"A42A6677BDD293B24260C0F27C0F1D15948614D567B66FA902BAA11A69AE3BCEADBB83E399C9B5", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "6BCC0B4FADB3889C1E06ADD23CC09B8AB6ECDEDF73F04632595EE4250005D6AF5F5ADE44CB1E26E6263" +
					"C672347CFA26F9E9393681E6B759733784CDE5DBD9A14A39369DFD99FA85CC0D10241C4010343F34A91393A706CF1267" +
					"7CBFA1F578D6B6CFBE8A1242CFCC94B3B653A476E145E3862C18CC3FED8257CFEF74CDB205BF1", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "F0F544C418AAC234F683F033511B65C21651A6078BDA2D69BB9F732867502149", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHA ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "CA3B3F2EEE9FD46317D49595A9E7518E6C63D8F4EB4D22D10D28AF0B8839F079F8289E603B0353078" +
					"4B9BB5A1E76859E4850C670C7B71C0DF84CA3E0D6C177FE9F78A9D8433230A883CD82A2B2B5C7A3306980278570CDB79" +
					"BF01074A69C9623348824B0C53791D53C6A78CAB69E1CFB28368611A397F50F541E16DB348DBE5F", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "BE27D652F2F1E339DA734211B85B06AE4DE236AA8FBEEB3F1ADCC52CD43853777E834A6A518138678A8" +
					"ADBD3A55C70A7EAB1BA7A0719548677AAF4E609FFB47F6B9D7E45B0D06D83D7ADC53310ABD85783E7317F7EC73268B6" +
					"A9C08D260B85D8485696CA39C17B17F044D1E050489036ABD381C5E6BF82BA352A1AFF136601AF", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "CAE4D85F80C147704B0CA48E85FB00A9057AA4ACC44668E17F1996D7152690D9", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHB ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "9286DBDA91ECCFC3060AA5598318E2A639F5BA90A4CA656157B2673FB191CD0589EE05F4CEF1BD13508" +
					"40827145" +
					"8C30851CE7A4EF534742BFB11F4743C8F787B11193BA304C0E6BCA25701BF88AF1CB9B8FD4711D89F" +
					"88E32B37D95316541BF1E5DBB4989B3DF13659B88C0F97A3C1087B9F2D5317D557DCD4AFC6D0A754E279", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "7E9C3096676F51E3B2F9884CF0AC2156779496F410E049CED7E53D8B7B5B366B1A6008E5196605A55E8" +
					"9C3190DABF80B9F1163C979FCD18328DAE5E9048811B370107BB7715F82091BB9DE0E33EE2FED6255474F8769FCE5EAF" +
					"AEEF1CB5A32E0D5C6C2F0FC0B3447072947F5B4C387666993A333FC06568E534AD56D2338D729", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "C966E9B3B8B7CDD82FF0F83AF87036C38F42238EC50A876CD390E43D67B6013F", ref FQ, ref fLen );
			}
			else if ( SBUtils.__Global.CompareContent( Paramset, SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_XCHC ) )
			{
				fLen = 128;
				SBUtils.__Global.SetLength( ref FP, fLen );
				SBUtils.__Global.SetLength( ref FQ, 32 );
				SBUtils.__Global.SetLength( ref FA, fLen );
				SBUtils.__Global.StringToBinary( "B194036ACE14139D36D64295AE6C50FC4B7D65D8B340711366CA93F383653908EE637BE42805" +
					"1D86612670AD7B402C09B820FA77D9DA29C8111A8496DA6C261A53ED252E4D8A69A20376E6ADDB3BDCD331749A491A18" +
					"4B8FDA6D84C31CF05F9119B5ED35246EA4562D85928BA1136A8D0E5A7E5C764BA89020" +
					"29A1336C631A1D", ref FP, ref fLen );
				SBUtils.__Global.StringToBinary( "3F1817052BAA7598FE3E4F4FC5C5F616E122CFF9EBD89EF81DC7CE8BF56CC64B43586C80F1C4F56DD57" +
					"18FDD76300BE336784259CA25AADE5A483F64C02A20CF4A10F9C189C433DEFE31D263E6C9764660A731ECCAECB74C8279" +
					"303731E8CF69205BC73E5A70BDF93E5BB681DAB4EEB9C733CAAB2F673C475E0ECA921D29782E", ref FA, ref fLen );

				fLen = 32;
				SBUtils.__Global.StringToBinary( "96120477DF0F3896628E6F4A88D83C93204C210FF262BCCB7DAE450355125259", ref FQ, ref fLen );
			}
			else
			{
				// The exception is thrown before any buffer is resized, so an unknown OID leaves
				// P, Q and A as they were.
				throw new EElCryptoKeyError( "Invalid property value" );
			}
		}

		/// <summary>
		/// Reset runs during construction, so a new key already holds the CP_A values and Generate
		/// can run with no Params.
		/// </summary>
		public TElBuiltInGOST341094CryptoKey(TElCustomCryptoProvider CryptoProvider) : base( CryptoProvider )
		{
			Reset();
		}

		/// <summary>
		/// Releases the key buffers before base.Destroy tears down the rest of the object.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref FQ );
			SBUtils.__Global.ReleaseArray( ref FA );
			SBUtils.__Global.ReleaseArray( ref FY );
			SBUtils.__Global.ReleaseArray( ref FX );
			SBUtils.__Global.ReleaseArray( ref FC );
			SBUtils.__Global.ReleaseArray( ref FD );
			SBUtils.__Global.ReleaseArray( ref FParamSet );
			SBUtils.__Global.ReleaseArray( ref FDigestParamSet );
			SBUtils.__Global.ReleaseArray( ref FEncryptionParamSet );
			base.Destroy();
		}

		/// <summary>
		/// Derives a new X and Y from the current P, Q and A. Params are applied first through
		/// SetKeyProp, so a parameter-set OID in Params replaces P, Q and A before generation
		/// starts.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Only Bits is compared with the provider limit. The size of the generated values
			// comes from P, Q and A.
			if ( FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize )
				throw new EElBuiltInCryptoProviderError( "Public key is too long" );

			if ( Params != null )
			{
				// Entries are applied in order, and a parameter-set entry reloads P, Q and A. For
				// example, a P given before the parameter set is overwritten, while one given
				// after it is kept.
				for ( int i = 0, stop_ = Params.Count - 1; i <= stop_; i++ )
				{
					SetKeyProp( Params.get_OIDs( i ), Params[ i ] );
				}
			}

			// The five TLInt values are created before the try block, so the finally block can
			// destroy all of them even when the length check below throws.
			TLInt p, q, a, x, y;
			SBMath.__Global.LCreate( out p );
			SBMath.__Global.LCreate( out q );
			SBMath.__Global.LCreate( out a );
			SBMath.__Global.LCreate( out x );
			SBMath.__Global.LCreate( out y );
			try
			{ 
				// Any empty one of P, Q or A makes generation fail before the signer is called.
				if ( ( FP == null ? 0 : FP.Length ) == 0 || ( FQ == null ? 0 : FQ.Length ) == 0 || ( FA == null ? 0 : FA.Length ) == 0 )
					throw new EElBuiltInCryptoProviderError( "Key generation failed" );

				SBUtils.__Global.PointerToLInt( ref p, FP, FP == null ? 0 : FP.Length );
				SBUtils.__Global.PointerToLInt( ref q, FQ, FQ == null ? 0 : FQ.Length );
				SBUtils.__Global.PointerToLInt( ref a, FA, FA == null ? 0 : FA.Length );
				SBGOST341094.TElGOSTSigner.Generate_Keys( p, q, a, ref x, ref y );
				__Global.LIntToByteArray( x, ref FX );
				__Global.LIntToByteArray( y, ref FY );
				// Both flags are set directly here, because X and Y were just produced together.
				FSecretKey = true;
				FPublicKey = true;
				TrimParams();
			}
			finally
			{
				SBMath.__Global.LDestroy( ref p );
				SBMath.__Global.LDestroy( ref q );
				SBMath.__Global.LDestroy( ref a );
				SBMath.__Global.LDestroy( ref x );
				SBMath.__Global.LDestroy( ref y );
			}
		}

		/// <summary>
		/// Calls base.Reset first, then empties every value and zeroes x0. It then restores the
		/// default parameter set and reloads P, Q and A from it. Both flags end up false even
		/// though P, Q and A are filled.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength( ref FP, 0 );
			SBUtils.__Global.SetLength( ref FQ, 0 );
			SBUtils.__Global.SetLength( ref FA, 0 );
			SBUtils.__Global.SetLength( ref FY, 0 );
			SBUtils.__Global.SetLength( ref FX, 0 );
			SBUtils.__Global.SetLength( ref FC, 0 );
			SBUtils.__Global.SetLength( ref FD, 0 );

			Fx0 = 0;

			FParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A; 
			// Loading here is why a freshly reset key has non-empty P, Q and A.
			LoadParamset( FParamSet );

			FDigestParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			FEncryptionParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			FPublicKey = false;
			FSecretKey = false;
		}

		/// <summary>
		/// Copies Size bytes from Buffer at StartIndex into Y and reverses their order;
		/// ExportPublic reverses them back. With Size 0, Y is emptied and FPublicKey keeps its
		/// previous value.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			SBUtils.__Global.SetLength( ref FY, Size );
			if ( Size > 0 )
			{
				SBUtils.__Global.Move( Buffer, StartIndex, FY, 0, Size );
				// Reverses the byte order of Y. For example, an import of 01 02 03 stores 03 02
				// 01, and ExportPublic hands back 01 02 03.
				FY = SBUtils.__Global.ChangeByteOrder( FY );
				FPublicKey = true;
			}
		}

		/// <summary>
		/// Works like ImportPublic, but for X and FSecretKey.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			SBUtils.__Global.SetLength( ref FX, Size );
			if ( Size > 0 )
			{
				SBUtils.__Global.Move( Buffer, StartIndex, FX, 0, Size );
				FX = SBUtils.__Global.ChangeByteOrder( FX );
				FSecretKey = true;
			}
		}

		/// <summary>
		/// Copies Y out in reversed byte order. A Size smaller than Y only reports the needed
		/// length: with a 128-byte Y and Size 0, the call returns Size 128 and copies nothing, so
		/// the caller can allocate and call again.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] res = null;

			try
			{
				SBUtils.__Global.SetLength( ref res, 0 );

				if ( Size < ( FY == null ? 0 : FY.Length ) )
				{
					Size = FY == null ? 0 : FY.Length;
					return;
				}

				// From here on Size holds the exact length of Y, even if the caller passed a
				// larger buffer.
				Size = FY == null ? 0 : FY.Length;
				res = SBUtils.__Global.ChangeByteOrder( FY );
				if ( ( FY == null ? 0 : FY.Length ) > 0 )
				
				SBUtils.__Global.Move( res, 0, Buffer, StartIndex, Size );
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref res );
			}
		}

		/// <summary>
		/// Works like ExportPublic, but for X. A Size that is too small likewise only reports the
		/// needed length.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] res = null;

			try
			{
				SBUtils.__Global.SetLength( ref res, 0 );

				if ( Size < ( FX == null ? 0 : FX.Length ) )
				{
					Size = FX == null ? 0 : FX.Length;
					return;
				}

				Size = FX == null ? 0 : FX.Length;
				res = SBUtils.__Global.ChangeByteOrder( FX );
				if ( ( FX == null ? 0 : FX.Length ) > 0 )
				
				SBUtils.__Global.Move( res, 0, Buffer, StartIndex, Size );
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref res );
			}
		}

		/// <summary>
		/// The new key starts from its constructor's Reset state. The code then copies in P, Q, A,
		/// Y, X, both flags and the three parameter-set buffers. C, D and x0 are not copied, so the
		/// clone keeps the empty and zero values from Reset.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInGOST341094CryptoKey result = new TElBuiltInGOST341094CryptoKey( FCryptoProvider );
			result.FP = SBUtils.__Global.CloneArray( FP );
			result.FQ = SBUtils.__Global.CloneArray( FQ );
			result.FA = SBUtils.__Global.CloneArray( FA );
			result.FY = SBUtils.__Global.CloneArray( FY );
			result.FX = SBUtils.__Global.CloneArray( FX );
			result.FSecretKey = FSecretKey;
			result.FPublicKey = FPublicKey;
			result.FParamSet = SBUtils.__Global.CloneBuffer( FParamSet );
			result.FDigestParamSet = SBUtils.__Global.CloneBuffer( FDigestParamSet );
			result.FEncryptionParamSet = SBUtils.__Global.CloneBuffer( FEncryptionParamSet );
			return result;
		}

		/// <summary>
		/// Takes a full Clone and then clears its secret part, so the returned key keeps its public
		/// flag and has no X.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElBuiltInGOST341094CryptoKey result = (TElBuiltInGOST341094CryptoKey) Clone( Params );
			result.ClearSecret();
			return result;
		}

		/// <summary>
		/// Clears the whole key, secret included, and restores the default parameter set, because
		/// it goes through Reset.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		/// <summary>
		/// Only X and FSecretKey change here. Y and FPublicKey keep their values.
		/// </summary>
		public override void ClearSecret()
		{
			FX = SBUtils.__Global.EmptyArray();
			FSecretKey = false;
		}

		/// <summary>
		/// Returns the value matching PropID, passed through CloneBuffer. x0 is first converted to
		/// a buffer from its int cast. An unknown PropID returns Default unchanged.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P ) )
				result = SBUtils.__Global.CloneBuffer( FP );
			else
				if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q ) )
					result = SBUtils.__Global.CloneBuffer( FQ );
				else
					if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A ) )
						result = SBUtils.__Global.CloneBuffer( FA );
					else
						if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X ) )
							result = SBUtils.__Global.CloneBuffer( FX );
						else
							if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y ) )
								result = SBUtils.__Global.CloneBuffer( FY );
							else
								if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C ) )
									result = SBUtils.__Global.CloneBuffer( FC );
								else
									if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D ) )
										result = SBUtils.__Global.CloneBuffer( FD );
									else
										if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0 ) )
											result = SBCryptoProvUtils.__Global.GetBufferFromInteger( (int)( Fx0 ) );
										else
											if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET ) )
												result = SBUtils.__Global.CloneBuffer( FParamSet );
											else
												if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET ) )
													result = SBUtils.__Global.CloneBuffer( FDigestParamSet );
												else
													if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET ) )
														result = SBUtils.__Global.CloneBuffer( FEncryptionParamSet );
													else
														result = Default;
			
			return result;
		}

		/// <summary>
		/// Stores the value matching PropID. Changes to P, Q, A, X, Y, C, D, x0 or the parameter
		/// set recompute both flags through UpdateKeyFlags. The digest and encryption parameter
		/// sets leave the flags alone, and an unknown PropID is ignored.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P ) )
			{
				FP = SBUtils.__Global.CloneBuffer( Value );
				UpdateKeyFlags();
			}
			else
			{
				if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q ) )
				{
					FQ = SBUtils.__Global.CloneBuffer( Value );
					UpdateKeyFlags();
				}
				else
				{
					if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A ) )
					{
						FA = SBUtils.__Global.CloneBuffer( Value );
						UpdateKeyFlags();
					}
					else
					{
						if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X ) )
						{
							FX = SBUtils.__Global.CloneBuffer( Value );
							UpdateKeyFlags();
						}
						else
						{
							if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y ) )
							{
								FY = SBUtils.__Global.CloneBuffer( Value );
								UpdateKeyFlags();
							}
							else
							{
								if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_C ) )
								{
									FC = SBUtils.__Global.CloneBuffer( Value );
									UpdateKeyFlags();
								}
								else
								{
									if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_D ) )
									{
										FD = SBUtils.__Global.CloneBuffer( Value );
										UpdateKeyFlags();
									}
									else
									{
										if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X0 ) )
										{
											// Reads an integer from the start of Value and keeps
											// it as an unsigned value.
											Fx0 = (uint)( SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer( Value, 0 ) );
											UpdateKeyFlags();
										}
										else
										{
											if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET ) )
											{
												FParamSet = SBUtils.__Global.CloneBuffer( Value );
												// Loading the parameter set replaces P, Q and A. An
												// unknown OID makes LoadParamset throw.
												LoadParamset( Value );
												UpdateKeyFlags();
											}
											else
											{
												if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET ) )
													FDigestParamSet = SBUtils.__Global.CloneBuffer( Value );
												else
													if ( SBUtils.__Global.CompareContent( PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET ) )
														FEncryptionParamSet = SBUtils.__Global.CloneBuffer( Value );
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keys of another algorithm are never equal. All values are compared, except X when
		/// PublicOnly is true, and C, D and x0 are not compared.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			// tmp is reused for every property fetched from Source.
			byte[] tmp = null;
			bool result;
			try
			{
				result = false;
				// Exits at once with false when the algorithms differ, before any property of
				// Source is read.
				if ( Algorithm != Source.Algorithm )
					return result;

				result = true;
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, null );
				// Each value matches only when the lengths are equal and CompareMem finds the same
				// bytes. Once result is false, the && skips the remaining comparisons, though
				// GetKeyProp is still called for each property.
				result = result && ( FP == null ? 0 : FP.Length ) == ( tmp == null ? 0 : tmp.Length ) && SBUtils.__Global.CompareMem( FP, 0, tmp, 0, FP == null ? 0 : FP.Length );
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, null );
				result = result && ( FQ == null ? 0 : FQ.Length ) == ( tmp == null ? 0 : tmp.Length ) && SBUtils.__Global.CompareMem( FQ, 0, tmp, 0, FQ == null ? 0 : FQ.Length );
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, null );
				result = result && ( FA == null ? 0 : FA.Length ) == ( tmp == null ? 0 : tmp.Length ) && SBUtils.__Global.CompareMem( FA, 0, tmp, 0, FA == null ? 0 : FA.Length );
				if ( !PublicOnly )
				{
					tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, null );
					result = result && ( FX == null ? 0 : FX.Length ) == ( tmp == null ? 0 : tmp.Length ) && SBUtils.__Global.CompareMem( FX, 0, tmp, 0, FX == null ? 0 : FX.Length );
				}
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, null );
				result = result && ( FY == null ? 0 : FY.Length ) == ( tmp == null ? 0 : tmp.Length ) && SBUtils.__Global.CompareMem( FY, 0, tmp, 0, FY == null ? 0 : FY.Length );
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null );
				// Parameter-set OIDs are compared with CompareContent rather than with a length
				// check followed by CompareMem.
				result = result && SBUtils.__Global.CompareContent( tmp, FParamSet );
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null );
				result = result && SBUtils.__Global.CompareContent( tmp, FDigestParamSet );
				tmp = Source.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null );
				result = result && SBUtils.__Global.CompareContent( tmp, FEncryptionParamSet );
			}
			finally
			{
				SBUtils.__Global.ReleaseBuffer( ref tmp );
			}
			return result;
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST341094CryptoKey.MetaClass.Instance;
		}
		
		/// <summary>
		/// Factory descriptor for this key type, with one shared instance built by the static
		/// constructor.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Assigned once, in the static constructor, and returned by Instance.
			/// </summary>
			internal new readonly static MetaClass fInstance;
			public MetaClass() : base()
			{

			}

			public new static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Reports the concrete key type that this metaclass creates.
			/// </summary>
			public override Type ActualType
			{
				get
				{
					return typeof( TElBuiltInGOST341094CryptoKey );
				}
			}

			/// <summary>
			/// Creates a key bound to the given provider; like any new key, it starts in the Reset
			/// state.
			/// </summary>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInGOST341094CryptoKey( CryptoProvider );
			}
		}

		/// <summary>
		/// The public flag needs P, Q, A and Y to be non-empty, and the secret flag needs P, Q, A
		/// and X. For example, right after Reset, setting Y makes the key public but not secret.
		/// Emptying P afterwards clears both flags.
		/// </summary>
		private void UpdateKeyFlags()
		{
			FPublicKey = ( FP == null ? 0 : FP.Length ) > 0 && ( FQ == null ? 0 : FQ.Length ) > 0 && ( FA == null ? 0 : FA.Length ) > 0 && ( FY == null ? 0 : FY.Length ) > 0;
			FSecretKey = ( FP == null ? 0 : FP.Length ) > 0 && ( FQ == null ? 0 : FQ.Length ) > 0 && ( FA == null ? 0 : FA.Length ) > 0 && ( FX == null ? 0 : FX.Length ) > 0;
		}
	}
}
