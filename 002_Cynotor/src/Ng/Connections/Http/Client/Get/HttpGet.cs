namespace Cynotor.Ng.Connections.Http.Client.Get
{
	/// <summary>
	/// It is important to specify Content-Type value (contentType); if not specified then it is taken as "text/html"
	/// - It is utmost necessary when there is request to have JSON or XML response(specify content type as "application/json or application/xml")
	/// </summary>
	public interface HttpGet
	{
		/// <summary>
		/// The handle comes back through systemReferenceGet and is used to cancel. The content type
		/// defaults to text/html.
		/// </summary>
		void Start(IHttpGet interfaceHttpGet, object clientReference, out object systemReferenceGet, string uriRequest, string contentType = "text/html");
		void Cancel(object systemReferencePost);
		/// <summary>
		/// The ref overload lets the caller's handle variable be updated by the cancel.
		/// </summary>
		void Cancel(ref object systemReferencePost);
	}
}
