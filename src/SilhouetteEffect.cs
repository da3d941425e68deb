/*
 * Sets up materials for the two silhouette shaders, one with a background color and one without.
 * Each helper either fills in the material it is given or creates one from the matching shader,
 * then returns it.
 */
using UnityEngine;

public class SilhouetteEffect
{
    private static string _shaderNameSilhouetteWithBmg = "Silhouette/WithBg";
    private static string _shaderNameSilhouetteWithOutBmg = "Silhouette/WithOutBg";
    private static string _shaderParamTargetColor = "_TargetColor";
    private static string _shaderParamBmgColor = "_BmgColor";
    private static string _shaderParamAlphaPercentBmg = "_AlphaPercentBmg";

    /// <summary>
    /// Shader.Find runs on every access; nothing is cached.
    /// </summary>
    public static Shader ShaderSilhouetteWithBmg
    {
        get
        {
            return Shader.Find(_shaderNameSilhouetteWithBmg);
        }
    }

    public static Shader ShaderSilhouetteWithOutBmg
    {
        get
        {
            return Shader.Find(_shaderNameSilhouetteWithOutBmg);
        }
    }

    /// <summary>
    /// A material passed in is changed in place and returned, so every renderer sharing it changes
    /// too.
    /// </summary>
    public static Material MaterialSettingForSilhouetteEffectWithOutBmg(Material mat, Color colorTarget)
    {
        if (null == mat)
        {
            mat = new Material(ShaderSilhouetteWithOutBmg);
        }

        mat.SetColor(_shaderParamTargetColor, colorTarget);

        return mat;
    }

    /// <summary>
    /// alphaPercentBmg defaults to 0.95 and is written with both colors, so every call resets all
    /// three properties.
    /// </summary>
    public static Material MaterialSettingForSilhouetteEffectWithBmg(Material mat, Color colorTarget, Color colorBmg, float alphaPercentBmg = 0.95f)
    {
        if (null == mat)
        {
            mat = new Material(ShaderSilhouetteWithBmg);
        }

        mat.SetColor(_shaderParamTargetColor, colorTarget);
        mat.SetColor(_shaderParamBmgColor, colorBmg);
        mat.SetFloat(_shaderParamAlphaPercentBmg, alphaPercentBmg);

        return mat;
    }
}
