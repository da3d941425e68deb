/*
 * Holds an index, a star count and an initially empty award list.
 */
using System.Collections.Generic;

public class GiftListItem
{
    public int index;
    public int star;
	public List<SystemAwardItem> awardItems = new List<SystemAwardItem>();
}
