using ConveyorBelt_CS;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConveyorBelt.Tests
{
	public class CB_ItemHandlerTests
	{
		private readonly CB_ItemHandler handler = new CB_ItemHandler();
		private readonly Map map = new Map(new IntVec3(4, 1, 4));

		/// <summary>
		/// Each thing gets its own ThingDef carrying only the category under test, and spawning
		/// appends it to map.thingGrid in spawn order.
		/// </summary>
		private Thing Place(ThingCategory category, int x, int z)
		{
			return GenSpawn.Spawn(new Thing { def = new ThingDef { category = category } }, new IntVec3(x, 0, z), map);
		}

		[Fact]
		public void GetTargetGivesTheFacedCell()
		{
			IntVec3 from = new IntVec3(2, 0, 2);
			// North adds 1 to z, so (2, 0, 2) gives (2, 0, 3); East adds 1 to x, and South and
			// West subtract.
			Assert.Equal(new IntVec3(2, 0, 3), handler.GetTarget(from, Rot4.North));
			Assert.Equal(new IntVec3(3, 0, 2), handler.GetTarget(from, Rot4.East));
			Assert.Equal(new IntVec3(2, 0, 1), handler.GetTarget(from, Rot4.South));
			Assert.Equal(new IntVec3(1, 0, 2), handler.GetTarget(from, Rot4.West));
		}

		[Fact]
		public void CarriesAnItemToAFreeTargetAndLeavesBuildingsAndPawns()
		{
			Thing building = Place(ThingCategory.Building, 1, 1), pawn = Place(ThingCategory.Pawn, 1, 1), item = Place(ThingCategory.Item, 1, 1);
			// A building on the target does not block the move; only an item there does, as the
			// next test checks.
			Place(ThingCategory.Building, 2, 1);
			Assert.True(handler.TryMoveObject(new IntVec3(1, 0, 1), new IntVec3(2, 0, 1), map));
			Assert.Equal(new IntVec3(2, 0, 1), item.Position);
			Assert.Equal(new IntVec3(1, 0, 1), building.Position);
			Assert.Equal(new IntVec3(1, 0, 1), pawn.Position);
		}

		[Fact]
		public void AnItemOnTheTargetBlocksTheMove()
		{
			Thing item = Place(ThingCategory.Item, 1, 1);
			Place(ThingCategory.Item, 2, 1);
			Assert.False(handler.TryMoveObject(new IntVec3(1, 0, 1), new IntVec3(2, 0, 1), map));
			Assert.Equal(new IntVec3(1, 0, 1), item.Position);
		}

		[Fact]
		public void ATargetOffTheMapLeavesTheItemOnItsCell()
		{
			Thing item = Place(ThingCategory.Item, 3, 1);
			// The map is 4 wide, so x = 4 is just past the edge; the item must keep its cell and
			// stay spawned on the same map.
			Assert.False(handler.TryMoveObject(new IntVec3(3, 0, 1), new IntVec3(4, 0, 1), map));
			Assert.Equal(new IntVec3(3, 0, 1), item.Position);
			Assert.Same(map, item.Map);
		}
	}
}
