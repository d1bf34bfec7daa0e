/*
 * Keeps an ordered list of algorithm classes and builds the crypto object for a requested
 * algorithm from the first class that claims it. The constructor fills the list with six default
 * classes, so classes added later come after them. CreateInstance passes the factory's provider
 * manager and provider to the new object.
 */
using System;
using System.Collections.Generic;
using SBUtils;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Creates the public-key crypto object for an algorithm (given by number or OID) from the
	/// registered classes; null when no class supports it.
	/// </summary>
	public class TElPublicKeyCryptoFactory : TSBDisposableBase
	{
		protected List<TElPublicKeyCrypto.MetaClass> FRegisteredClasses;
		protected TElCustomCryptoProvider FCryptoProvider;
		protected TElCustomCryptoProviderManager FCryptoProviderManager;

		public TElPublicKeyCryptoFactory(TElCustomCryptoProvider CryptoProvider) : this(null, CryptoProvider)
		{
		}

		public TElPublicKeyCryptoFactory(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProviderManager = Manager;
			FCryptoProvider = CryptoProvider;
			FRegisteredClasses = new List<TElPublicKeyCrypto.MetaClass>();
			RegisterDefaultClasses();
		}

		protected void RegisterDefaultClasses()
		{
			RegisterClass(TElRSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElECDSAPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElGOST2001PublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElElGamalPublicKeyCrypto.MetaClass.Instance);
			RegisterClass(TElDHPublicKeyCrypto.MetaClass.Instance);
		}

		/// <summary>
		/// Appends without checking for duplicates. Lookup takes the first match, so a class added
		/// here never overrides a default class that supports the same algorithm.
		/// </summary>
		public void RegisterClass(TElPublicKeyCrypto.MetaClass Cls)
		{
			FRegisteredClasses.Add(Cls);
		}

		public TElPublicKeyCrypto CreateInstance(byte[] OID)
		{
			// Registration order decides: the first class whose IsAlgorithmSupported returns true
			// is used, and the rest are not asked.
			foreach (TElPublicKeyCrypto.MetaClass Cls in FRegisteredClasses)
			{
				if (Cls.IsAlgorithmSupported(OID))
					return (TElPublicKeyCrypto)Cls.@new(OID, FCryptoProviderManager, FCryptoProvider);
			}
			return null;
		}

		public TElPublicKeyCrypto CreateInstance(int Alg)
		{
			foreach (TElPublicKeyCrypto.MetaClass Cls in FRegisteredClasses)
			{
				if (Cls.IsAlgorithmSupported(Alg))
					return (TElPublicKeyCrypto)Cls.@new(Alg, FCryptoProviderManager, FCryptoProvider);
			}
			return null;
		}
	}
}
