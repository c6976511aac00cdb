/*
 * Pairs each material with an unlit copy that uses the same main texture and a fixed blend colour.
 * The pairs are cached by instance ID. Both public getters use one lookup, and each pair is stored
 * in both directions. Passing either member of a pair returns the other one. Clear empties the
 * cache.
 */
using Game.Base;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class RuntimeMaterials
    {
        static Dictionary<int, Material> materials = new Dictionary<int, Material>();
        static readonly Color32 nightMixColor = new Color32(0, 59, 129, 140);

        public static Material GetNightMaterial(Material originalMaterial)
        {
            return GetMaterial(originalMaterial);
        }

        public static Material GetRegularMaterial(Material nightMaterial)
        {
            return GetMaterial(nightMaterial);
        }

        private static Material GetMaterial(Material originalMaterial)
        {
            if (originalMaterial == null)
            {
                return null;
            }

            // A material that is not in the cache yet gets a new partner. Both directions are
            // added together, so a later lookup with either material finds the pair.
            if (!materials.ContainsKey(originalMaterial.GetInstanceID()))
            {
                var originalTexture = originalMaterial.mainTexture;
				var newMaterial = new Material( Shader.Find( "Custom/UnlitColorBlendModeSingleColor" ) );
                newMaterial.mainTexture = originalTexture;
                newMaterial.SetColor("_BColor", nightMixColor);
                materials.Add(originalMaterial.GetInstanceID(), newMaterial);
                materials.Add(newMaterial.GetInstanceID(), originalMaterial);
            }

            return materials[originalMaterial.GetInstanceID()];
        }


        public static void Clear()
        {
            materials.Clear();
        }


    }
}
