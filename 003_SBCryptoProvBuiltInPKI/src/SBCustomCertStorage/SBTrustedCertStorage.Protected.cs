/*
 * Fields shared by the storage members: the option bits, the lazily rebuilt chain cache, the CRL,
 * the lock and the provider manager, together with the abstract Add and Remove that subclasses
 * implement.
 */
using System;

using SBCRL;
using SBCryptoProv;
using SBCustomCertStorage;
using SBPEM;
using SBPKCS7;
using SBSharedResource;
using SBUtils;
using SBX509;
using SBTypes;

namespace SBCustomCertStorage
{
	public abstract partial class TElCustomCertStorage : TElBaseCertStorage
	{
		private short FOptions;
		
		protected internal bool FRebuildChains;
		
		/// <summary>
		/// Storage indices of the chain-start certificates; valid only while FRebuildChains is
		/// false.
		/// </summary>
		protected internal int[] FChains;
		
		protected internal TElCertificateRevocationList FCRL;
		
		protected internal TElSharedResource FSharedResource;
		
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		public abstract void Add(TElX509Certificate Certificate, bool CopyPrivateKey = true);
		
		public abstract void Remove(int Index);

	}
}
