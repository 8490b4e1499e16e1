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

	Material planeMaterial;

	/// <summary>
	/// Puts this filter's own copy of material on the plane, made once and reused, so the settings
	/// made on it do not change the shared asset.
	/// </summary>
	protected Material PlaneMaterial(GameObject plane, Material material)
	{
		if (planeMaterial == null)
			planeMaterial = new Material(material);
		plane.GetComponent<MeshRenderer>().sharedMaterial = planeMaterial;
		return planeMaterial;
	}
}
