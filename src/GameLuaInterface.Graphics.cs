using System;
using System.IO;
using UnityEngine;
using LuaInterface;

using lDLL = LuaInterface.LuaDLL;
using lStat = LuaInterface.LuaStatic;

// Graphics and images: baked lighting, batching, skinning, fence meshes, screenshots, and textures
// cut, combined, saved and converted.
public partial class GameLuaInterface
{
	// One lightmap per asset path, in the order given.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetLightmaps(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "SetLightmaps", 1, "table");

		LightmapData[] maps = new LightmapData[lDLL.lua_objlen(L, 1)];
		for (int i = 0; i < maps.Length; i++)
		{
			lDLL.lua_rawgeti(L, 1, i + 1);
			maps[i] = new LightmapData { lightmapColor = ResCache.Load(lDLL.lua_tostring(L, -1)) as Texture2D };
			lDLL.lua_pop(L, 1);
		}
		LightmapSettings.lightmaps = maps;
		return 0;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetLightprobes(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "SetLightprobes", 1, "string");

		LightmapSettings.lightProbes = ResCache.Load(lDLL.lua_tostring(L, 1)) as LightProbes;
		return 0;
	}

	// Combines the static meshes under root into batches.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int StaticBatching(IntPtr L)
	{
		GameObject root = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, root != null, "StaticBatching", 1, "GameObject");

		StaticBatchingUtility.Combine(root);
		return 0;
	}

	// An RGBA texture with the colour of the first image file and, as alpha, the grey level of the
	// second (scaled to the first's size); nil if either file is missing or not an image.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int GenAlphaTexFromJPG(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "GenAlphaTexFromJPG", 1, "string");
		NeedParam(L, lDLL.lua_isstring(L, 2), "GenAlphaTexFromJPG", 2, "string");

		Texture2D rgb = ReadTexture(lDLL.lua_tostring(L, 1)), alpha = ReadTexture(lDLL.lua_tostring(L, 2));
		Texture2D tex = null;
		if (rgb != null && alpha != null)
		{
			tex = new Texture2D(rgb.width, rgb.height, TextureFormat.RGBA32, false);
			Color[] pixels = rgb.GetPixels();
			for (int y = 0; y < rgb.height; y++)
				for (int x = 0; x < rgb.width; x++)
				{
					Color a = alpha.GetPixel(x * alpha.width / rgb.width, y * alpha.height / rgb.height);
					pixels[y * rgb.width + x].a = 0.299f * a.r + 0.587f * a.g + 0.114f * a.b;
				}
			tex.SetPixels(pixels);
			tex.Apply();
		}
		lStat.addGameObject2Lua(L, tex, "Texture2D");
		return 1;
	}

	// The texture decoded from an image file; null if the file is missing or not an image.
	static Texture2D ReadTexture(string file)
	{
		Texture2D tex = new Texture2D(2, 2);
		return File.Exists(file) && tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
	}

	// The skinned renderer under part is bound to the skeleton's bones of the names given, in order.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SetSkinRenderBones(IntPtr L)
	{
		GameObject part = Funcs.GetObj(L, 1) as GameObject;
		NeedParam(L, part != null, "SetSkinRenderBones", 1, "GameObject");
		GameObject skeleton = Funcs.GetObj(L, 2) as GameObject;
		NeedParam(L, skeleton != null, "SetSkinRenderBones", 2, "GameObject");
		NeedParam(L, lDLL.lua_istable(L, 3), "SetSkinRenderBones", 3, "table");
		SkinnedMeshRenderer skin = part.GetComponentInChildren<SkinnedMeshRenderer>();
		if (skin == null)
		{
			lDLL.lua_pushstring(L, "SetSkinRenderBones: param 1 has no SkinnedMeshRenderer");
			lDLL.lua_error(L);
			return 1;
		}

		// A name the skeleton lacks leaves its bone empty.
		Transform[] bones = new Transform[lDLL.lua_objlen(L, 3)];
		for (int i = 0; i < bones.Length; i++)
		{
			lDLL.lua_rawgeti(L, 3, i + 1);
			GameObject bone = lStat.FindChild(skeleton, lDLL.lua_tostring(L, -1));
			lDLL.lua_pop(L, 1);
			bones[i] = bone != null ? bone.transform : null;
		}
		skin.bones = bones;
		return 0;
	}

	// A fence along the closed polygon of the points: one wall quad per edge, from the points up to
	// height; a new "FencingMesh" object.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int CreateFencingMesh(IntPtr L)
	{
		NeedParam(L, lDLL.lua_istable(L, 1), "CreateFencingMesh", 1, "table");
		NeedParam(L, lDLL.lua_isnumber(L, 2), "CreateFencingMesh", 2, "number");

		Vector3[] points = new Vector3[lDLL.lua_objlen(L, 1)];
		for (int i = 0; i < points.Length; i++)
		{
			lDLL.lua_rawgeti(L, 1, i + 1);
			points[i] = lStat.ReadVector3FromLua(L, -1);
			lDLL.lua_pop(L, 1);
		}
		Vector3 up = Vector3.up * (float)lDLL.lua_tonumber(L, 2);
		Vector3[] vertices = new Vector3[points.Length * 4];
		int[] triangles = new int[points.Length * 6];
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 a = points[i], b = points[(i + 1) % points.Length];
			int v = i * 4;
			vertices[v] = a;
			vertices[v + 1] = b;
			vertices[v + 2] = b + up;
			vertices[v + 3] = a + up;
			int[] quad = { v, v + 3, v + 2, v, v + 2, v + 1 };
			quad.CopyTo(triangles, i * 6);
		}
		Mesh mesh = new Mesh { name = "FencingMesh" };
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		GameObject go = new GameObject("FencingMesh");
		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<MeshRenderer>();
		lStat.addGameObject2Lua(L, go, "GameObject");
		return 1;
	}

	// A PNG of what the cameras show, written to file.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int ScreenShot(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "ScreenShot", 1, "string");

		ScreenCapture.CaptureScreenshot(lDLL.lua_tostring(L, 1));
		return 0;
	}

	// A new texture of the w x h block of tex whose bottom-left pixel is (x, y).
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int LuaCutImage(IntPtr L)
	{
		Texture2D tex = Funcs.GetObj(L, 1) as Texture2D;
		NeedParam(L, tex != null, "LuaCutImage", 1, "Texture2D");
		for (int i = 2; i <= 5; i++)
		{
			NeedParam(L, lDLL.lua_isnumber(L, i), "LuaCutImage", i, "number");
		}

		int w = lDLL.lua_tointeger(L, 4), h = lDLL.lua_tointeger(L, 5);
		Texture2D cut = new Texture2D(w, h);
		cut.SetPixels(tex.GetPixels(lDLL.lua_tointeger(L, 2), lDLL.lua_tointeger(L, 3), w, h));
		cut.Apply();
		lStat.addGameObject2Lua(L, cut, "Texture2D");
		return 1;
	}

	// Writes tex to file as a PNG.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int SaveTex2D(IntPtr L)
	{
		Texture2D tex = Funcs.GetObj(L, 1) as Texture2D;
		NeedParam(L, tex != null, "SaveTex2D", 1, "Texture2D");
		NeedParam(L, lDLL.lua_isstring(L, 2), "SaveTex2D", 2, "string");

		File.WriteAllBytes(lDLL.lua_tostring(L, 2), tex.EncodeToPNG());
		return 0;
	}

	// Writes the first frame of a GIF file as a PNG file; false if the GIF can't be read.
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	public static int gifConvertPng(IntPtr L)
	{
		NeedParam(L, lDLL.lua_isstring(L, 1), "gifConvertPng", 1, "string");
		NeedParam(L, lDLL.lua_isstring(L, 2), "gifConvertPng", 2, "string");

		StbImageSharp.ImageResult img;
		try { img = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(lDLL.lua_tostring(L, 1)), StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
		catch (Exception) { img = null; }
		if (img == null)
		{
			lDLL.lua_pushboolean(L, false);
			return 1;
		}
		// The GIF's rows run top down, the texture's bottom up.
		Color[] pixels = new Color[img.Width * img.Height];
		for (int y = 0; y < img.Height; y++)
			for (int x = 0; x < img.Width; x++)
			{
				int s = ((img.Height - 1 - y) * img.Width + x) * 4;
				pixels[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
			}
		Texture2D tex = new Texture2D(img.Width, img.Height, TextureFormat.RGBA32, false);
		tex.SetPixels(pixels);
		File.WriteAllBytes(lDLL.lua_tostring(L, 2), tex.EncodeToPNG());
		lDLL.lua_pushboolean(L, true);
		return 1;
	}
}
