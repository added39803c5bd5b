namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Both enums default to their first member, Unchanged and Unnecessary.
	/// </summary>
	public enum BuildResult
	{
		Unchanged,
		BuiltWithNoChange,
		Changed,
		/// <summary>The build job has not finished yet.</summary>
		Incomplete
	}

	public enum BuildStatus
	{
		Unnecessary,
		Started,
		Complete
	}
}
