/*
 * Plain data holders: general text plus releases, each a version string with items given as a type
 * string and a value string.
 */
using System.Collections.Generic;

namespace WinRTBase.Code
{
    public class VersionInfo1
    {
        public string General { get; set; }
        public List<Release> Releases { get; set; }
    }

    public class Release
    {
        public string Version { get; set; }
        public List<ReleaseItem> ReleaseItems { get; set; }
    }

    public class ReleaseItem
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
