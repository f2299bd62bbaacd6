/*
 * Ten single-bit modifier values from 1 to 512, without [Flags].
 */
namespace Core
{
	public enum ModifierFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32 = 32,
		Flag64 = 64,
		Flag128 = 128,
		Flag256 = 256,
		Flag512 = 512
	}
}
