/*
 * Declares the partition kinds (none, analysis, wall, attenuator) as attributed entries, each with
 * a display name and description, beside an ERBarrierPartitionType field named Enum.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(
	ERAtt.Name, "Partition", 
	ERAtt.Description, "Partition Type"
)]
public class Enum_BarrierPartitionType : Enum_Base {
	[RAtt(ERAtt.Name, "None", ERAtt.Description,  "Generic partition")]
	public REntry None;
	
	[RAtt(ERAtt.Name, "Analysis Partition", ERAtt.Description,  "Partition used for statistical analysis")]
	public REntry Analysis_Partition;
	
	[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Partition for wall, such as rockfall barrier, soil nail wall, etc.")]
	public REntry Wall;
	
	[RAtt(ERAtt.Name, "Attenuator", ERAtt.Description, "Partition for rockfall attenuator")]
	public REntry Attenuator;
	
	public ERBarrierPartitionType Enum;
}
