/*
 * Target platforms numbered 0 to 6, with Unknown as the default zero.
 */
namespace PM
{
	public enum Platform
	{
		Unknown = 0,
		iOS     = 1,
		tvOS    = 2,
		Android = 3,
		Amazon  = 4,
		Windows = 5,
		WebPlayer = 6,
	}
}
