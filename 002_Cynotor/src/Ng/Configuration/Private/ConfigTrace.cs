/*
 * Gives the configuration code a trace call and an on-switch; both Trace overloads discard their
 * arguments, and Enabled returns true unconditionally.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace Cynotor.Ng.Configuration.Private
{
    /// <summary>
    /// Slim trace interface for configuration.
    /// </summary>
    internal static class ConfigTrace
    {
        public static void Trace(String format, params object[] args)
        {
        }
        public static void Trace(String message)
        {
        }

        public static Boolean Enabled
        {
            get
            {
                return true;
            }
        }
    }
}
