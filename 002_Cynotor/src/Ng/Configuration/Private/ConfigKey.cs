/*
 * Identifies a configuration value by its registry-style key path and value name, normalised so
 * that spelling variants meet. Both parts are lowercased, and trailing backslashes are cut from
 * the path. Equality, hashing and ordering are all built on these normalised strings, which lets
 * the type serve as a dictionary key and as a sortable item.
 */
using System;

namespace Cynotor.Ng.Configuration.Private
{
    /// <summary>
    /// Combination of a registry Key and a Value Name
    /// </summary>
    internal class ConfigKey : IComparable
    {
        #region members
        private String _sKey;
        private String _sValueName;
        #endregion

		#region constructors
        public ConfigKey(String sKey, String sValueName)
        {
            // TrimEnd drops every trailing backslash, so 'Software\App\\' and 'SOFTWARE\app' both
            // become 'software\app'.
            _sKey = sKey.ToLower().TrimEnd(new Char[] { '\\' });  // Registry Pfade dürfen am Ende KEINEN Backslash haben!
            _sValueName = sValueName.ToLower();
        }
		#endregion

		#region properties
        public String Key
        {
            get { return _sKey; }
        }

        public String ValueName
        {
            get { return _sValueName; }
        }
		#endregion

		#region functions
		#region compare
        public static bool operator ==(ConfigKey cKey1, ConfigKey cKey2)
        {
            if (ReferenceEquals(cKey1, cKey2)) return true;
            if (ReferenceEquals(cKey1, null) || ReferenceEquals(cKey2, null)) return false;
			return (cKey1.Key == cKey2.Key) && (cKey1.ValueName == cKey2.ValueName);
        }


        public static bool operator !=(ConfigKey cKey1, ConfigKey cKey2)
        {
            if (ReferenceEquals(cKey1, cKey2)) return false;
            if (ReferenceEquals(cKey1, null) || ReferenceEquals(cKey2, null)) return true;
			return (cKey1.Key != cKey2.Key) || (cKey1.ValueName != cKey2.ValueName);
        }

		/// <summary>
		/// if two objects are equal will be determined by 
		/// comparison of name and path.
		/// </summary>
		/// <param name="obj">a type alter used if objects are equal</param>
		public override bool Equals(object obj)
		{
			return this == obj as ConfigKey;
		}

		public override int GetHashCode()
		{
			// Keys that are equal under == hash alike, because both normalised parts feed the sum.
			return this._sKey.GetHashCode() + this._sValueName.GetHashCode();
		}

		public int CompareTo(object oKey)
		{
            ConfigKey cConfigKey = oKey as ConfigKey;

            // Backslashes are turned into spaces before the path comparison, so a path separator
            // sorts like a space; the value names only decide the order when the paths compare
            // equal.
            String sTempKey = _sKey.Replace('\\', ' ');
            String sTempcConfigKey = cConfigKey.Key.Replace('\\', ' ');
            int result = sTempKey.CompareTo(sTempcConfigKey);
            if (result == 0)
            {
                return cConfigKey.ValueName.CompareTo(_sValueName);
            }
            return result;
		}
		#endregion

        public override string ToString()
		{
            String baseString = base.ToString();
            return String.Format("{0} Key{{{1}}} ValueName{{{2}}}", baseString, _sKey, _sValueName);
		}
		#endregion
	}
}
