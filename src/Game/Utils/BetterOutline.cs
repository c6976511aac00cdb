/*
 * Draws an outline from eight copies of the mesh in effectColor: four diagonal, two vertical and
 * two horizontal offsets by effectDistance. The original mesh is drawn after them, on top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Utils
{
    public class BetterOutline : Outline
    {
        /// <summary>
        /// A single static list shared by all instances, reused on each rebuild to avoid
        /// allocations.
        /// </summary>
        static List<UIVertex> sharedList = new List<UIVertex>();
 
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
     
            sharedList.Clear();
            vh.GetUIVertexStream(sharedList);
             
            // Reserves room ahead of time. The finished list holds nine times the original vertex
            // count, and ApplyShadowZeroAlloc grows the list further as needed.
            int neededCpacity = sharedList.Count * 5;
            if (sharedList.Capacity < neededCpacity)
                sharedList.Capacity = neededCpacity;
             
            int start = 0;
            int end = sharedList.Count;
            // Each call offsets and recolors the vertices from start to the end of the list, then
            // appends an unchanged copy of them. The next pass works on that copy, so the original
            // geometry ends up last.
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, effectDistance.y);
             
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, -effectDistance.y);
     
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, effectDistance.y);
     
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, -effectDistance.y);
             
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, 0, -effectDistance.y);
             
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, 0, effectDistance.y);
     
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, 0);
     
            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, 0);
     
            // Replaces the mesh with the combined list, so the offset copies are drawn before the
            // original text.
            vh.Clear();
            vh.AddUIVertexTriangleStream(sharedList);
        }
    }
    
}
