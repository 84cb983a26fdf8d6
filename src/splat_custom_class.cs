/*
 * Serializable custom mix of a splat output: when custom is set, the splat paints every terrain
 * texture with its value divided by totalValue, the sum of the values.
 */
using System.Collections.Generic;

[System.Serializable]
public class splat_custom_class {
	public bool custom;
	public List<float> value=new List<float>();
	public float totalValue;
}
