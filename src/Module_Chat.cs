/*
 * Chat module tab that holds a TCP sub-entry and reports its module type as Chat.
 */
using System;

using LorriMex;

using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Chat", ERAtt.Description, "Multi-user network Chat Module")]
public class Module_Chat : RTab
{
    public Module_Chat_Tcp Tcp;

    public Module_Chat()
    {
    }

    public override ERModule ModuleType { get { return ERModule.Chat; } }
}
