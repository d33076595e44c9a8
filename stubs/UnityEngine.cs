// Stand-in for the Unity engine: plain value types and a screen that only records what is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public struct Quaternion
	{
		public static Quaternion identity => default(Quaternion);
	}

	public struct Matrix4x4
	{
		public Vector3 position, scale;

		/// <summary>
		/// Ignores rotation, unlike Unity.
		/// </summary>
		public void SetTRS(Vector3 pos, Quaternion rotation, Vector3 scale)
		{
			this.position = pos;
			this.scale = scale;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
	}

	public class Shader
	{
	}

	public class Mesh
	{
	}

	public class Texture2D
	{
		public string name;
	}

	public class Material
	{
		public Texture2D mainTexture;
	}

	public static class Graphics
	{
		/// <summary>The stand-in's screen: each DrawMesh call in order.</summary>
		public static readonly List<(Matrix4x4 matrix, Material material)> Drawn = new List<(Matrix4x4, Material)>();

		/// <summary>
		/// Only records matrix and material, ignoring mesh and layer, unlike Unity, which renders
		/// the mesh.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
			Drawn.Add((matrix, material));
		}
	}
}
