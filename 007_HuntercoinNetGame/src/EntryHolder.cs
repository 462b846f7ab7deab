/*
 * Holds a list of Cell entries, empty for each new instance.
 */
using System.Collections.Generic;

public sealed class EntryHolder
{
	public List<Cell> Entries = new List<Cell>();
}
