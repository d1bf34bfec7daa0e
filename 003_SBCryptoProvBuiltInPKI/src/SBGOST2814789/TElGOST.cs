using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBGOST2814789
{
	/// <summary>
	/// GOST 28147-89 block cipher (ECB block transform) and its MAC (imitovstavka). The block
	/// transform runs in TElGOSTBase, the MAC in BouncyCastle's Gost28147Mac.
	/// </summary>
	public class TElGOST : SBGOSTCommon.TElGOSTBase
	{
		protected internal byte[] fIV;
		protected internal TSBGOST28147CryptMode fMode;
		/// <summary>MAC input gathered by MAC_Block until MAC_Finalize.</summary>
		protected internal List<byte> fMACData = new List<byte>();

		/// <summary>CryptoPro-A S-boxes (id-Gost28147-89-CryptoPro-A-ParamSet), the default.</summary>
		public const string SB_GOST_CRYPTOPRO_A_SBOX = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";

		public TElGOST() : this(MetaClass.Instance.MakeSubstBlock(SB_GOST_CRYPTOPRO_A_SBOX))
		{
		}

		public TElGOST(byte[,] SubstBlock) : base(SubstBlock)
		{
		}

		public byte[] Key
		{
			get { return KeyBytes(); }
			set { int_SetKey(value); }
		}

		public byte[] IV
		{
			get { return fIV; }
			set { fIV = SBUtils.__Global.CloneArray(value); }
		}

		public TSBGOST28147CryptMode Mode
		{
			get { return fMode; }
			set { fMode = value; }
		}

		public override void Reset()
		{
			base.Reset();
			fMACData.Clear();
		}

		public override void Clone(SBGOSTCommon.TElGOSTBase Source)
		{
			base.Clone(Source);
			TElGOST S = Source as TElGOST;
			if (S == null)
				return;
			fIV = SBUtils.__Global.CloneArray(S.fIV);
			fMode = S.fMode;
			fMACData = new List<byte>(S.fMACData);
		}

		/// <summary>Encrypts one block held as two little-endian words, in place.</summary>
		public void EncryptBlock(ref uint B0, ref uint B1)
		{
			ProcessWords(ref B0, ref B1, true);
		}

		public void DecryptBlock(ref uint B0, ref uint B1)
		{
			ProcessWords(ref B0, ref B1, false);
		}

		private void ProcessWords(ref uint B0, ref uint B1, bool Encrypt)
		{
			byte[] buf = new byte[8];
			__Global.PutUInt32LE(B0, buf, 0);
			__Global.PutUInt32LE(B1, buf, 4);
			if (Encrypt)
				int_Encrypt(buf, 0, ref buf, 0);
			else
				int_Decrypt(buf, 0, ref buf, 0);
			SBUtils.__Global.BlockToUInts8(buf, ref B0, ref B1);
		}

		/// <summary>
		/// Encrypts Len bytes (whole blocks) from InBuf at In_StartIdx into OutBuf at Out_StartIdx;
		/// OutPos is the index after the last byte written.
		/// </summary>
		public void Encrypt_Block(byte[] InBuf, int In_StartIdx, int Len, ref byte[] OutBuf, out int OutPos, int Out_StartIdx)
		{
			ProcessBlocks(InBuf, In_StartIdx, Len, ref OutBuf, out OutPos, Out_StartIdx, true);
		}

		public void Decrypt_Block(byte[] InBuf, int In_StartIdx, int Len, ref byte[] OutBuf, out int OutPos, int Out_StartIdx)
		{
			ProcessBlocks(InBuf, In_StartIdx, Len, ref OutBuf, out OutPos, Out_StartIdx, false);
		}

		private void ProcessBlocks(byte[] InBuf, int In_StartIdx, int Len, ref byte[] OutBuf, out int OutPos, int Out_StartIdx, bool Encrypt)
		{
			OutPos = Out_StartIdx;
			for (int i = 0; i + 8 <= Len; i += 8)
			{
				if (Encrypt)
					int_Encrypt(InBuf, In_StartIdx + i, ref OutBuf, OutPos);
				else
					int_Decrypt(InBuf, In_StartIdx + i, ref OutBuf, OutPos);
				OutPos += 8;
			}
		}

		public void MAC_Block(byte[] InBuf, int StartIndex, int Count)
		{
			for (int i = 0; i < Count; i++)
				fMACData.Add(InBuf[StartIndex + i]);
		}

		/// <summary>
		/// Computes the MAC of everything given to MAC_Block under the key, S-boxes and IV (if
		/// set) and returns its first Bits / 8 bytes (at most 4).
		/// </summary>
		public void MAC_Finalize(int Bits, out byte[] Result)
		{
			byte[] sbox = new byte[128];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 16; j++)
					sbox[i * 16 + j] = fSubstBlock[i, j];
			Gost28147Mac mac = new Gost28147Mac();
			mac.Init(new ParametersWithSBox(new KeyParameter(KeyBytes(), 0, 32), sbox));
			byte[] data = fMACData.ToArray();
			// Gost28147Mac takes S-boxes or an IV, not both; the IV is XORed into the first
			// (zero-padded) block, which is what the MAC does with it.
			if (fIV != null && fIV.Length == 8)
			{
				if (data.Length < 8)
					Array.Resize(ref data, 8);
				for (int i = 0; i < 8; i++)
					data[i] ^= fIV[i];
			}
			mac.BlockUpdate(data, 0, data.Length);
			byte[] full = new byte[mac.GetMacSize()];
			mac.DoFinal(full, 0);
			int n = Math.Min(Math.Max(Bits / 8, 0), full.Length);
			Result = new byte[n];
			Array.Copy(full, 0, Result, 0, n);
			fMACData.Clear();
		}

		public override SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public new class MetaClass : SBGOSTCommon.TElGOSTBase.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			public static new MetaClass Instance
			{
				get { return fInstance; }
			}
		}
	}

	public class __Global
	{
		internal static uint GetUInt32LE(byte[] Buf, int Index)
		{
			return (uint)(Buf[Index] | (Buf[Index + 1] << 8) | (Buf[Index + 2] << 16) | (Buf[Index + 3] << 24));
		}

		internal static void PutUInt32LE(uint V, byte[] Buf, int Index)
		{
			Buf[Index] = (byte)V;
			Buf[Index + 1] = (byte)(V >> 8);
			Buf[Index + 2] = (byte)(V >> 16);
			Buf[Index + 3] = (byte)(V >> 24);
		}

		internal static byte[] Copy8(byte[] Buf)
		{
			byte[] res = new byte[8];
			Array.Copy(Buf, 0, res, 0, 8);
			return res;
		}

		/// <summary>
		/// CryptoPro KEK diversification (RFC 4357, 6.5): eight CFB passes of the key over itself,
		/// each with an IV made from the UKM byte's bits.
		/// </summary>
		internal static byte[] DiversifyKEK(TElGOST G, byte[] KEK, byte[] UKM)
		{
			byte[] k = SBUtils.__Global.CloneArray(KEK);
			for (int i = 0; i < 8; i++)
			{
				uint s1 = 0, s2 = 0;
				for (int j = 0; j < 8; j++)
				{
					uint kj = __Global.GetUInt32LE(k, j * 4);
					if (((UKM[i] >> j) & 1) != 0)
						s1 += kj;
					else
						s2 += kj;
				}
				byte[] iv = new byte[8];
				__Global.PutUInt32LE(s1, iv, 0);
				__Global.PutUInt32LE(s2, iv, 4);
				G.Key = k;
				byte[] nk = new byte[32];
				byte[] gamma = new byte[8];
				for (int b = 0; b < 4; b++)
				{
					G.int_Encrypt(iv, 0, ref gamma, 0);
					for (int t = 0; t < 8; t++)
						nk[b * 8 + t] = (byte)(k[b * 8 + t] ^ gamma[t]);
					Array.Copy(nk, b * 8, iv, 0, 8);
				}
				k = nk;
			}
			return k;
		}

		/// <summary>
		/// CryptoPro key wrap (RFC 4357, 6.3): the 32-byte CEK is ECB-encrypted under the
		/// diversified KEK, and its 4-byte MAC is made under the same key with the UKM as IV.
		/// </summary>
		public static bool KeyWrapCryptoPro(byte[] UKM, byte[] CEK, byte[] KEK, ref byte[] WrappedKey, ref int WrappedKeySize, ref byte[] CEKMAC, ref int CEKMACSize)
		{
			if (UKM == null || UKM.Length < 8 || CEK == null || CEK.Length != 32 || KEK == null || KEK.Length != 32)
				return false;
			if (WrappedKeySize < 32 || CEKMACSize < 4)
			{
				WrappedKeySize = 32;
				CEKMACSize = 4;
				return false;
			}
			TElGOST G = new TElGOST();
			byte[] kek = DiversifyKEK(G, KEK, UKM);
			G.Key = kek;
			G.Mode = TSBGOST28147CryptMode.cmECB;
			if (WrappedKey == null || WrappedKey.Length < 32)
				SBUtils.__Global.SetLength(ref WrappedKey, 32);
			int outPos;
			G.Encrypt_Block(CEK, 0, 32, ref WrappedKey, out outPos, 0);
			G.IV = __Global.Copy8(UKM);
			G.MAC_Block(CEK, 0, 32);
			byte[] mac;
			G.MAC_Finalize(32, out mac);
			if (CEKMAC == null || CEKMAC.Length < 4)
				SBUtils.__Global.SetLength(ref CEKMAC, 4);
			Array.Copy(mac, 0, CEKMAC, 0, 4);
			WrappedKeySize = 32;
			CEKMACSize = 4;
			return true;
		}

		/// <summary>
		/// Reverses KeyWrapCryptoPro; false when the MAC of the unwrapped key does not match.
		/// </summary>
		public static bool KeyUnwrapCryptoPro(byte[] UKM, byte[] WrappedKey, byte[] KEK, byte[] CEKMAC, ref byte[] UnwrappedKey, ref int UnwrappedKeySize)
		{
			if (UKM == null || UKM.Length < 8 || WrappedKey == null || WrappedKey.Length < 32 || KEK == null || KEK.Length != 32 || CEKMAC == null || CEKMAC.Length < 4)
				return false;
			if (UnwrappedKeySize < 32)
			{
				UnwrappedKeySize = 32;
				return false;
			}
			TElGOST G = new TElGOST();
			byte[] kek = DiversifyKEK(G, KEK, UKM);
			G.Key = kek;
			G.Mode = TSBGOST28147CryptMode.cmECB;
			byte[] cek = new byte[32];
			int outPos;
			G.Decrypt_Block(WrappedKey, 0, 32, ref cek, out outPos, 0);
			G.IV = __Global.Copy8(UKM);
			G.MAC_Block(cek, 0, 32);
			byte[] mac;
			G.MAC_Finalize(32, out mac);
			for (int i = 0; i < 4; i++)
				if (mac[i] != CEKMAC[i])
					return false;
			if (UnwrappedKey == null || UnwrappedKey.Length < 32)
				SBUtils.__Global.SetLength(ref UnwrappedKey, 32);
			Array.Copy(cek, 0, UnwrappedKey, 0, 32);
			UnwrappedKeySize = 32;
			return true;
		}
	}
}
