using UnityEngine;

namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Notified at the end of every build action
	/// </summary>
	public interface IPostBuildListener
	{
		/// <summary>
		/// Called when the builder finishes a build operation.
		/// </summary>
		/// <param name="meshGroupTransform">Built geometry container for this builder</param>
		void OnBuildFinished( Transform meshGroupTransform );
	}
}
