/*
 * Lets callers register typed holder objects under configuration value names and then fill them by
 * name. Each SetValueBinding overload wraps the holder in a binding record and adds it to the
 * single BindingFunctions list this object owns. Later UpdateValue calls and the key check
 * therefore reach the same records. The holders are classes shared by reference, so a value stored
 * through a record shows up directly in the caller's StringBind or DwordBind.
 */
using System;
using Cynotor.Ng.Configuration.Private;

namespace Cynotor.Ng.Configuration
{
    public class StringBind
    {
        #region members
		private string _sValue;
        #endregion

        #region properties
        public string Value
        {
			get
			{ return _sValue; }
			set
			{ _sValue = value; }
		}
        #endregion
    }

    public class DwordBind
    {
        #region members
        private uint _dwValue;
        #endregion

        #region properties
        public uint Value
        {
            get
            { return _dwValue; }
            set
            { _dwValue = value; }
        }
        #endregion
    }

    public class ConfigBinding
	{
		#region members
		/// <summary>
		/// Created once in the constructor and never replaced, so every registration, update and
		/// comparison works on the same binding list.
		/// </summary>
		internal BindingFunctions _fFramework;
        #endregion

        #region construction
        public ConfigBinding()
        {
            _fFramework = new BindingFunctions();
        }

		#endregion

		#region properties
		#endregion

		#region functions

        /// <summary>
        /// Value names are lowercased here and again on lookup in BindingFunctions, so 'Port'
        /// registered and 'PORT' updated meet the same record.
        /// </summary>
        public void SetValueBinding(bool Mandatory, ValueBind Binding, string sValueName)
        {
            _fFramework.AddBinding(new BindingFunctions.BindingInfoValue(Mandatory, sValueName.ToLower(), Binding));
        }

        public void SetValueBinding(bool Mandatory, DwordBind Binding, string sValueName)
        {
			_fFramework.AddBinding(new BindingFunctions.BindingInfoDword(Mandatory, sValueName.ToLower(), Binding));
		}

        /// <summary>
        /// Default-value overloads are never mandatory and write the default into the holder at
        /// once, which marks the record as set.
        /// </summary>
        public void SetValueBinding(DwordBind Binding, string sValueName, uint dwDefaultValue)
        {
            _fFramework.AddBinding(new BindingFunctions.BindingInfoDword(sValueName.ToLower(), Binding, dwDefaultValue));
        }

        public void SetValueBinding(bool Mandatory, StringBind Binding, string sValueName)
        {
            _fFramework.AddBinding(new BindingFunctions.BindingInfoString(Mandatory, sValueName.ToLower(), Binding));
        }

        public void SetValueBinding(StringBind Binding, string sValueName, string sDefaultValue)
        {
            _fFramework.AddBinding(new BindingFunctions.BindingInfoString(sValueName.ToLower(), Binding, sDefaultValue));
        }

        public void UpdateValue(string sValueName, string sValue, bool hideFromTrace)
        {
			_fFramework.SetValue(sValueName, sValue, hideFromTrace);
        }

        public void UpdateValue(string sValueName, uint iValue)
        {
			_fFramework.SetValue(sValueName, iValue);
        }

        /// <summary>
        /// Empty until a key has been passed to SetKeyNameAndCheckIfAllMandatoryValuesAreSet on the
        /// framework object.
        /// </summary>
        public string GetKey
        {
            get
            {
                return _fFramework.GetKey;
            }
        }

        internal BindingFunctions FrameWorkItf
        {
            get { return _fFramework; }
        }

        public override bool Equals(object obj)
        {
            ConfigBinding configBinding = obj as ConfigBinding;
            if (configBinding == null)
            {
                return false;
            }
            return _fFramework.Equals(configBinding._fFramework);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return _fFramework.ToString();
        }

        #endregion
    }
}
