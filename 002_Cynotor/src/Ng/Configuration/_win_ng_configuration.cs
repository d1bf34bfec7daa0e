using System;

namespace Cynotor.Ng.Configuration
{
	/// <summary>Holds the configuration of the framework</summary>
	public class Config
	{
		/// <summary>
		/// The instance is created eagerly when the class is first used, and Init and Exit do
		/// nothing beyond that.
		/// </summary>
		private static Config _instance = new Config();

		/// <summary>The single configuration instance</summary>
		internal static Config Instance
		{
			get { return _instance; }
		}

		/// <summary>Initializes the configuration</summary>
		/// <returns>true if the configuration is ready</returns>
		internal bool Init()
		{
			return true;
		}

		/// <summary>Shuts the configuration down</summary>
		internal void Exit()
		{
		}
	}

	/// <summary>A configuration value that holds either a string or a dword</summary>
	public class ValueBind
	{
		/// <summary>Defines the type of the held value</summary>
		public enum ValueTypeEnum
		{
			/// <summary>No value set yet</summary>
			Undefined,
			/// <summary>The value is a dword</summary>
			Dword,
			/// <summary>The value is a string</summary>
			String
		}

		private string _sValue;
		private uint _dwValue;

		/// <summary>Constructs an undefined value</summary>
		public ValueBind()
		{
			// Until a value is set, both getters throw.
			ValueType = ValueTypeEnum.Undefined;
		}

		/// <summary>Gives out the value with its type</summary>
		/// <returns>the display string</returns>
		public override string ToString()
		{
			switch( ValueType )
			{
				case ValueTypeEnum.Dword:
					return string.Format( "{0}[dword]", DWordValue );
				case ValueTypeEnum.String:
					return string.Format( "{0}[string]", StringValue );
				default:
					return "[undefined]";
			}
		}

		/// <summary>The type of the held value</summary>
		public ValueTypeEnum ValueType { get; set; }

		/// <summary>The string value, setting it makes the value a string</summary>
		public string StringValue
		{
			get
			{
				// Reading the wrong type throws rather than converting, so callers must check
				// ValueType first.
				if( ValueType != ValueTypeEnum.String )
					throw new InvalidCastException( "The value is not of the correct type" );
				return _sValue;
			}
			set
			{
				// Setting a value switches the type, and the other field keeps its stale content
				// without being cleared.
				ValueType = ValueTypeEnum.String;
				_sValue = value;
			}
		}

		/// <summary>The dword value, setting it makes the value a dword</summary>
		public uint DWordValue
		{
			get
			{
				if( ValueType != ValueTypeEnum.Dword )
					throw new InvalidCastException( "The value is not of the correct type" );
				return _dwValue;
			}
			set
			{
				ValueType = ValueTypeEnum.Dword;
				_dwValue = value;
			}
		}
	}
}
