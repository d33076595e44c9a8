// Stand-in for the game's RimWorld API: the power grid is the game's, so a run or a test switches PowerOn.
using Verse;

namespace RimWorld
{
	public class Building_Storage : Building
	{
	}

	public class CompProperties_Power : CompProperties
	{
	}

	public class CompPowerTrader : ThingComp
	{
		public bool PowerOn;
	}
}
