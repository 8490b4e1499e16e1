/*
 * Serializable class with no fields, properties or methods of its own.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
public class Module_Subsurface_LayerPoint {
	
}
