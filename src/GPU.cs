/*
 * Runs an iterative image filter as a screen feedback loop: each gpu_RunUpdate call advances a
 * counter and starts a coroutine that copies the finished frame into gpu_texture, which the filter
 * in the gpu field binds as its input. The first call of a run calls gpu_Start, and the call after
 * gpu_IterationN iterations calls gpu_Stop; both swap the scene cameras for gpu_camera and
 * gpu_plane and forward to the filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "GPU", ERAtt.Description, "GPU programming module")]
public class GPU : RTab
{
	public GPU_Mandelbrot Mandelbrot;
	public GPU_Blur Blur;

	[HideInInspector]
	public int gpu_IterationN = 1000;

	int gpu_IterationI;

	[HideInInspector]
	public bool gpu_IsRunning;

	public Texture2D gpu_texture;

	public GameObject gpu_plane;

	public Camera gpu_camera;

	public Pixels gpu_pixels = new Pixels();

	public Gpu_write_Delegate gpu_write_Delegate;

	public Gpu_stop_Delegate gpu_stop_Delegate;

	public IGPU gpu;

	public override bool CanShow { get { return Pkg.Package == ERPackage.SNAP3 && Pkg.tcp.ProjectSelected; } }

	public override ERModule ModuleType { get { return ERModule.GPU; } }

	public override void StartGui()
	{
		base.StartGui();
		gpu_Stop();
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);

		if (selected)
		{
			Pkg.mainCamera.Active(false);
			Pkg.cameraPanelView.Active(false);
			Pkg.cameraPlanView.Active(false);
			Pkg.terrain.gameObject.Active(false);

			gameObject.Active();
		}

		gpu_camera.gameObject.Active(selected);
		gpu_plane.Active(selected);
	}

	/// <summary>
	/// Waits until rendering ends so ReadPixels copies the finished frame. On a size change it
	/// rebuilds the texture and fits the view: 1920×1080 gives orthographic size 540 (integer
	/// division, so 1081 also gives 540) and plane scale 192 by 108.
	/// </summary>
	IEnumerator gpu_Update()
	{
		yield return new WaitForEndOfFrame();

		int w = Screen.width;
		int h = Screen.height;
		if (gpu_texture == null || gpu_texture.width != w || gpu_texture.height != h)
		{
			gpu_camera.orthographicSize = h / 2;
			gpu_plane.transform.localScale = new V3(w / 10f, 1, h / 10f);

			if (gpu_texture != null)
				Destroy(gpu_texture);
			gpu_texture = new Texture2D(w, h, TextureFormat.ARGB32, false);
			gpu_texture.filterMode = FilterMode.Point;
			gpu_texture.ReadPixels(new Rect(0, 0, w, h), 0, 0, false);
			gpu_texture.Apply(false);

			if (gpu != null)
				gpu.gpu_Update();
		}
		else if (gpu_IterationI > 2)
		{
			gpu_texture.ReadPixels(new Rect(0, 0, w, h), 0, 0, false);
			gpu_texture.Apply(false);
		}
	}

	public void gpu_Start()
	{
		gpu_IterationI = 0;
		gpu_IsRunning = true;

		Pkg.mainCamera.Active(false);
		Pkg.cameraPanelView.Active(false);
		Pkg.cameraPlanView.Active(false);
		gpu_camera.gameObject.Active(true);
		gpu_plane.Active(true);

		if (gpu != null)
			gpu.gpu_Start();
	}

	public void gpu_Stop()
	{
		gpu_IsRunning = false;
		
		gpu_camera.gameObject.Active(false);
		Pkg.cameraPlanView.Active(true);
		gpu_plane.Active(false);

		if (gpu != null)
			gpu.gpu_Stop();
	}

	bool in_gpu_RunUpdate;

	/// <summary>
	/// Returns true while a run continues; a re-entrant call returns true at once without
	/// advancing.
	/// </summary>
	public bool gpu_RunUpdate()
	{
		if (in_gpu_RunUpdate)
			return true;
		in_gpu_RunUpdate = true;

		if (gpu_IsRunning)
		{
			if (gpu_IterationI == 0)
				gpu_Start();

			// With gpu_IterationN at 100, calls 1 to 100 raise the counter to 100, and call 101
			// stops the run and returns false.
			if (gpu_IterationI < gpu_IterationN)
			{
				gpu_IterationI++;
				StartCoroutine(gpu_Update());

				in_gpu_RunUpdate = false;
				return true;
			}
			else
			{
				gpu_Stop();
			}
		}

		in_gpu_RunUpdate = false;
		return false;
	}
}
