/*
 * Numbers framework activities from 1 to 10 as uint values, with 9 named Obsolete.
 */
using System;
namespace Cynotor.Ng.LogTrace.Private
{
	enum EFrameworkActivity:uint
	{
		ConfigurationActivity=(uint)1,
		ConnectionsActivity=(uint)2,
		ItemoperationsActivity=(uint)3,
		ResourceControllerActivity=(uint)4,
		ThreadPoolActivity=(uint)5,
		ConditionTracingActivity=(uint)6,
		FcrActivity=(uint)7,
		DbsActivity=(uint)8,
		Obsolete=(uint)9,
		TimerActivity=(uint)10
	}
}
