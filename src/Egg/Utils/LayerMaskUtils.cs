/*
 * Builds and tests layer bitmasks where bit n stands for layer n: layers 0 and 8 give 1 | 256 =
 * 257, and CreateEverythingBut inverts that to every other bit.
 */
using UnityEngine;

namespace Egg.Utils {
  public class LayerMaskUtils {

    /// <summary>
    /// Computed from the layer names when the class is first used.
    /// </summary>
    public static LayerMask defaultMask = 1 << LayerMask.NameToLayer("Default");
    public static LayerMask uiMask = 1 << LayerMask.NameToLayer("UI");

    public static int CreateOnlyIncluding(params int[] layers) {
      return CreateMask(layers);
    }

    public static int CreateEverythingBut(params int[] layers) {
      return ~CreateMask(layers);
    }

    public static bool Contains(LayerMask layerMask, int layer) {
      return (layerMask & (1 << layer)) != 0;
    }


    private static int CreateMask(params int[] layers)
    {
      int mask = 0;
      foreach (int layer in layers) {
        mask |= 1 << layer;
      }

      return mask;
    }

  }
}
