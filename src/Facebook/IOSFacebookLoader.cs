/*
 * Supplies the iOS Facebook implementation, adding the component if it does not exist.
 */
using UnityEngine;
using static FB;

namespace Facebook
{
	public class IOSFacebookLoader : CompiledFacebookLoader
	{
		protected override IFacebook fb {
			get {
				return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew);
			}
		}
	}
}
