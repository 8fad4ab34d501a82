namespace Vip.DomainModel.Role
{
	/// <summary>
	/// Indicates type of profile.
	/// </summary>
	public enum ProfileType
	{
		/// <summary>
		/// Indicates, that current profile is account's primary profile
		/// </summary>
		Primary = 0,
		/// <summary>
		/// Indicates, that current profile is account's secondary profile, ie that
		/// profile was created by some account to which was this account assigned.
		/// </summary>
		Secondary = 1
	}
}
