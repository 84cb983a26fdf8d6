/*
 * Serializable pattern for finding numbered files: format names the tile part of a file name,
 * with %x, %y and %n standing for the x, y and running numbers written with digits digits.
 * path_full is a file found; strip_auto_search_file splits it into filename and extension.
 */

[System.Serializable]
public class auto_search_class {
	public string format="_x%x_y%y";
	public int digits=1;
	public int start_x;
	public int start_y;
	public int start_n;
	public string path_full=string.Empty;
	public string filename=string.Empty;
	public string extension=string.Empty;
}
