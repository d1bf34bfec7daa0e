/*
 * Singleton trace indentation counter that moves in steps of two. PoppedToZero marks that the
 * depth reached zero after a Pop or a direct set, and Push clears it.
 */
namespace Cynotor.Ng.LogTrace.Private
{
    public class CIndent
    {
        internal static CIndent Instance { get { return instance; } }
        internal int Level
        {
            get { return _Level; }
            set 
            {
                // Only a value of zero sets the flag; any other value leaves it unchanged.
                if ((_Level = value) == 0) PoppedToZero = true;
            }
        }
        private int _Level;
        internal bool PoppedToZero { get; set; }
        public   void Push() 
        { _Level += 2; PoppedToZero = false; }
        public   void Pop() 
        { if (_Level > 0) { _Level -= 2; if (_Level == 0) PoppedToZero = true; } }

        private static readonly CIndent instance = new CIndent();
    }
}
