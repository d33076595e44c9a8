/*
 * Runs the mod's buildings end to end: the mod's Defs are loaded, East-facing buildings are
 * spawned on an 8 by 8 map with their power set, and TickManager ticks are driven while console
 * output is captured. The assertions pin down timing and frame names. A powered belt moves an item
 * one cell within 151 ticks, while an unpowered one leaves it. A pass-through moves an item from
 * the cell behind it to the cell in front within 22 ticks and logs its dispense sound. A belt's
 * first frame shows after 21 ticks and the next after one more.
 */
using System;
using System.IO;
using System.Reflection;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace ConveyorBelt.Tests
{
	/// <summary>The jobs, through the shipped Defs/ and Textures/ and the stand-in's game tick.</summary>
	public class JobTests
	{
		private readonly Map map = new Map(new IntVec3(8, 1, 8));

		public JobTests()
		{
			Assembly.Load("ConveyorBelt");
			// Resolved against the test binaries' folder rather than the working directory. GetDef
			// keys defs by type and name, so reloading per test refills the same Def objects.
			LoadedModManager.LoadMod(Path.GetFullPath("../../../..", AppContext.BaseDirectory));
		}

		private void Spawn(string defName, int x, int z, bool powered)
		{
			Thing building = GenSpawn.Spawn(ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed(defName)), new IntVec3(x, 0, z), map, Rot4.East);
			((ThingWithComps)building).GetComp<CompPowerTrader>().PowerOn = powered;
		}

		private Thing Item(int x, int z)
		{
			return GenSpawn.Spawn(new Thing { def = new ThingDef { category = ThingCategory.Item } }, new IntVec3(x, 0, z), map);
		}

		/// <summary>Runs game ticks and returns what they logged; the first tick's Draw loads the frames.</summary>
		private string Run(int ticks)
		{
			TextWriter output = Console.Out, error = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			Console.SetError(log);
			for (int i = 0; i < ticks; i++)
			{
				// Clearing each tick leaves only the last tick's draws, so index 0 is the
				// first-spawned building.
				Graphics.Drawn.Clear();
				TickManager.DoSingleTick(map);
			}
			Console.SetOut(output);
			Console.SetError(error);
			return log.ToString();
		}

		[Fact]
		public void PoweredBeltCarriesAnItemToTheFacedCellWithin150TicksUnpoweredNothing()
		{
			Spawn("ConveyorBelt", 1, 1, true);
			Spawn("ConveyorBelt", 1, 3, false);
			Thing carried = Item(1, 1), left = Item(1, 3);
			Run(151);
			Assert.Equal(new IntVec3(2, 0, 1), carried.Position);
			Assert.Equal(new IntVec3(1, 0, 3), left.Position);
		}

		[Fact]
		public void PassThroughCarriesFromBehindToFrontAndPlaysItsSoundOnlyThen()
		{
			Spawn("ConveyorBeltPassThrough", 5, 1, true);
			Spawn("ConveyorBeltPassThrough", 5, 3, true);
			Thing item = Item(4, 1);
			string log = Run(22);
			Assert.Equal(new IntVec3(6, 0, 1), item.Position);
			Assert.Contains("Sound DispensePaste at (5, 0, 1)", log);
			// The second pass-through has nothing behind it, so it must log no sound at all.
			Assert.DoesNotContain("(5, 0, 3)", log);
		}

		[Fact]
		public void BeltDrawsItsFacingsFramesInNameOrderNextAfter21PoweredTicks()
		{
			Spawn("ConveyorBelt", 1, 1, true);
			Run(21);
			Assert.Equal("East_0", Graphics.Drawn[0].material.mainTexture.name);
			Run(1);
			Assert.Equal("East_1", Graphics.Drawn[0].material.mainTexture.name);
		}

		[Fact]
		public void BeltWithoutFramesLogsDrawsAPlaceholderAndStillCarries()
		{
			// Defs are already loaded, so only textures go missing: ContentFinder yields nothing
			// when Textures/ is absent under RootDir.
			LoadedModManager.RootDir = Path.Combine(Path.GetTempPath(), "NoTextures");
			Spawn("ConveyorBelt", 1, 1, true);
			Thing item = Item(1, 1);
			string log = Run(151);
			Assert.Contains("No textures found at path: ConveyorBelt/East/ConveyorBelt", log);
			Assert.Same(BaseContent.BadGraphic.MatSingle, Graphics.Drawn[0].material);
			Assert.Equal(new IntVec3(2, 0, 1), item.Position);
		}
	}
}
