/*
 * Builds a width-by-height superellipse mask, marking true each cell where |x/a|^n + |y/b|^m >= 1,
 * i.e. outside the rounded rectangle, then copies it row by row into the flat array.
 */
using System;
using UnityEngine;

namespace Game.Base {
    public static class ScreenAreaSelection {

        public static void CreateRoundedRect(float width, float height, bool[] areaArray) {
            float a = width / 2f;
            float b = height / 2f;

            // The exponents grow with size, are clamped to 12..24 and truncated: width 108 gives
            // 12 and width 216 gives 24.
            float affiliation90xFor96px = width * 12f / 108f;
            float affiliation90yFor96py = height * 12f / 86f;
            affiliation90xFor96px = (int) Mathf.Clamp(affiliation90xFor96px, 12f, 24f);
            affiliation90yFor96py = (int) Mathf.Clamp(affiliation90yFor96py, 12f, 24f);

            
            bool[,] tempArray = new bool[(int)height, (int)width];
            for (float i = -b; i < b; ++i) {
                for (float j = -a; j < a; ++j) {
                    bool selected = Mathf.Abs(Mathf.Pow(j / a, affiliation90xFor96px))
                                    + Mathf.Abs(Mathf.Pow(i / b, affiliation90yFor96py)) >= 1;
                    tempArray[(int) (i + b), (int) (j + a)] = selected;
                    // Jumps from the left part straight to the mirrored point, so the central
                    // cells are skipped and keep their default false (inside).
                    if ((j < 0) && (j >= -a * 0.8f)) {
                        j = -j;
                    }
                }
                if ((i < 0) && (i >= -b * 0.8f)) {
                    i = -i;
                }
            }
            Buffer.BlockCopy(tempArray, 0, areaArray, 0, areaArray.Length);
        }
    }
}
