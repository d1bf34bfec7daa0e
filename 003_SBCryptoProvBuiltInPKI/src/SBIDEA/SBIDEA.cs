/*
 * Builds an IDEA decryption key schedule from the 52-entry encryption schedule. Multiplying
 * subkeys become inverses modulo 65537 through Invert, adding subkeys become negatives modulo
 * 65536, and rounds are stored in reverse order.
 */
namespace SBIDEA {
/// <exclude />
public class __Global {
	public const int TIDEAExpandedKeyLength = 52;
	public const int TIDEAExpandedKeySize = 104;

	public static bool IdeaEnabled = true;

	/// <summary>
	/// Reads CipherKey[0..51]. DecipherKey is overwritten in place if it already has 52 entries,
	/// and replaced otherwise.
	/// </summary>
	public static void ExpandKeyForDecryption(ushort[] CipherKey, ref ushort[] DecipherKey) {
		ushort[] current = DecipherKey;
		int length;
		if (current != null) {
			length = current.Length;
		}
		else {
			length = 0;
		}
		if (length != TIDEAExpandedKeyLength) {
			DecipherKey = new ushort[TIDEAExpandedKeyLength];
		}
		ushort first = Invert(CipherKey[0]);
		ushort second = (ushort)(0x10000 - CipherKey[1]);
		ushort third = (ushort)(0x10000 - CipherKey[2]);
		DecipherKey[51] = Invert(CipherKey[3]);
		DecipherKey[50] = third;
		DecipherKey[49] = second;
		DecipherKey[48] = first;
		int round;
		int src = 4;
		int dst = 48;
		round = 0;
		int last = 7;
		// Eight passes run, with dst going from 42 down to 0. Each pass copies two subkeys as they
		// are, then stores the next round's four inverted, with the two negated ones swapped.
		if (round <= last) {
			++last;
			do {
				dst = dst - 6;
				first = CipherKey[src];
				DecipherKey[dst + 5] = CipherKey[src + 1];
				DecipherKey[dst + 4] = first;
				first = Invert(CipherKey[src + 2]);
				second = (ushort)(0x10000 - CipherKey[src + 3]);
				third = (ushort)(0x10000 - CipherKey[src + 4]);
				DecipherKey[dst + 3] = Invert(CipherKey[src + 5]);
				DecipherKey[dst + 2] = second;
				DecipherKey[dst + 1] = third;
				DecipherKey[dst] = first;
				src = src + 6;
				++round;
			} while (round != last);
		}
		// Slots 1 and 2 are swapped back, because this round's adding subkeys, like those in slots
		// 49 and 50, stay in order.
		first = DecipherKey[dst + 2];
		DecipherKey[dst + 2] = DecipherKey[dst + 1];
		DecipherKey[dst + 1] = first;
	}

	internal static ushort Invert(ushort X) {
		ushort coeffA;
		ushort coeffB;
		ushort remainder;
		ushort quotient;
		ushort result;
		// 0 and 1 map to themselves. For Invert(2), coeffB = 32768 and remainder = 1, so result =
		// 1 - 32768 = 32769, and 2 × 32769 = 65538 ≡ 1 mod 65537.
		if (X <= 1) {
			return X;
		}
		coeffA = 1;
		coeffB = (ushort)(65537/X);
		remainder = (ushort)(65537%X);
		while (true) {
			if (remainder == 1) {
				break;
			}
			quotient = (ushort)(X/remainder);
			X = (ushort)(X%remainder);
			coeffA = (ushort)(coeffA+((ushort)(coeffB*quotient)));
			if (X == 1) {
				result = coeffA;
				return result;
			}
			quotient = (ushort)(remainder/X);
			remainder = (ushort)(remainder%X);
			coeffB = (ushort)(coeffB+((ushort)(coeffA*quotient)));
		}
		result = (ushort)(1-coeffB);
		return result;
	}
}/* class __Global */

/// <exclude />
public class Unit : __Global {
	public Unit() {
	}
}/* class Unit */
}/* namespace SBIDEA */
