// The start: does the game's part for the mod in this folder, run from the repo root.
using System;
using System.Linq;
using System.Reflection;
using RimWorld;
using UnityEngine;
using Verse;

Assembly.Load("ConveyorBelt");
LoadedModManager.LoadMod(".");
Map map = new Map(new IntVec3(8, 1, 3));
Thing Spawn(ThingDef def, int x) => GenSpawn.Spawn(ThingMaker.MakeThing(def), new IntVec3(x, 0, 1), map, Rot4.East);
ThingDef belt = DefDatabase<ThingDef>.GetNamed("ConveyorBelt");
// Belts facing East on cells 1 to 3, cell 4 free, and a pass-through on cell 5 that drops on cell 6.
Thing[] buildings = { Spawn(belt, 1), Spawn(belt, 2), Spawn(belt, 3), Spawn(DefDatabase<ThingDef>.GetNamed("ConveyorBeltPassThrough"), 5) };
foreach (ThingWithComps building in buildings)
{
	building.GetComp<CompPowerTrader>().PowerOn = true;
}
ThingDef steel = new ThingDef { defName = "Steel", category = ThingCategory.Item };
Thing[] items = { Spawn(steel, 1), Spawn(steel, 1) };
for (int tick = 1; tick <= 630; tick++)
{
	Graphics.Drawn.Clear();
	TickManager.DoSingleTick(map);
	if (tick % 45 == 0)
	{
		Console.WriteLine("tick " + tick + ": items at " + string.Join(" and ", items.Select(i => i.Position)));
	}
}
// Things draw in spawn order and items draw nothing, so the last tick's draws are the buildings'.
for (int i = 0; i < buildings.Length; i++)
{
	Console.WriteLine(buildings[i].def.defName + " at " + buildings[i].Position + " draws frame " + Graphics.Drawn[i].material.mainTexture.name);
}
