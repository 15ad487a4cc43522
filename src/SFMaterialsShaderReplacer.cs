/*
 * Declares a component holding mobile and PC shader lists, excepted materials, and static fields
 * for a shared instance, a material list, the build type (Mobile by default) and a layer index.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFMaterialsShaderReplacer : MonoBehaviour
{
    public enum BuiltType
    {
        Mobile,
        PC
    }

    private const string ShadersPrefab = "MaterialShaders.prefab";
    private const string GooGamePrefab = "GooGame.prefab";
    private const string NoBlurEffectsLayer = "NoBlurEffects";

    private static SFMaterialsShaderReplacer _replacer;
    private static List<Material> _materials = new List<Material>();

    private static BuiltType _builtType = BuiltType.Mobile;

    public Shader[] MobileShaders;
    public Shader[] PCShaders;
    
    public Material[] Exceptions;

    private static int _noBlurEffectsLayer;
}
