/*
 * Z-order update modes numbered 0 to 5 in sequence; each is a distinct choice, not a bit to
 * combine.
 */
namespace DirectDrawWrapper
{
	public enum ZOrderUpdateFlags
	{
		SENDTOFRONT= 0,
		SENDTOBACK = 1,
		MOVEFORWARD = 2,
		MOVEBACKWARD = 3,
		INSERTINFRONTOF = 4,
		INSERTINBACKOF = 5
	}
}
