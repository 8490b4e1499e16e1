/*
 * Declares an empty Actions tab that carries only its name and description.
 */
using System;

using LorriMex;
using RPkg;

[RAtt(ERAtt.Name, "Actions",
ERAtt.Description, "Chronograph actions"
)]
[Serializable]
public class RBowSight_Info_Actions : RTab
{
} // class RBowSight_Info_Actions
