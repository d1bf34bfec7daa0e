/*
 * Holds process-wide static Start and End times and a Count starting at zero, beside an instance
 * event whose handlers receive a text in InfoEventArgs; only code in the same assembly can create
 * instances.
 */
using System;

namespace Cynotor.Vccb
{
    public class Debug
    {
        public static DateTime Start;
        public static DateTime End;

        public static int Count = 0;

        public class InfoEventArgs : EventArgs
        {
            public InfoEventArgs(string Text)
            {
                this.Text = Text;
            }

            public string Text { get; private set; }
        }

        public delegate void InfoEventHandler(object sender, InfoEventArgs e);
        public event InfoEventHandler Info;

        internal Debug()
        {
        }

        internal void DebugInfo(object sender, string Text)
        {
        }
    }
}
