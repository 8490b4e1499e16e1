/*
 * Declares a Camera tab with a Test method entry and an empty Test method.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Camera", ERAtt.Description, "Take pictures")]
public class RCamera : RTab
{
	[RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test Camera")]
	public REntryMethod Method_Test;
	public void Test()
	{
	}
}
