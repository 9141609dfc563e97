/*
 * Orders ObscuredInt values by comparing their int conversions.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObscuredIntComparer : IComparer < ObscuredInt >
{
	public int Compare(ObscuredInt x, ObscuredInt y)
	{
		return ((int)x).CompareTo((int)y);
	}
}
