using System.Net;
using System.Runtime.CompilerServices;

namespace SeldeMex
{
	/// <summary>
	/// Holds the HttpWebRequest in a field so one reference to the request can be shared and
	/// replaced by whoever uses this holder.
	/// </summary>
	public class ControlledWebRequest
	{
		#region Members

		public HttpWebRequest WebReq;

		#endregion Members
	}
}
