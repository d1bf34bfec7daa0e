/*
 * Holds one configuration value tagged as unset, text or 32-bit number, together with a flag that
 * masks text in trace output. The constructor chosen fixes the tag, and only the field matching
 * the tag carries meaning. The copy constructor reads the tag first and copies just that field.
 */
using System;

namespace Cynotor.Ng.Configuration.Private
{
    internal class ConfigData
    {
        #region Enums
        public enum EValueType
        {
            NotSet,
            String,
            Dword
        }
        #endregion

        #region members
        private String _sValue;
		private UInt32 _dwValue;
        private EValueType _eType;
        #endregion

        #region constructors
        public ConfigData()
        {
            _eType = EValueType.NotSet;
            HideFromTrace = false;
        }

        public ConfigData(ConfigData orgConfig)
        {
            // HideFromTrace is copied for every tag, but the value fields only for String or
            // Dword; a NotSet source leaves both at their defaults.
            _eType = orgConfig.GetValueType;
            HideFromTrace = orgConfig.HideFromTrace;
            switch (_eType)
            {
                case EValueType.String:
                    _sValue = orgConfig.StringVal;
                    break;
                case EValueType.Dword:
                    _dwValue = orgConfig.DwordVal;
                    break;
                default:
                    break;
            }
        }

        public ConfigData(String sValue, Boolean hideFromTrace = false)
        {
            _eType = EValueType.String;
            _sValue = sValue;
            HideFromTrace = hideFromTrace;
        }

        /// <summary>
        /// Numbers are never hidden from traces, since this constructor forces the flag to false.
        /// </summary>
        public ConfigData(UInt32 dwValue)
        {
            _eType = EValueType.Dword;
            _dwValue = dwValue;
            HideFromTrace = false;
        }
        #endregion

        #region properties
        public EValueType GetValueType
        {
            get { return _eType; }
        }

        public String StringVal
        {
            get { return _sValue; }
        }

        public UInt32 DwordVal
        {
            get { return _dwValue; }
        }

        public Boolean HideFromTrace { get; private set; }
        #endregion

        /// <summary>
        /// The prefix is object's ToString, the full type name. For example, new ConfigData(5u)
        /// gives 'Cynotor.Ng.Configuration.Private.ConfigData value(dword):{5}', while a hidden
        /// string gives the same prefix followed by ' value(string):******'.
        /// </summary>
        public override string ToString()
		{
            String baseString = base.ToString();
            ConfigData.EValueType eValueType = GetValueType;
            switch (eValueType)
            {
                case EValueType.Dword:
                    return String.Format("{0} value(dword):{{{1}}}", baseString, _dwValue);
                case EValueType.String:
                    if (HideFromTrace)
                        return String.Format("{0} value(string):******", baseString);
                    return String.Format("{0} value(string):{{{1}}}", baseString, _sValue);
                default:
                    return String.Format("{0} value(not set)", baseString);
            }
		}

	}
}
