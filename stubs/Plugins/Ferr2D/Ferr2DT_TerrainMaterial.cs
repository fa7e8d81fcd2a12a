// Stand-in for the Ferr2D Terrain Tool: the terrain material asset that the game's material extends.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject { }
