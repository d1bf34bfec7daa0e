/*
 * Defines state records whose Initialize methods allocate fixed-size key and block buffers; the
 * SHA-256 and SHA-512 variants also initialize an embedded SBSHA2 context. Since the arrays are
 * references, a copy of one of these structs shares its buffers with the original.
 */
namespace SBHMAC
{
    using SBHMAC;
    using SBSHA2;
    using SBUtils;
    using System.Runtime.InteropServices;

    public struct TMACMD5Context
    {
        public byte[] NKey;

        public byte[] iKey;

        public byte[] oKey;

        public uint Size;

        public byte[] Buffer;

        public uint BufSize;

        public uint A;

        public uint B;

        public uint C;

        public uint D;

        public void Initialize()
        {
            // Only the arrays are allocated; Size, BufSize and the A to D registers keep whatever
            // values they held.
            this.NKey = new byte[64];
            this.iKey = new byte[64];
            this.oKey = new byte[80];
            this.Buffer = new byte[64];
        }
    }



    public struct TMACSHA1Context
    {
        public byte[] NKey;

        public byte[] iKey;

        public byte[] oKey;

        public uint Size;

        public byte[] Buffer;

        public uint BufSize;

        public uint A;

        public uint B;

        public uint C;

        public uint D;

        public uint E;

        public void Initialize()
        {
            // Same allocation pattern as the MD5 context, with oKey four bytes longer to match the
            // extra E register's width.
            this.NKey = new byte[64];
            this.iKey = new byte[64];
            this.oKey = new byte[84];
            this.Buffer = new byte[64];
        }
    }



    public struct TMACSHA256Context
    {
        public byte[] oKey;

        public TSHA256Context Ctx;

        public void Initialize()
        {
            this.oKey = new byte[64];
            this.Ctx.Initialize();
        }
    }



    public struct TMACSHA512Context
    {
        public byte[] oKey;

        public TSHA512Context Ctx;

        public void Initialize()
        {
            // The SHA-512 variant's oKey is 128 bytes, twice that of the SHA-256 variant.
            this.oKey = new byte[128];
            this.Ctx.Initialize();
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }
}
