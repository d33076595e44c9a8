/*
 * Runs a powered storage conveyor belt that animates from facing-specific textures and pushes
 * loose items from its own cell one cell ahead. Draw does lazy setup: its first call caches the
 * draw matrix and loads the frame materials. Tick does nothing until that setup has run and power
 * is on. It then drives two counters: one steps the sprite frame, the other calls
 * CB_ItemHandler.TryMoveObject toward the target cell fixed in SpawnSetup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using RimWorld;
using ConveyorBelt_CS;
using Verse.Sound;

namespace ConveyorBelt
{
	public class Building_ConveyorBelt : Building_Storage
	{
        //Private variables
        private Matrix4x4 drawMatrix;

        private int spriteTime = 0;
		private List<Material> matList = new List<Material>();
        private const int maxTickFrames = 20;
		private int ticksPrev = 0;
		private Map map;
		private IntVec3 targetpos;
		/// <summary>
		/// Each belt draws its own move interval between 120 and 140 ticks, so belts built together
		/// do not all move items on the same tick.
		/// </summary>
		private int maxcheckTicks = 120 + Rand.RangeInclusive(0, 20);
		private int checkticksPrev = 0;
		private int aniFrames = 0;
        private CB_ItemHandler handler = new CB_ItemHandler();

		public override void Draw()
		{
			// PreLoadMaterials always adds at least one material, so aniFrames becomes nonzero and
			// this setup runs only on the first draw.
			if (this.aniFrames == 0)
			{
				this.drawMatrix = this.SetupMatrix();
				this.PreLoadMaterials();
			}
			this.DrawBelt();
		}

		public override void SpawnSetup(Map map, bool respawnAfterLoad)
		{
			base.SpawnSetup(map, respawnAfterLoad);
			this.map = map;
			targetpos = handler.GetTarget(Position, Rotation);
		}

		public override void Tick()
		{
			base.Tick();
			CompPowerTrader comp = base.GetComp<CompPowerTrader>();
			if (comp != null && comp.PowerOn && this.aniFrames != 0)
			{
				// The counter reaches 20 and the frame advances on the next tick, so a frame lasts
				// 21 ticks; item moves likewise come every maxcheckTicks plus one ticks.
				if (this.ticksPrev >= maxTickFrames)
				{
					this.spriteTime = this.SpriteCounter(this.spriteTime);
					this.ticksPrev = 0;
				}
				else
				{
					this.ticksPrev++;
				}
				if (this.checkticksPrev >= this.maxcheckTicks)
				{
					this.handler.TryMoveObject(Position, targetpos, map);
					this.checkticksPrev = 0;
					return;
				}
				this.checkticksPrev++;
			}
		}

		public void DrawBelt()
		{
            Graphics.DrawMesh(MeshPool.plane10, this.drawMatrix, this.matList[this.spriteTime], 0);
        }

		private Matrix4x4 SetupMatrix()
		{
            float size = this.def.graphicData.drawSize.x;
            Vector3 pos = this.DrawPos + Altitudes.AltIncVect;
            Vector3 scale = new Vector3(size, 1f, size);
			Matrix4x4 result = default(Matrix4x4);
			result.SetTRS(pos, Quaternion.identity, scale);
            return result;
        }

		private int SpriteCounter(int spriteTime)
		{
            spriteTime++;
			// Wraps the frame index, so with 4 frames 3 becomes 0; Tick calls this only once
			// aniFrames is nonzero, so there is no division by zero.
			spriteTime %= this.aniFrames;
			return spriteTime;
		}

		private string GetSubfolderPath(Rot4 facingdirection)
		{
			string[] array = this.Graphic.path.Split('/');
			string str = array[0];
			// Keeps every path segment but the last, so A/B/C becomes A/B, then the facing and
			// ConveyorBelt folders are appended, as in A/B/East/ConveyorBelt.
			for (int i = 1; i < array.Length - 1; i++)
			{
				str = str + "/" + array[i];
			}
			string str2;
			switch (facingdirection.AsInt)
			{
				case 0:
					str2 = str + "/North";
					break;
				case 1:
					str2 = str + "/East";
					break;
				case 2:
					str2 = str + "/South";
					break;
				case 3:
					str2 = str + "/West";
					break;
				default:
					str2 = str + "/North";
					break;
			}
			return str2 + "/ConveyorBelt";
		}

		private void PreLoadMaterials()
		{
			string subfolderPath = this.GetSubfolderPath(base.Rotation);
            // Mask textures are left out and the rest sorted by name, so frames play in name
            // order.
            List<Texture2D> allSubTextures = ContentFinder<Texture2D>.GetAllInFolder(subfolderPath).Where(a => !a.name.EndsWith(Graphic_Single.MaskSuffix)).OrderBy(a => a.name).ToList();

            if (allSubTextures.NullOrEmpty())
			{
				Log.Error("Collection cannot init: No textures found at path: " + subfolderPath);
				// With no textures, a single error material still gives one frame, so the belt
				// ticks and moves items without animating.
				this.matList.Add(BaseContent.BadGraphic.MatSingle);
				aniFrames++;
			}
			else
			{
				for (int i = 0; i < allSubTextures.Count; i++)
				{
                    MaterialRequest req = new MaterialRequest();
					req.mainTex = allSubTextures[i];
					req.shader = this.def.graphic.Shader;
					req.color = this.Graphic.color;
					req.colorTwo = this.Graphic.colorTwo;
					req.maskTex = null;
					req.shaderParameters = base.def.graphicData.shaderParameters;
					this.matList.Add(MaterialPool.MatFrom(req));
					aniFrames++;
				}
			}
		}
	}
}
