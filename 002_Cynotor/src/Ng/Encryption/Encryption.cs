/*
 * Groups hashing entry points behind a static Instance. The md5 property returns
 * Md5Implementation.Instance each time it is read.
 */
using Cynotor.Ng.Encryption.Md5.Private;

namespace Cynotor.Ng.Encryption
{
    /// <summary>
    /// Collection of encryption algorithms
    /// </summary>
    public class Encryption
    {
        public Md5.Md5 md5
        {
            get
            {
                return Md5Implementation.Instance;
            }
        }

        public static Encryption Instance = new Encryption();
    }
}
