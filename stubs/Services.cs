// Stand-ins for the ad services (interstitial and rewarded ads) and the rate-us plug-in: not the
// real services. The interstitial only logs; the rewarded ad is always available and completes at
// once; the rate-us prompt only logs that it was shown.
using System;
using UnityEngine;

public class GMHZ_Show
{
	public static GMHZ_Show Instance { get; } = new GMHZ_Show();

	public static bool IncentivizedAvailable => true;

	public static event Action IncentivizedComplited;

	public void ShowNow() => Debug.Log("Ad: interstitial shown");

	public void ShowIncentivized()
	{
		Debug.Log("Ad: rewarded ad shown");
		IncentivizedComplited?.Invoke();
	}
}

public class MIBEVO_Show
{
	public static MIBEVO_Show Instance { get; } = new MIBEVO_Show();

	public void ShowNow() => Debug.Log("Ad: interstitial shown");
}

namespace AppAdvisory.VSRATE
{
	public static class RateUsManager
	{
		public static void ShowRateUsMessage() => Debug.Log("Rate us: prompt shown");
	}
}

// Two scripts name these asset namespaces in using lines and use nothing from them.
namespace EasyRoads3Dv3
{
	class Unused
	{
	}
}

namespace UnityStandardAssets.Characters.FirstPerson
{
	class Unused
	{
	}
}
