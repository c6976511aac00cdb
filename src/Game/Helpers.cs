/*
 * Lets static code run coroutines and delayed callbacks through one hidden CoroutineStarter
 * object. That object is created on the first Invoke or StartCoroutine call, stored in the static
 * coroutineStarter field and kept across scene loads. The rest are stateless utilities: an array
 * fill that doubles the filled region on each pass, delimiter-based conversion between
 * dictionaries and strings, a typed dictionary lookup, and picking a culture from the device
 * language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// An empty component whose only job is to give Helpers an object it can call StartCoroutine
    /// on.
    /// </summary>
    public class CoroutineStarter : MonoBehaviour
    {
    }

    public static class Helpers
    {
        public delegate void InvokeDelegate();

        /// <summary>
        /// Unity's overloaded == makes this test as null once its GameObject is destroyed, so the
        /// next call creates a new host.
        /// </summary>
        private static CoroutineStarter coroutineStarter;
        
        public static void Invoke(InvokeDelegate invokeDelegate, float time)
        {
            if (coroutineStarter == null)
            {
                var obj = new GameObject("coroutine_helper");
                coroutineStarter = obj.AddComponent<CoroutineStarter>();
                // Keeps the host, and any coroutines it is running, alive through scene changes.
                UnityEngine.Object.DontDestroyOnLoad(obj);
            }

            coroutineStarter.StartCoroutine(InvokeCoroutine(invokeDelegate, time));
        }

        public static void StartCoroutine(IEnumerator routine)
        {
            if (coroutineStarter == null)
            {
                var obj = new GameObject("coroutine_helper");
                coroutineStarter = obj.AddComponent<CoroutineStarter>();
                UnityEngine.Object.DontDestroyOnLoad(obj);
            }

            coroutineStarter.StartCoroutine(routine);
        }

        /// <summary>
        /// In-plase array filling in O(log N) time
        /// </summary>
        /// <param name="arrayToFill">Target array to fill</param>
        /// <param name="fillValue">repeating value that fells an array</param>
        /// <typeparam name="T">type of the array and the value</typeparam>
        public static void ArrayFill<T>(T[] arrayToFill, T fillValue) {
            // The value is wrapped in a one-element array so the doubling overload does the work;
            // a target of length 0 or 1 therefore throws.
            ArrayFill(arrayToFill, new []{fillValue});
        }
 
        /// <summary>
        /// In-plase array filling in O(log N) time
        /// </summary>
        /// <param name="arrayToFill">Target array to fill</param>
        /// <param name="fillValue">repeating value that fells an array</param>
        /// <typeparam name="T">type of the array and the value</typeparam>
        public static void ArrayFill<T>(T[] arrayToFill, T[] fillValue) 
        {
            // The pattern must be strictly shorter than the target, so a pattern of equal length
            // throws instead of being copied.
            if(fillValue.Length >= arrayToFill.Length) {
                throw new ArgumentException("fillValue array length must be smaller than length of arrayToFill");
            }
    
            // Seeds the start of the array with one copy of the pattern; each later pass copies
            // from this prefix.
            Array.Copy(fillValue, arrayToFill, fillValue.Length);
 
            int arrayToFillHalfLength = arrayToFill.Length/2;
    
            // Each pass copies the filled prefix [0, i) onto [i, 2i), so the number of copies
            // grows with log N. Because i is always a multiple of the pattern length, the pattern
            // keeps repeating. Example with length 10 and a single value: copies of 1, 2 and 4
            // elements, then 2 more at i=8.
            for(int i = fillValue.Length; i < arrayToFill.Length; i *= 2){
                int copyLength = i;
                // For i at or below Length/2, 2i still fits in the array. Past that point only the
                // remaining tail is copied; for example, Length 11 gives a last copy of 1 element
                // at i=10.
                if(i > arrayToFillHalfLength){
                    copyLength = arrayToFill.Length - i;
                }     
    
                Array.Copy(arrayToFill, 0, arrayToFill, i, copyLength);
            }
        }
        
        private static IEnumerator InvokeCoroutine(InvokeDelegate invokeDelegate, float time)
        {
            // WaitForSeconds uses scaled time, so Time.timeScale stretches the delay, and a
            // timeScale of 0 holds the callback back.
            yield return new WaitForSeconds(time);
            invokeDelegate();
        }
        
        /// <param name="s"> String to parse </param>
        /// <param name="delimeterItems"> char between diffenent key-values </param>
        /// <param name="keyValueDelimeter"> char between key and value </param>
        public static Dictionary<T1, T2> ParseStringAsDictionary<T1, T2>(
            string s,
            char delimeterItems,
            char keyValueDelimeter,
            Func<string, T1> keyParserFunction,
            Func<string, T2> valueParserFunction
        )
        {
            Dictionary<T1, T2> dict = new Dictionary<T1, T2>();
            // An empty string gives an empty dictionary. A null string throws, because this check
            // is outside the try.
            if (s.Length == 0)
            {
                return dict;
            }
 
            try
            {
                // Example: "a:1;b:2" with ';' and ':' gives the pairs a→1 and b→2. Any text after
                // a second key-value delimiter in an item is ignored.
                string[] items = s.Split(delimeterItems);
                foreach (string item in items)
                {
                    // An item with no key-value delimiter, such as the empty item left by a
                    // trailing item delimiter, has only one part. Reading keyValue[1] then throws,
                    // as does a duplicate key in Add.
                    string[] keyValue = item.Split(keyValueDelimeter);
                    string keyStr = keyValue[0], valueStr = keyValue[1];
                    dict.Add(keyParserFunction(keyStr), valueParserFunction(valueStr));
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. The caller gets the pairs parsed before the failure,
                // with no sign that parsing stopped early.
                Debug.LogError(e);
                return dict;
            }
            
            return dict;
        }
 
        public static string ConvertDictionaryToString<T1, T2>(Dictionary<T1, T2> dict, char delimeterItems, char keyValueDelimeter)
        {
            StringBuilder res = new StringBuilder();
            // Keys and values are written with ToString in the dictionary's enumeration order. The
            // output parses back only if that text contains neither delimiter.
            foreach (var keyValue in dict)
            {
                res.Append(keyValue.Key);
                res.Append(keyValueDelimeter);
                res.Append(keyValue.Value);
                res.Append(delimeterItems);
            }
            
            // Removes the item delimiter left after the last pair; an empty dictionary gives "".
            if (res.Length > 0)
            {
                res.Remove(res.Length - 1, 1);
            }
            return res.ToString();
        }
        
        //Try to access object in an Dictionary as if its actual type (downcasting)
        //Example: dict.TryGetTypedValue("MyUIntUnknownType", out uint theUint);
        public static bool TryGetTypedValue<TKey, TValue, TActual>(this IDictionary<TKey, TValue> data, TKey key, out TActual value)
            where TActual : TValue
        {
            
            if (data.TryGetValue(key, out var rawValue))
            {
                // A stored value that is not a TActual throws InvalidCastException here, rather
                // than returning false.
                value = (TActual) rawValue;
                return true;
            }

            // A missing key returns false, with value set to default(TActual).
            value = default;
            return false;
        }
        
        public static CultureInfo GetCurrentCultureInfo()
        {
            SystemLanguage currentLanguage = Application.systemLanguage;
            Debug.Log($"system language {currentLanguage}");
            // Compares the SystemLanguage enum name with each culture's English name. A language
            // whose name matches none falls back to the current culture.
            CultureInfo culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => x.EnglishName.Equals(currentLanguage.ToString()));
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            else
            {
                // The match is usually a neutral culture, so it is turned into a specific culture
                // from its two-letter code, for use in number and date formatting.
                culture = CultureInfo.CreateSpecificCulture(culture.TwoLetterISOLanguageName);
            }

            Debug.Log($"culture {culture.ThreeLetterISOLanguageName}");
            return culture;
        }
    }
}
