/*
 * Exposes one shared object of this AesV2 Aes subclass through static Instance.
 */
namespace Cynotor.Ng.Encryption.AesV2.Private
{
    class AesImplementation : Aes
    {
        public static readonly AesImplementation Instance = new AesImplementation();
    }
}
