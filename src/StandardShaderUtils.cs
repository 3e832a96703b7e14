/*
 * Switches a Standard-shader material between its rendering modes: blend factors, depth write,
 * keywords and render queue as each mode needs.
 */
using UnityEngine;

public static class StandardShaderUtils {
  public enum BlendMode {
    Opaque,
    Cutout,
    Fade,
    Transparent
  }

  // Blend factor values of the engine's blend mode list.
  const int Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10;

  public static void ChangeRenderMode(Material material, BlendMode blendMode) {
    bool opaque = blendMode == BlendMode.Opaque || blendMode == BlendMode.Cutout;
    material.SetInt("_SrcBlend", blendMode == BlendMode.Fade ? SrcAlpha : One);
    material.SetInt("_DstBlend", opaque ? Zero : OneMinusSrcAlpha);
    material.SetInt("_ZWrite", opaque ? 1 : 0);
    SetKeyword(material, "_ALPHATEST_ON", blendMode == BlendMode.Cutout);
    SetKeyword(material, "_ALPHABLEND_ON", blendMode == BlendMode.Fade);
    SetKeyword(material, "_ALPHAPREMULTIPLY_ON", blendMode == BlendMode.Transparent);
    material.renderQueue = blendMode == BlendMode.Opaque ? -1 : blendMode == BlendMode.Cutout ? 2450 : 3000;
  }

  static void SetKeyword(Material material, string keyword, bool on) {
    if (on) {
      material.EnableKeyword(keyword);
    } else {
      material.DisableKeyword(keyword);
    }
  }
}
