/*
 * Copies the public instance properties that LiquidVolume itself declares to and from a LitJson
 * JsonData object, using reflection. GetLiquidInfoToJson reads each property and keeps it only
 * when JsonHelper's conversion yields a non-empty result. SetLiquidInfofromJson walks the object's
 * keys, looks each one up as a property by name, and writes it according to the stored JSON type.
 */
using System;
using UnityEngine;
using LiquidVolumeFX;
using LitJson;
using System.Reflection;
using NDVLab.LabFramework;

namespace VLabGeneralAbility {
    public class LiquidVolumeHelper {
        public static JsonData GetLiquidInfoToJson(LiquidVolume liq) {
            JsonData data = new JsonData();
            Type t = typeof(LiquidVolume);
            // DeclaredOnly leaves out inherited properties, so only members declared on
            // LiquidVolume itself are exported.
            var properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            for (int i = 0; i < properties.Length; i++) {
                object value = properties[i].GetValue(liq, null);
                JsonData temp = JsonHelper.ToJsonByClass(value);
                // Properties whose conversion comes back empty get no key in the result.
                if (!temp.IsEmpty()) {
                    data[properties[i].Name] = temp;
                }
            }
            return data;
        }

        public static void SetLiquidInfofromJson(LiquidVolume liq, JsonData data) {
            Type t = typeof(LiquidVolume);
            foreach (string key in data.Inst_object.Keys) {
                PropertyInfo info = t.GetProperty(key);
                // Read-only properties are passed over without any log.
                if (info.CanWrite) {
                    if (data.Inst_object[key].IsInt) {
                        info.SetValue(liq, data.Inst_object[key].AsInt, null);
                    } else if (data.Inst_object[key].IsDouble) {
                        // A JSON double is narrowed with AsFloat before it is assigned.
                        info.SetValue(liq, data.Inst_object[key].AsFloat, null);
                    } else if (data.Inst_object[key].IsBoolean) {
                        info.SetValue(liq, data.Inst_object[key].AsBool, null);
                    } else if (data.Inst_object[key].IsObject) {
                        // Nested JSON objects are rebuilt by JsonHelper as the property's declared
                        // type.
                        object obj = JsonHelper.ToInstanDataByInfo(data.Inst_object[key], info.PropertyType);
                        info.SetValue(liq, obj, null);
                    } else {
                        // Any value that is not an int, double, boolean or object ends here and is
                        // logged with its key and JSON type rather than assigned.
                        Debug.LogError(key + "  " + data.Inst_object[key] + " " + data.Inst_object[key].GetJsonType());
                    }
                }
            }
        }

    }
}
