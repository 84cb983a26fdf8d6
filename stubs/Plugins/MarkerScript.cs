/*
 * Stand-in for the road asset's marker: the surface settings that a marker's surface object reads.
 */
using UnityEngine;

public class MarkerScript : MonoBehaviour
{
	public enum SurfaceMaterialType { WithoutTransparency, WithTransparency }

	[System.Serializable]
	public class SurfaceSettings
	{
		public SurfaceMaterialType materialType;
		public float surfaceOpacity = 1f;
	}

	public SurfaceSettings objectScript = new SurfaceSettings();
}
