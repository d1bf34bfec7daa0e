using System;

namespace SBTypes
{
	/// <summary>
	/// Marks a class whose long operations also come in asynchronous form; a marker only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class PopulateAsyncMethodsAttribute : Attribute
	{
		public PopulateAsyncMethodsAttribute(bool Populate)
		{
			this.Populate = Populate;
		}

		public bool Populate { get; }
	}
}
