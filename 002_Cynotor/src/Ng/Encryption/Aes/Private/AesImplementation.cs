/*
 * Exposes one shared object of this Aes subclass through static Instance.
 */
namespace Cynotor.Ng.Encryption.Aes.Private
{
    class AesImplementation : Aes
    {
        public static readonly AesImplementation Instance = new AesImplementation();
    }
}
