/*
 * A tieback wall type that keeps the shared wall base behaviour unchanged.
 */
using UnityEngine;

using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Tieback", ERAtt.Description, "Tieback wall")]
public class USnap_TiebackWall : USnap_WallBase
{
}
