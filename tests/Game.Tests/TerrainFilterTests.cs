/*
 * Filters on their own, called on the terrain tool's start: the math device, combined filters, the
 * max and difference outputs, a one-colour image range, a raw file shorter than its resolution and
 * the random image of a filter or subfilter.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainFilterTests : TerrainToolTest
{
	// the filter value after the filter, from the value before
	float Value(filter_class f, float before = 0)
	{
		Tool.current_layer = Tool.current_layer ?? new layer_class();
		Tool.prelayer = Tool.prelayer ?? new prelayer_class(0, 0);
		Tool.filter_value = before;
		Tool.calc_filter_value(f, 10, 10);
		return Tool.filter_value;
	}

	static filter_class Always(float value, condition_output_enum output = condition_output_enum.add, bool combine = false)
	{
		return new filter_class { type = condition_type_enum.Always, curve_position = value, output = output, combine = combine };
	}

	[Fact]
	public void TheMathDeviceGivesASineOrACosine()
	{
		filter_class f = new filter_class { device = filter_devices_enum.Math };
		Assert.Equal(Mathf.Sin(0.5f), Value(f), 4);
		f.type2 = device2_type_enum.Cos;
		Assert.Equal(Mathf.Cos(0.5f), Value(f), 4);
	}

	[Fact]
	public void CombinedFiltersPassWhatTheyAddToTheNextFilter()
	{
		// 0.5, then 0.2 combined: the next filter's 0.1 gets the 0.2 added
		Value(Always(0.5f));
		Tool.calc_filter_value(Always(0.2f, combine: true), 10, 10);
		Tool.calc_filter_value(Always(0.1f), 10, 10);
		Assert.Equal(1f, Tool.filter_value, 4);
		// two combined filters first: both are passed on
		Value(Always(0.2f, combine: true));
		Tool.calc_filter_value(Always(0.3f, combine: true), 10, 10);
		Tool.calc_filter_value(Always(0.1f), 10, 10);
		Assert.Equal(1.1f, Tool.filter_value, 4);
	}

	[Fact]
	public void MaxKeepsTheLargerValueOnATreeLayerAndDifferenceSubtractsASplatmapImage()
	{
		Tool.current_layer = new layer_class { output = layer_output_enum.tree };
		Assert.Equal(0.6f, Value(Always(0.6f, condition_output_enum.max), 0.3f), 4);
		Tool.calc_filter_value(Always(0.4f, condition_output_enum.max), 10, 10);
		Assert.Equal(0.6f, Tool.filter_value, 4);

		Tool.current_layer = new layer_class { output = layer_output_enum.splat };
		Tool.current_layer.splat_output.splat.AddRange(new[] { 1, 0 });
		Tool.preterrain = new terrain_class { splat = new[] { 0.5f, 0.5f }, splat_calc = new float[2] };
		filter_class f = new filter_class { type = condition_type_enum.Image, output = condition_output_enum.difference };
		f.preimage.image[0] = new Texture2D(4, 4);
		f.preimage.image[0].SetPixels(Enumerable.Repeat(new Color(0.2f, 0.6f, 0), 16).ToArray());
		f.preimage.splatmap = f.preimage.edge_blur = true;
		Value(f);
		Assert.Equal(new[] { 0.1f, 0.3f }, Tool.preterrain.splat.Select(v => Mathf.Round(v * 1000) / 1000));
	}

	[Fact]
	public void AnInvertedOneColourRangeLeavesThatColourOut()
	{
		filter_class f = new filter_class { type = condition_type_enum.Image };
		f.preimage.image[0] = new Texture2D(2, 2);
		f.preimage.image[0].SetPixel(1, 0, new Color(0.8f, 0.8f, 0.8f));
		f.preimage.conversion_step = new Vector2(10, 10);
		f.preimage.precolor_range.color_range.Add(new color_range_class { one_color = true, invert = true, output = 1, color_start = new Color(0.8f, 0.8f, 0.8f) });
		Tool.layer_x = 10;
		Assert.Equal(0, Value(f));
		Tool.layer_x = 0;
		Assert.Equal(1, Value(f));
	}

	[Fact]
	public void ARawFileShorterThanItsResolutionStopsGeneration()
	{
		filter_class f = new filter_class { type = condition_type_enum.RawHeightmap };
		f.raw.file_index.Add(0);
		Tool.raw_files.Add(new raw_file_class { resolution = new Vector2(2, 2), bytes = new byte[5] });
		Tool.preterrain = new terrain_class();
		Tool.generate = true;
		Value(f);
		Assert.False(Tool.generate);
	}

	[Fact]
	public void ARandomImageCanBeTheLastOfTheList()
	{
		filter_class f = new filter_class { type = condition_type_enum.Image };
		f.preimage.image_list_mode = list_condition_enum.Random;
		f.preimage.image.AddRange(new Texture2D[2]);
		subfilter_class s = new subfilter_class { type = condition_type_enum.Image };
		s.preimage.image_list_mode = list_condition_enum.Random;
		s.preimage.image.AddRange(new Texture2D[2]);
		Tool.subfilter.Add(s);
		f.presubfilter.subfilter_index.Add(Tool.subfilter.Count - 1);
		bool[] last = new bool[2];
		for (int i = 0; i < 50; i++)
		{
			Tool.select_image_filter(f);
			Tool.select_image_subfilter(f);
			last[0] |= f.preimage.image_number == 2;
			last[1] |= s.preimage.image_number == 2;
		}
		Assert.Equal(new[] { true, true }, last);
	}
}
