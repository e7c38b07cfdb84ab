using UnityEngine;

namespace Facebook
{
	/// <summary>
	/// Android facebook loader.
	/// </summary>
	public class AndroidFacebookLoader : FB.CompiledFacebookLoader
	{
		/// <summary>
		/// AddNew creates the AndroidFacebook component when none exists yet.
		/// </summary>
		protected override IFacebook fb 
		{
			// Return the component that supports the android library implementation
			get { return FBComponentFactory.GetComponent<AndroidFacebook>( FBComponentFactory.IfNotExist.AddNew ); }
		}
	}
}
