namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Interface for declaring that the class can be deep copied.
	/// </summary>
	/// <typeparam name="T">Generally should be the same type as the class implementing IDeepCopyable. E.g. Texture implements IDeepCopyable Texture</typeparam>
	public interface IDeepCopyable<T>
	{
		/// <summary>
		/// Returns a deep copy, so that writes to the copy do not write to the original.
		/// </summary>
		T DeepCopy();
	}
}
