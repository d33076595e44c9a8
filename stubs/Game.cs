// Stand-in for the game's own part: it loads a mod's Defs, makes and spawns things and runs the game tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
	public static class LoadedModManager
	{
		/// <summary>The mod's folder, holding Defs/ and Textures/.</summary>
		public static string RootDir;
		private static readonly Dictionary<string, Def> defs = new Dictionary<string, Def>();

		/// <summary>Reads every def in the mod's Defs folder and makes each ThingDef's graphic.</summary>
		public static void LoadMod(string rootDir)
		{
			RootDir = rootDir;
			foreach (string file in Directory.GetFiles(Path.Combine(rootDir, "Defs"), "*.xml", SearchOption.AllDirectories))
			{
				foreach (XElement element in XDocument.Load(file).Root.Elements())
				{
					Def def = GetDef(TypeNamed(element.Name.LocalName), element.Element("defName").Value);
					Fill(def, element);
					if (def is ThingDef thingDef && thingDef.graphicData != null)
					{
						thingDef.graphic = (Graphic)Activator.CreateInstance(thingDef.graphicData.graphicClass);
						thingDef.graphic.path = thingDef.graphicData.texPath;
					}
				}
			}
		}

		/// <summary>The def of that type and name, made empty when no def file names it yet.</summary>
		public static Def GetDef(Type type, string defName)
		{
			string key = type.Name + "/" + defName;
			if (!defs.TryGetValue(key, out Def def))
			{
				def = (Def)Activator.CreateInstance(type);
				def.defName = defName;
				defs[key] = def;
			}
			return def;
		}

		private static Type TypeNamed(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("Verse." + name) ?? a.GetType("RimWorld." + name)).First(t => t != null);
		}

		private static object Fill(object obj, XElement element)
		{
			foreach (XElement child in element.Elements())
			{
				var field = obj.GetType().GetField(child.Name.LocalName);
				field?.SetValue(obj, Parse(field.FieldType, child));
			}
			return obj;
		}

		private static object Parse(Type type, XElement element)
		{
			string text = element.Value.Trim();
			string className = (string)element.Attribute("Class");
			if (className != null)
			{
				type = TypeNamed(className);
			}
			if (type == typeof(string))
			{
				return text;
			}
			if (type == typeof(Type))
			{
				return TypeNamed(text);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text);
			}
			if (type == typeof(Vector2))
			{
				float[] xy = text.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				return new Vector2(xy[0], xy[1]);
			}
			if (typeof(Def).IsAssignableFrom(type))
			{
				return GetDef(type, text);
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (XElement li in element.Elements("li"))
				{
					list.Add(Parse(type.GetGenericArguments()[0], li));
				}
				return list;
			}
			return Fill(Activator.CreateInstance(type), element);
		}
	}

	public static class DefDatabase<T> where T : Def
	{
		public static T GetNamed(string defName) => (T)LoadedModManager.GetDef(typeof(T), defName);
	}

	public static class ThingMaker
	{
		/// <summary>Creates def.thingClass with the comps of def.comps.</summary>
		public static Thing MakeThing(ThingDef def)
		{
			Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
			thing.def = def;
			if (thing is ThingWithComps withComps)
			{
				withComps.comps = def.comps.Select(p => (ThingComp)Activator.CreateInstance(p.compClass)).ToList();
			}
			return thing;
		}
	}

	public static class TickManager
	{
		/// <summary>One tick of the game: Tick each spawned thing whose def's tickerType is Normal, then Draw each spawned thing.</summary>
		public static void DoSingleTick(Map map)
		{
			foreach (Thing thing in map.thingGrid.things.Where(t => t.def.tickerType == TickerType.Normal).ToList())
			{
				thing.Tick();
			}
			foreach (Thing thing in map.thingGrid.things.ToList())
			{
				thing.Draw();
			}
		}
	}
}
