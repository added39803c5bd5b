namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Add is 0, so a default-initialised mode adds.
	/// </summary>
	public enum CSGMode
	{
		/// <summary>Brushes with this mode will be added together.</summary>
		Add,
		/// <summary>Brushes with this mode will be subtracted from preceding geometry.</summary>
		Subtract
	}
}
