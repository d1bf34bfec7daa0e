/*
 * Six static int holders, each a separate field starting at 0; Convert.ToInt32(0) gives the same
 * value the default would. Nothing here limits which numbers may be stored.
 */
using System;

using SBCustomCertStorage;
using SBX509;
using SBTypes;
using SBUtils;
using SBConstants;

namespace SBSocket
{
internal static class TElSocketState
{
public static int Value = Convert.ToInt32(0);
}

internal static class TElSocketType
{
public static int Value = Convert.ToInt32(0);
}

internal static class TElSocksVersion
{
public static int Value = Convert.ToInt32(0);
}

internal static class TElSocksAuthentication
{
public static int Value = Convert.ToInt32(0);
}

internal static class TElWebTunnelAuthentication
{
public static int Value = Convert.ToInt32(0);
}

internal static class TElBandwidthPolicy
{
public static int Value = Convert.ToInt32(0);
}

}
