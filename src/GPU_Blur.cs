/*
 * Supplies a blur-style filter and its starting image to the parent GPU tab. RunBlur copies the
 * iteration count to the parent, installs this object as its filter and starts the run; on start
 * and on every texture rebuild SetShaderVars pushes the texture, pixel steps and the three Filter
 * weights into this filter's own material copy. Load, ValueChanged and SelectionChanged pick a
 * .png under ImagePath, load it in a coroutine and show it on the plane at screen height with the
 * image's aspect ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Blur", ERAtt.Description, "Image blur implemented on the GPU")]
public class GPU_Blur : GPU_Base
{
	[HideInInspector]
	[RAtt(ERAtt.Name, "Path", ERAtt.Description, "Enter path to image, or place image in this folder")]
	public REntryString ImagePath;

	[HideInInspector]
	[RAtt(ERAtt.Name, "Image", ERAtt.Description, "Select or enter image file (*.png)", ERAtt.DropDownListItems, "GetImageFiles")]
	public REntryDropDownList ImageList;

	[RAtt(ERAtt.Name, "Filter", ERAtt.Description, "Center, neighbor, diagonal (blur: 0.111,0.111,0.111) (despeckle: 0.25, 0.125, 0.0625) (sharpen: 9,-1,-1)", ERAtt.Val, "0,0.125,0.125")]
	[HideInInspector]
	public REntryV3 Filter;

	[RAtt(ERAtt.Name, "Iterations", ERAtt.Description, "Number of iterations", ERAtt.Val, 100)]
	[HideInInspector]
	public REntryInt IterationN;

	public Material material;

	[RAtt(ERAtt.Name, "Run", ERAtt.Description, "Run Blur")]
	[HideInInspector]
	public REntryMethod Method_RunBlur;

	public GPU gpu
	{
		get
		{
			// Null when the parent tab is not a GPU, and every method here dereferences it.
			return ParentTab as GPU;
		}
	}

	public void RunBlur()
	{
		gpu.gpu_IterationN = IterationN;
		gpu.gpu = this;
		gpu.gpu_Start();
	}

	public override void gpu_Stop()
	{
		base.gpu_Stop();
		// GPU.gpu_Stop has just hidden gpu_camera and the plane; re-selecting the parent shows
		// them again and hides the other cameras, so the filtered image stays on screen.
		gpu.SelectionChanged(true);
	}

	public override void gpu_Start()
	{
		base.gpu_Start();

		SetShaderVars();
	}

	public override void gpu_Update()
	{
		SetShaderVars();
	}

	public void SetShaderVars()
	{
		int w = Screen.width;
		int h = Screen.height;

		Material mat = PlaneMaterial(gpu.gpu_plane, material);

		mat.SetTexture("_MainTex", gpu.gpu_texture);
		// One-pixel and half-pixel steps in texture coordinates: a 1920-wide screen gives 1/1920,
		// about 0.00052, and 0.00026.
		mat.SetFloat("_TexW", 1.0f / w);
		mat.SetFloat("_TexH", 1.0f / h);
		mat.SetFloat("_TexW2", 0.5f / w);
		mat.SetFloat("_TexH2", 0.5f / h);

		mat.SetFloat("_Filter_Center", Filter.w.x);
		mat.SetFloat("_Filter_Neighbor", Filter.w.y);
		mat.SetFloat("_Filter_Diagonal", Filter.w.z);

		mat.mainTexture = gpu.gpu_texture;
	}






	Texture2D texture2D;

	bool textureLoaded;

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (save && entry == ImagePath)
		{
			// On saving, a non-empty path gets a trailing slash unless it already ends in a slash
			// or backslash, e.g. images becomes images/, so file names can be appended directly.
			if (ImagePath.v.IsNotEmpty())
				ImagePath.v = ImagePath.vStr + (ImagePath.vStr.EndsWith("/") ? "" : ImagePath.vStr.EndsWith("\\") ? "" : "/");
		}
		else if (save && entry == ImageList)
		{
			LoadTexture();
		}
		else if (save && entry == Filter)
		{
			SetShaderVars();
		}

		base.ValueChanged(entry, prevVal, save);
	}

	void LoadTexture()
	{
		if (ImageList.GetVString().IsEmpty())
		{
			gpu.gpu_plane.Active(false);
			return;
		}

		// StartCoroutine needs an active object; otherwise nothing loads and textureLoaded stays
		// false, so the next selection tries again.
		if (base.gameObject.activeInHierarchy)
			StartCoroutine(LoadTexture_Coroutine());
	}

	IEnumerator LoadTexture_Coroutine()
	{
		string filename = ImagePath.v.Append(ImageList.GetVString());
		if (filename.Exists())
		{
			string url = "file://" + filename;
			var www = new WWW(url);
			yield return www;

			texture2D = www.texture;
			gpu.gpu_plane.GetComponent<Renderer>().material.mainTexture = texture2D;
			gpu.gpu_plane.Active(true);

			gpu.gpu_texture = texture2D;
			int w = Screen.width;
			int h = Screen.height;
			int tw = texture2D.width;
			int th = texture2D.height;

			// Plane height is 0.1·h and width keeps the image aspect: with h at 1080 and an
			// 800×600 image the scale is 144 by 108.
			gpu.gpu_plane.transform.localScale = new V3(0.1f * h * tw / th, 1, 0.1f * h);

			SetShaderVars();

			textureLoaded = true;
		}
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);

		if (selected)
		{
			if (!textureLoaded)
			{
				LoadTexture();
			}
			else
			{
				gpu.gpu_plane.GetComponent<Renderer>().material.mainTexture = texture2D;
				gpu.gpu_plane.Active(true);

				gpu.gpu_texture = texture2D;
				int w = Screen.width;
				int h = Screen.height;
				int tw = texture2D.width;
				int th = texture2D.height;

				gpu.gpu_plane.transform.localScale = new V3(0.1f * h * tw / th, 1, 0.1f * h);

				SetShaderVars();
			}
		}
	}

	public override void Load()
	{
		base.Load();

		if (ImagePath.v.IsEmpty())
			ImagePath.v = RFile.ProjectPath;

		GetImages(ImagePath, "*.png");

		loadTexture = true;
		LoadTexture();
	}

	bool loadTexture;

	string[] imageFiles;

	public void GetImages(string path, string filename)
	{
		if (Pkg.tcp.ProjectCombo.GetVString().IsEmpty())
		{
			imageFiles = new string[0];
			return;
		}

		string[] ff = RStringExtensions.Split(filename, "|");
		List<string> iff = new List<string>();
		// A leading empty item gives the list a blank choice, which LoadTexture treats as a signal
		// to hide the plane.
		iff.Add("");
		foreach (string s in ff)
		{
			string[] a = RFile.GetFiles(path, s);
			if (a != null)
				for (int i = 0; i < a.Length; i++)
					iff.Add(a[i].After(path));
		}
		imageFiles = iff.ToArray();
	}

	public string[] GetImageFiles()
	{
		if (ImagePath.v.IsEmpty())
			return new string[0];
		GetImages(ImagePath.v, "*.png");
		return imageFiles;
	}
}
