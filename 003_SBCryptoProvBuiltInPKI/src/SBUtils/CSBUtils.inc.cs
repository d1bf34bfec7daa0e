/*
 * Holds a static bool starting false, two ArrayList slots starting null, and a TElSet left at its
 * default.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Collections;


namespace SBUtils
{
internal static class TSBBoolean
{
public static bool Value = false;
}

internal static class TElList {
public static ArrayList Value = null;
}

internal static class TElBufferTypeList {
public static ArrayList Value = null;
}

internal static class TSBLicenseTypes
{
public static TElSet Value;
}

}
