/*
 * Declares a component that has no fields or behavior.
 */
using UnityEngine;

public class SFMobileMaterialsShaderReplacer : MonoBehaviour
{
   
}
