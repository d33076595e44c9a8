using RimWorld;
using System.Linq;
using UnityEngine;
using Verse;

namespace ConveyorBelt_CS
{
	public partial class CB_ItemHandler
	{

        public CB_ItemHandler()
		{
		}

		public IntVec3 GetTarget(IntVec3 OriginalPosition, Rot4 facingdirection)
        {
			IntVec3 target = new IntVec3();

			// Rot4.AsVector2 gives a unit step, so the target is the adjacent cell; e.g. (10,0,5)
			// facing East (1,0) gives (11,0,5).
			target.z += (int)(OriginalPosition.z + facingdirection.AsVector2.y);
			target.y += OriginalPosition.y;
			target.x += (int)(OriginalPosition.x + facingdirection.AsVector2.x);

			return target;
		}

		public bool TryMoveObject(IntVec3 OriginalPosition, IntVec3 targetPosition, Map map)
		{
            bool move = false;

			if (!GetLocationIsOccupied(map, targetPosition))
			{
				foreach (Thing thing in map.thingGrid.ThingsAt(OriginalPosition).ToList())
				{

					// Only loose items move: buildings, pawns, filth, plants and the rest stay put, so
					// the belt never carries itself or walls.
					if (thing.def.category == ThingCategory.Item)
					{
						thing.DeSpawn(DestroyMode.Vanish);
						move = GenPlace.TryPlaceThing(thing, targetPosition, map, ThingPlaceMode.Direct);
                        // If direct placement fails the item goes back onto its own cell, so a
                        // failed move does not leave it despawned.
                        if(!move) GenPlace.TryPlaceThing(thing, OriginalPosition, map, ThingPlaceMode.Direct);
					}
				}
			}
            // Reports only the last eligible thing handled, so an earlier success can be masked by
            // a later failure.
            return move;
		}

		private bool GetLocationIsOccupied(Map map, IntVec3 targetPosition)
		{
			// Occupied only by an item, the kind TryMoveObject carries, so the next belt's own
			// building does not block and belts chain.
			return map.thingGrid.ThingsAt(targetPosition).Any(thing => thing.def.category == ThingCategory.Item);
		}
	}
}
