/*
 * Holds the ordered set of typed bindings that tie configuration value names to caller-owned
 * holder objects, plus the key they belong to. Bindings are appended by AddBinding and filled by
 * name through SetValue, which dispatches to each record's typed Set override.
 * SetKeyNameAndCheckIfAllMandatoryValuesAreSet then records the key and confirms that every
 * mandatory record has been set. A record is filled through a Value-style property whose setter
 * also raises IsSet. That flag drives the mandatory check, the text dump and equality.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Cynotor.Ng.Configuration.Private
{
    internal class BindingFunctions
    {
        #region members
        /// <summary>
        /// Empty from construction until the mandatory check stores a key; only GetKey and ToString
        /// read it.
        /// </summary>
        private string _sKey;

        /// <summary>
        /// Kept in registration order; SetValue and IsSet take the first record whose name matches,
        /// and Equals compares entries by position.
        /// </summary>
        private List<BindingInfo> _lAllBindings = new List<BindingInfo>();
        #endregion

        #region construction
        public BindingFunctions()
        {
            _sKey = String.Empty;
        }
        #endregion

        #region properties
        #endregion

        #region Functions
        /// <summary>
        /// The key is stored before the scan, so it is kept even when false is returned. The scan
        /// stops at the first mandatory record whose IsSet is false, traces its name and returns
        /// false. An empty list, or one with no mandatory records, yields true.
        /// </summary>
        public Boolean SetKeyNameAndCheckIfAllMandatoryValuesAreSet(string sKey)
        {
            _sKey = sKey;
            foreach (BindingInfo binding in _lAllBindings)
            {
                if (binding.Mandatory)
                {
                    if (!binding.IsSet)
                    {
                        ConfigTrace.Trace("Mandatory value {0} was not configured", binding.ValueName);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Duplicate value names are accepted here, but a later record with the same name is never
        /// reached by SetValue or IsSet.
        /// </summary>
        public void AddBinding(BindingInfoString info)
        {
            _lAllBindings.Add(info);
        }

        public void AddBinding(BindingInfoDword info)
        {
            _lAllBindings.Add(info);
        }

        public void AddBinding(BindingInfoValue info)
        {
            _lAllBindings.Add(info);
        }

        /// <summary>
        /// Example output for key 'software\app' with an unset dword 'port' and a set, hidden
        /// string 'pwd': Config BindingSet for Key{software\app} - {port=(not set)} -
        /// {pwd=******(string)}. The doubled braces in the format strings produce literal braces.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("Config BindingSet for ");
            stringBuilder.Append(String.Format("Key{{{0}}}", _sKey));
            foreach (BindingInfo binding in _lAllBindings)
            {
                stringBuilder.Append(String.Format(" - {{{0}}}", binding.ToString()));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each stored lowercase name is compared with the lowercased argument. The first match
        /// receives the number through its Set(UInt32) override, and true is returned even when
        /// that override does not accept numbers, as the string record does. False means no record
        /// has this name.
        /// </summary>
        public Boolean SetValue(String sValueName, UInt32 dwValue)
        {
            foreach (BindingInfo info in _lAllBindings)
            {
                if (info.ValueName.CompareTo(sValueName.ToLower()) == 0)
                {
                    info.Set(dwValue);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same lookup as the numeric overload. hideFromTrace is passed on, so the string
        /// and value records mask their value in ToString, while a dword record hands the text to
        /// the guard call and keeps its value.
        /// </summary>
        public Boolean SetValue(String sValueName, String sValue, Boolean hideFromTrace)
        {
            foreach (BindingInfo info in _lAllBindings)
            {
                if (info.ValueName.CompareTo(sValueName.ToLower()) == 0)
                {
                    info.Set(sValue, hideFromTrace);
                    return true;
                }
            }
            return false;
        }
        public string GetKey
        {
            get
            {
                return _sKey;
            }
        }
        /// <summary>
        /// Reports the IsSet flag of the first record with the given name, and false when no record
        /// matches, so an unknown name and an unset value look alike.
        /// </summary>
        public Boolean IsSet(String sValueName)
        {
            foreach (BindingInfo info in _lAllBindings)
            {
                if (info.ValueName.CompareTo(sValueName.ToLower()) == 0)
                {
                    if (info.IsSet)
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }
        #endregion

        //Don't change these classes to structures or structs.
        #region BindingInfoClasses

        abstract internal class BindingInfo
        {
            /// <summary>
            /// Stored lowercase by ConfigBinding; the lookups compare against it with CompareTo on
            /// the lowercased request.
            /// </summary>
            public String ValueName { get; set; }
            public Boolean Mandatory { get; protected set; }
            /// <summary>
            /// Raised by the Value setters of the derived records, including in the default-value
            /// constructors, and read by the mandatory check, ToString and Equals.
            /// </summary>
            public Boolean IsSet { get; set; }
            /// <summary>
            /// Only changed by the Set(String, Boolean) overrides of the string and value records,
            /// so it stays false for records filled by number or by default value.
            /// </summary>
            public Boolean HideFromTrace { get; protected set; }

            public BindingInfo()
            {
                Mandatory = false;
                IsSet = false;
            }

            public abstract void Set(String value, Boolean hideFromTrace);
            public abstract void Set(UInt32 value);
            public abstract override string ToString();
        }

        /// <summary>
        /// Two sets are equal when they hold the same number of records and, position by position,
        /// the records have the same concrete type, the same IsSet flag and the same values. Names,
        /// Mandatory and the key are not compared. Each index passes through three type checks, and
        /// a mismatch in any of them ends the comparison with false.
        /// </summary>
        public override bool Equals(object obj)
        {
            BindingFunctions bindingTo = obj as BindingFunctions;

            if (_lAllBindings.Count != bindingTo._lAllBindings.Count)
            {
                return false;
            }

            for (int Index = 0; Index < _lAllBindings.Count; Index++)
            {
                BindingFunctions.BindingInfoDword dbind, dbindTo;
                dbind = _lAllBindings[Index] as BindingFunctions.BindingInfoDword;
                dbindTo = bindingTo._lAllBindings[Index] as BindingFunctions.BindingInfoDword;
                if ((dbind != null && dbindTo == null) || (dbind == null && dbindTo != null))
                {
                    return false;
                }
                // Dword values are compared even when both records are unset, so two unset records
                // still differ if their holders carry different numbers.
                if (dbind != null && dbindTo != null)
                {
                    if (dbind.IsSet != dbindTo.IsSet)
                    {
                        return false;
                    }
                    if (dbind.Value != dbindTo.Value)
                    {
                        return false;
                    }                    
                }

                BindingFunctions.BindingInfoString sbind, sbindTo;
                sbind = _lAllBindings[Index] as BindingFunctions.BindingInfoString;
                sbindTo = bindingTo._lAllBindings[Index] as BindingFunctions.BindingInfoString;
                if ((sbind != null && sbindTo == null) || (sbind == null && sbindTo != null))
                {
                    return false;
                }
                if (sbind != null && sbindTo != null)
                {
                    if (sbind.IsSet != sbindTo.IsSet)
                    {
                        return false;
                    }
                    if (sbind.Value != sbindTo.Value)
                    {
                        return false;
                    }
                }

                BindingFunctions.BindingInfoValue vbind, vbindTo;
                vbind = _lAllBindings[Index] as BindingFunctions.BindingInfoValue;
                vbindTo = bindingTo._lAllBindings[Index] as BindingFunctions.BindingInfoValue;
                if ((vbind != null && vbindTo == null) || (vbind == null && vbindTo != null))
                {
                    return false;
                }
                if (vbind != null && vbindTo != null)
                {
                    if (vbind.IsSet != vbindTo.IsSet)
                    {
                        return false;
                    }
                    // When both value bindings are unset their values are skipped and the
                    // comparison goes on with later entries in the list.
                    if (!(vbind.IsSet == false && vbindTo.IsSet == false))
                    {
                        if (vbind.StringValue != vbindTo.StringValue)
                        {
                            return false;
                        }
                        if (vbind.DWordValue != vbindTo.DWordValue)
                        {
                            return false;
                        }
                    }
                    else continue;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public sealed class BindingInfoValue : BindingInfo
        {
            #region Variables
            /// <summary>
            /// Caller-supplied holder shared by reference; this record reads and writes its
            /// StringValue and DWordValue directly.
            /// </summary>
            ValueBind _Value;
            #endregion

            #region Overrides

            /// <summary>
            /// Unset records show '(not set)', hidden ones show asterisks, and otherwise the
            /// holder's own ToString text is printed after the name.
            /// </summary>
            public override string ToString()
            {
                if (!IsSet) return string.Format("{0}=(not set)", ValueName);
                if (HideFromTrace) return string.Format("{0}=******(string)", ValueName);
                return string.Format("{0}={1}(string)", ValueName, _Value.ToString());
            }
            #endregion

            #region Construction
            public BindingInfoValue(Boolean Mandatory, String sValueName, ValueBind Value)
            {
                this.Mandatory = Mandatory;
                this.ValueName = sValueName;
                _Value = Value;
            }

            #endregion

            #region Properties
            public String StringValue
            {
                get
                {
                    return _Value.StringValue;
                }
                set
                {
                    _Value.StringValue = value;
                    IsSet = true;
                }
            }

            public UInt32 DWordValue
            {
                get
                {
                    return _Value.DWordValue;
                }
                set
                {
                    _Value.DWordValue = value;
                    IsSet = true;
                }
            }
            #endregion

            #region Interface Functions

            /// <summary>
            /// Stores the text through StringValue, which raises IsSet, then records whether
            /// ToString must mask it.
            /// </summary>
            public override void Set(String value, Boolean hideFromTrace)
            {
                StringValue = value;
                HideFromTrace = hideFromTrace;
            }

            public override void Set(UInt32 value)
            {
                DWordValue = value;
            }
            #endregion
        }

        public sealed class BindingInfoString : BindingInfo
        {
            #region Variables
            StringBind _Value;
            #endregion

            #region Overrides

            public override string ToString()
            {
                if (!IsSet) return string.Format("{0}=(not set)", ValueName);
                if (HideFromTrace) return string.Format("{0}=******(string)", ValueName);
                return string.Format("{0}={1}(string)", ValueName, Value);
            }
            #endregion

            #region Construction
            public BindingInfoString(Boolean Mandatory, String sValueName, StringBind Value)
            {
                this.Mandatory = Mandatory;
                this.ValueName = sValueName;
                _Value = Value;
            }

            /// <summary>
            /// In the default-value constructor, Mandatory stays false. Assigning the default
            /// through Value writes it into the caller's holder at once and marks the record set,
            /// replacing whatever the holder held before registration. Example: registering a
            /// holder with default 'x' leaves holder.Value equal to 'x' straight away.
            /// </summary>
            public BindingInfoString(String sValueName, StringBind Value, String sDefaultValue)
            {
                this.ValueName = sValueName;
                _Value = Value;
                this.Value = sDefaultValue;
            }
            #endregion

            #region Properties
            public String Value
            {
                get
                {
                    return _Value.Value;
                }
                set
                {
                    _Value.Value = value;
                    IsSet = true;
                }
            }
            #endregion

            #region Interface Functions

            public override void Set(String value, Boolean hideFromTrace)
            {
                Value = value;
                HideFromTrace = hideFromTrace;
            }

            /// <summary>
            /// A numeric update for a string record is reported through the guard call and changes
            /// neither the holder nor IsSet.
            /// </summary>
            public override void Set(UInt32 value)
            {
                cynotor.ng.guard.SendMailToProgrammer("While processing a binding value a Dword value {0} was received while expecting a String", value);
            }
            #endregion

        }

        public sealed class BindingInfoDword : BindingInfo
        {
            #region Variables
            DwordBind _Value;
            #endregion

            #region Overrides

            /// <summary>
            /// Dword records have no masking path; the number is printed whenever the record is
            /// set, e.g. 'port=80(dword)'.
            /// </summary>
            public override string ToString()
            {
                if (!IsSet) return string.Format("{0}=(not set)", ValueName);
                return string.Format("{0}={1}(dword)", ValueName, Value);
            }
            #endregion

            #region Construction
            public BindingInfoDword(Boolean Mandatory, String sValueName, DwordBind Value)
            {
                this.Mandatory = Mandatory;
                this.ValueName = sValueName;
                _Value = Value;
            }

            /// <summary>
            /// Like the string default constructor, this puts the default into the caller's
            /// DwordBind immediately, so a later SetValue only replaces it.
            /// </summary>
            public BindingInfoDword(String sValueName, DwordBind Value, UInt32 dwDefaultValue)
            {
                this.ValueName = sValueName;
                _Value = Value;
                this.Value = dwDefaultValue;
            }
            #endregion

            #region Properties
            public UInt32 Value
            {
                get
                {
                    return _Value.Value;
                }
                set
                {
                    _Value.Value = value;
                    IsSet = true;
                }
            }
            #endregion

            #region Interface Functions

            /// <summary>
            /// A text update for a numeric record is reported through the guard call without any
            /// parsing, so the holder and IsSet keep their state.
            /// </summary>
            public override void Set(String value, Boolean hideFromTrace)
            {
                cynotor.ng.guard.SendMailToProgrammer("While processing a binding value a String value {0} was received while expecting an Integer", value);
            }

            public override void Set(UInt32 value)
            {
                Value = value;
            }
            #endregion
        }
        #endregion
    }
}
