/*
 * First-in, first-out queue of change records, each naming a module tab, a packet tab and an
 * entry.
 */
using System.Collections;
using System.Collections.Generic;

public class RChangedItem
{
    public RTab module;
    public RTab packet;
    public REntry entry;
}
public class RChangedItems : Queue<RChangedItem>
{ }
