/*
 * Picks between PKCS#5 version 1 and version 2; declaration order sets ordinals.
 */
namespace SBPKCS5
{
	public enum TSBPKCS5Version
	{
		sbP5v1,
		sbP5v2
	}
}
