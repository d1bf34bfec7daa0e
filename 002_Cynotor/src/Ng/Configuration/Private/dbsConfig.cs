using System.Collections.Generic;

namespace Cynotor.Ng.Configuration.Private
{
    /// <summary>
	/// Configuration values stored by their key and value name.
	/// </summary>
    internal class dbsConfig : Dictionary<ConfigKey, ConfigData>
    {
        #region Members
        #endregion

        #region construction
        public dbsConfig()
		{
		}
		#endregion
	}
}
