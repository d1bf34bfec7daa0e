using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBStrUtils;
using SBConstants;


namespace SBCMSUtils
{
/// <summary>
/// Empty holder type.
/// </summary>
public class __Global {
}

	public class Unit : __Global
	{
	}
}
