using System;

namespace Cynotor.Ng.Configuration.Private
{
    /// <summary>
    /// This class shall be used by functions for indenting the traces:
    ///           using (new FunctionEntry("CGeneratedData", "syncXXX"))
    ///           {
    ///            ..
    ///           }
    /// Every trace after this using will be indented automatically by unindenting
    /// on leaving the calling function.
    /// </summary>
    internal class FunctionEntry : IDisposable
    {
        #region members
        private bool _Indented;
		#endregion

        #region constructors
		/// <summary>
		/// Each instance pushes one indent level; it must be disposed to pop it again, normally
		/// through using.
		/// </summary>
		public FunctionEntry(String ClassName, String MethodName )
        {
            cynotor.ng.logtrace.Trace(ClassName + "." + MethodName);
            cynotor.ng.logtrace.indent.Push();
            _Indented = true;
		}
        #endregion

		#region IDisposable implementation

        public void Dispose()
		{
            // The pop happens only once, even if Dispose is called twice.
            if (ConfigTrace.Enabled && _Indented)
            {
                cynotor.ng.logtrace.indent.Pop();
                _Indented = false;
            }
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
