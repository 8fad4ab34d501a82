/*
 * Role kinds stored as char codes, so (int)ROLE_TYPE.ROLE is 82.
 */
namespace Vip.DomainModel.Role
{
	public enum ROLE_TYPE
	{
		ROLE = 'R',
		GROUP = 'G'
	}
}
