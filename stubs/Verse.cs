// Stand-in for the game's Verse API: plain things on a plain map, no renderer and no audio.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Verse
{
	public enum ThingCategory { None, Pawn, Item, Building, Attachment }

	public enum TickerType { Never, Normal }

	public enum DestroyMode { Vanish }

	public enum ThingPlaceMode { Direct }

	public record struct IntVec3(int x, int y, int z)
	{
		public Vector3 ToVector3() => new Vector3(x, y, z);

		public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
	}

	public record struct Rot4(int AsInt)
	{
		public static Rot4 North => new Rot4(0);
		public static Rot4 East => new Rot4(1);
		public static Rot4 South => new Rot4(2);
		public static Rot4 West => new Rot4(3);

		public Vector2 AsVector2 => AsInt switch { 0 => new Vector2(0, 1), 1 => new Vector2(1, 0), 2 => new Vector2(0, -1), _ => new Vector2(-1, 0) };
	}

	public struct TargetInfo
	{
		public IntVec3 Cell;
		public Map Map;

		public TargetInfo(IntVec3 cell, Map map)
		{
			Cell = cell;
			Map = map;
		}
	}

	public class Map
	{
		public IntVec3 Size;
		public ThingGrid thingGrid = new ThingGrid();

		public Map(IntVec3 size)
		{
			Size = size;
		}
	}

	public class ThingGrid
	{
		/// <summary>Spawned things in spawn order.</summary>
		public readonly List<Thing> things = new List<Thing>();

		public IEnumerable<Thing> ThingsAt(IntVec3 c)
		{
			// By index, so the caller may despawn the thing it was handed.
			for (int i = 0; i < things.Count; i++)
			{
				if (things[i].Position == c)
				{
					yield return things[i];
				}
			}
		}
	}

	public class Def
	{
		public string defName;
	}

	public class SoundDef : Def
	{
	}

	public class ThingDef : Def
	{
		public Type thingClass = typeof(Thing);
		public ThingCategory category;
		public TickerType tickerType;
		public GraphicData graphicData;
		public Graphic graphic;
		public BuildingProperties building;
		public List<CompProperties> comps = new List<CompProperties>();
	}

	public class BuildingProperties
	{
		public SoundDef soundDispense;
	}

	public class CompProperties
	{
		public Type compClass;
	}

	public class ThingComp
	{
	}

	public class Thing
	{
		public ThingDef def;
		public IntVec3 Position;
		public Rot4 Rotation;
		public Map Map;

		public Vector3 DrawPos => Position.ToVector3() + new Vector3(0.5f, 0f, 0.5f);

		public Graphic Graphic => def.graphic;

		public virtual void SpawnSetup(Map map, bool respawnAfterLoad)
		{
			Map = map;
			map.thingGrid.things.Add(this);
		}

		public virtual void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
		{
			Map.thingGrid.things.Remove(this);
			Map = null;
		}

		public virtual void Tick()
		{
		}

		public virtual void Draw()
		{
		}
	}

	public class ThingWithComps : Thing
	{
		public List<ThingComp> comps = new List<ThingComp>();

		public T GetComp<T>() where T : ThingComp => comps.Find(c => c is T) as T;
	}

	public class Building : ThingWithComps
	{
	}

	public class GraphicData
	{
		public string texPath;
		public Type graphicClass = typeof(Graphic_Single);
		public Vector2 drawSize = new Vector2(1f, 1f);
		public object shaderParameters;
	}

	public class Graphic
	{
		public string path;
		public Color color, colorTwo;
		public Shader Shader;
		private Material mat;

		public Material MatSingle => mat ??= MaterialPool.MatFrom(new MaterialRequest { mainTex = new Texture2D { name = path } });
	}

	public class Graphic_Single : Graphic
	{
		public const string MaskSuffix = "_m";
	}

	public static class BaseContent
	{
		public static readonly Graphic BadGraphic = new Graphic_Single { path = "BadGraphic" };
	}

	public struct MaterialRequest
	{
		public Texture2D mainTex, maskTex;
		public Shader shader;
		public Color color, colorTwo;
		public object shaderParameters;
	}

	public static class MaterialPool
	{
		/// <summary>
		/// Each call makes a new Material; the game's MaterialPool caches by request and returns
		/// the same material for an equal request.
		/// </summary>
		public static Material MatFrom(MaterialRequest req) => new Material { mainTexture = req.mainTex };
	}

	public static class MeshPool
	{
		public static readonly Mesh plane10 = new Mesh();
	}

	public static class Altitudes
	{
		public static readonly Vector3 AltIncVect = new Vector3(0f, 0.04f, 0f);
	}

	public static class ContentFinder<T> where T : Texture2D, new()
	{
		/// <summary>The .png files in Textures/folder under the mod's folder; none when it is absent.</summary>
		public static IEnumerable<T> GetAllInFolder(string folder)
		{
			string dir = Path.Combine(LoadedModManager.RootDir, "Textures", folder);
			if (!Directory.Exists(dir))
			{
				yield break;
			}
			foreach (string file in Directory.GetFiles(dir, "*.png"))
			{
				yield return new T { name = Path.GetFileNameWithoutExtension(file) };
			}
		}
	}

	public static class GenList
	{
		public static bool NullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
	}

	public static class Log
	{
		public static void Message(string text) => Console.WriteLine(text);

		public static void Error(string text) => Console.Error.WriteLine(text);
	}

	public static class Rand
	{
		/// <summary>
		/// Draws from the shared System.Random, unlike the game's Rand, which uses its own seedable
		/// generator.
		/// </summary>
		public static int RangeInclusive(int min, int max) => Random.Shared.Next(min, max + 1);
	}

	public static class GenSpawn
	{
		public static Thing Spawn(Thing thing, IntVec3 cell, Map map, Rot4 rot = default(Rot4))
		{
			thing.Position = cell;
			thing.Rotation = rot;
			thing.SpawnSetup(map, false);
			return thing;
		}
	}

	public static class GenPlace
	{
		/// <summary>Direct: spawns the thing on that cell; false when the cell is off the map.</summary>
		public static bool TryPlaceThing(Thing thing, IntVec3 cell, Map map, ThingPlaceMode mode)
		{
			if (cell.x < 0 || cell.z < 0 || cell.x >= map.Size.x || cell.z >= map.Size.z)
			{
				return false;
			}
			GenSpawn.Spawn(thing, cell, map, thing.Rotation);
			return true;
		}
	}
}

namespace Verse.Sound
{
	public static class SoundStarter
	{
		/// <summary>There is no audio device: the sound is logged.</summary>
		public static void PlayOneShot(this SoundDef soundDef, TargetInfo info)
		{
			// Nothing is played, unlike the game, which plays the sound; the one-shot becomes a
			// console line that tests can search.
			Log.Message("Sound " + soundDef.defName + " at " + info.Cell);
		}
	}
}
