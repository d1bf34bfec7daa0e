/*
 * Holds two separate static TElStringList fields, each starting at its type's default.
 */
using SBStrUtils;
using SBUtils;
using SBTypes;

namespace SBStringList
{
internal static class TStrings
{
public static TElStringList Value;
}

internal static class TStringList
{
public static TElStringList Value;
}

}
