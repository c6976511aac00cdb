/*
 * Converts dictionaries to and from a delimited text form, and reduces a Vector3 to its x and y.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

namespace Game.Utils
{
    public static class Extensions
    {
        public static string ToSingleString<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, char itemsSeparator, char keyValueSeparator)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                // A separator is written before every pair, so the text starts with one. For
                // example, {1:5, 2:7} with ',' and ':' gives ",1:5,2:7". The pairs come out in the
                // dictionary's enumeration order.
                builder.Append(itemsSeparator).Append(pair.Key).Append(keyValueSeparator).Append(pair.Value);
            }
            return builder.ToString();
        }

        public static void ParseIntStringAndFill(this Dictionary<int, int> dictionary, string inputString, char itemsSeparator, char keyValueSeparator)
        {
            string[] items = inputString.Split(itemsSeparator);
            for (int i = 0; i < items.Length; i++)
            {
                // Empty items are skipped. This covers the empty first item that comes from the
                // leading separator in ToSingleString output.
                if (items[i].Length == 0)
                {
                    continue;
                }

                string[] keyValue = items[i].Split(keyValueSeparator);
                if (keyValue.Length >= 2)
                {
                    // Only the first two fields are used. For example, "3:4:9" adds key 3 with
                    // value 4 and logs a warning.
                    if (keyValue.Length > 2)
                    {
                        Debug.LogWarning("more than 2 items in string " + items[i]);
                    }

                    int key;
                    int value;
                    bool keyConverted = int.TryParse(keyValue[0], out key);
                    bool valueConverted = int.TryParse(keyValue[1], out value);

                    if (valueConverted && keyConverted)
                    {
                        // Dictionary.Add throws if the key is already present. Duplicate keys in
                        // the input, or keys that are already in the dictionary, stop the parse at
                        // that item.
                        dictionary.Add(key, value);
                    }
                    else
                    {
                        Debug.LogError("cannot parse strings " + keyValue[0] + " " + keyValue[1]);
                    }
                                        
                }
                else
                {
                    Debug.LogError("cannot split string " + items[i]);
                }
            }
        }

        public static Vector2 ToVector2(this Vector3 vec)
        {
            return new Vector2(vec.x, vec.y);
        }
    }
}
