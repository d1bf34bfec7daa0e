/*
 * An enum whose only member selects the ECB cipher mode.
 */
namespace SBGOST2814789
{
	public enum TSBGOST28147CryptMode
	{
		cmECB
	}
}
