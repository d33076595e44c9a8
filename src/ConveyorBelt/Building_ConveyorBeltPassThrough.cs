/*
 * Runs a powered pass-through belt that stores nothing itself: it pulls loose items from the cell
 * behind it and places them in the cell ahead. SpawnSetup fixes both cells from the facing. Draw's
 * first call caches the matrix and frame materials, and Tick waits for that. Every 21 powered
 * ticks, Tick advances the sprite frame and tries the move through CB_ItemHandler, playing the
 * def's dispense sound when the handler reports a move.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.Sound;
using ConveyorBelt_CS;

namespace ConveyorBelt
{
	public class Building_ConveyorBeltPassThrough : Building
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
		/// Cell directly behind the belt, opposite its facing, from which items are taken.
		/// </summary>
		private IntVec3 origpos;
		private int aniFrames = 0;
        private CB_ItemHandler handler = new CB_ItemHandler();

        public override void Draw()
        {
            // Materials load on the first draw, and PreLoadMaterials leaves aniFrames at one or
            // more, so this runs once.
            if (aniFrames == 0)
            {
                drawMatrix = SetupMatrix();
				PreLoadMaterials();
            }
            DrawBelt();
        }

        public override void SpawnSetup(Map map, bool respawnAfterLoad)
        {
            base.SpawnSetup(map, respawnAfterLoad);
            this.map = map;
			targetpos = handler.GetTarget(Position, Rotation);
			origpos = GetOriginItemLocation(Position, Rotation);

			Log.Message("This Position: ("+ Position.ToVector3().x + "," + Position.ToVector3().y + "," + Position.ToVector3().z + ")");
			Log.Message("Target Position: (" + targetpos.x + "," + targetpos.y + "," + targetpos.z + ")");
		}

		public override void Tick()
		{
			base.Tick();
			CompPowerTrader comp = base.GetComp<CompPowerTrader>();
            if (comp != null && comp.PowerOn && aniFrames != 0)
            {
                // Frame step and item move share one counter, so a pass-through tries a move every
                // 21 ticks, far more often than the storage belt's 120 to 140 tick checks.
                if (ticksPrev >= maxTickFrames)
                {
					spriteTime = SpriteCounter(spriteTime);
					bool move = handler.TryMoveObject(origpos, targetpos, map);
                    ticksPrev = 0;
                    // The handler's result comes from the last item it tried, so the sound plays
                    // when that item was placed in the target cell.
                    if (move) def.building.soundDispense.PlayOneShot(new TargetInfo(Position, base.Map));
                }
                else ticksPrev++;
            }
		}

		public void DrawBelt()
		{
            Graphics.DrawMesh(MeshPool.plane10, drawMatrix, matList[spriteTime], 0);
        }

		private Matrix4x4 SetupMatrix()
		{
            float size = def.graphicData.drawSize.x;
            Vector3 pos = DrawPos + Altitudes.AltIncVect;
            Vector3 scale = new Vector3(size, 1f, size);
			Matrix4x4 result = default(Matrix4x4);
			result.SetTRS(pos, Quaternion.identity, scale);
            return result;
        }

		private int SpriteCounter(int spriteTime)
		{
            spriteTime++;
			// Keeps the index below aniFrames; for example, with 3 frames, frame 2 wraps to 0.
			spriteTime %= this.aniFrames;
			return spriteTime;
		}

		private string GetSubfolderPath(Rot4 facingdirection)
		{
			string[] array = this.Graphic.path.Split('/');
			string str = array[0];
			for (int i = 1; i < array.Length - 1; i++)
			{
				str = str + "/" + array[i];
			}
			string str2;
			switch (facingdirection.AsInt)
			{
				case 0:
					// Pass-through art sits in PT_-prefixed facing folders beside the graphic's
					// folder and ends in CB_Passthrough, for example A/B/PT_West/CB_Passthrough
					// for a path A/B/C.
					str2 = str + "/PT_North";
					break;
				case 1:
					str2 = str + "/PT_East";
					break;
				case 2:
					str2 = str + "/PT_South";
					break;
				case 3:
					str2 = str + "/PT_West";
					break;
				default:
					str2 = str + "/PT_North";
					break;
			}
			return str2 + "/CB_Passthrough";
		}

		private IntVec3 GetOriginItemLocation(IntVec3 OriginalPosition, Rot4 facingdirection)
		{
			IntVec3 origin = new IntVec3();

			// Subtracts the facing vector, the mirror of GetTarget: facing east (1,0) at (10,0,5)
			// gives origin (9,0,5) and target (11,0,5).
			origin.z += (int)(OriginalPosition.z - facingdirection.AsVector2.y);
			origin.y += OriginalPosition.y;
			origin.x += (int)(OriginalPosition.x - facingdirection.AsVector2.x);

			return origin;
		}

		private void PreLoadMaterials()
		{
			string subfolderPath = this.GetSubfolderPath(base.Rotation);
            List<Texture2D> allSubTextures = ContentFinder<Texture2D>.GetAllInFolder(subfolderPath).Where(a => !a.name.EndsWith(Graphic_Single.MaskSuffix)).OrderBy(a => a.name).ToList();
            // An empty folder yields one error material, so aniFrames is still one and Tick still
            // moves items.
            if (allSubTextures.NullOrEmpty())
			{
				Log.Error("Collection cannot init: No textures found at path: " + subfolderPath);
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
					req.shaderParameters = def.graphicData.shaderParameters;
					this.matList.Add(MaterialPool.MatFrom(req));
					aniFrames++;
				}
			}
		}
    }
}
