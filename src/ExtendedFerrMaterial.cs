/*
 * Extends the Ferr2D terrain material with extra switches and four collider offsets, which start
 * at zero and are tied to colliderOffsett for display.
 */
using UnityEngine;
using Utils;

public class ExtendedFerrMaterial : Ferr2DT_TerrainMaterial
{
	[Header("Extensions")]
	public bool smothEdge = false;
	public bool generateTangents = false;
	public bool splitCorners = false;
	public bool colliderOffsett = false;
	public bool randomByWorldCoordinates = true;
	[ShowIf("colliderOffsett")]
	public float[] offsets = new float[4];
}
