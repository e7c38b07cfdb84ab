using UnityEngine;

namespace Facebook
{
	/// <summary>
	/// Canvas facebook loader.
	/// </summary>
	public class CanvasFacebookLoader : FB.RemoteFacebookLoader
	{
		/// <summary>
		/// The remote loader finds the implementation by this name, so it must match that class.
		/// </summary>
		protected override string className {
			get {
				return "CanvasFacebook";
			}
		}
	}
}
