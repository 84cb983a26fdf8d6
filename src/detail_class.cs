/*
 * One detail (grass) layer being generated: the density of each detail map cell, [y, x].
 */

[System.Serializable]
public class detail_class {
	public int[,] detail;
}
