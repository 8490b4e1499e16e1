using UnityEngine;
using LorriMex;

/// <summary>
/// No-op hooks that a filter overrides to react to start, resize and stop.
/// </summary>
public class GPU_Base : RTab, IGPU
{
	public virtual void gpu_Start()
	{
	}

	public virtual void gpu_Update()
	{
	}

	public virtual void gpu_Stop()
	{
	}
}
