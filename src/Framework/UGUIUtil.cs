using UnityEngine;

namespace NDVLab.LabFramework
{
    /// <summary>The colour properties of the lab's shaders, by their names.</summary>
    public enum NamedValueColor
    {
        _Color,
        _SpecColor,
        _EmissionColor,
        _ReflectColor,
        _TintColor,
    }

    public static class UGUIUtil
    {
        /// <summary>Sets the colour property on every material of the object's renderers and of its children's.</summary>
        public static void ChangeColor(GameObject go, Color color, NamedValueColor property)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetColor(property.ToString(), color);
                }
            }
        }

        /// <summary>Sets the colour property on the material at that index of each of the object's renderers that has one.</summary>
        public static void ChangeColor(GameObject go, int matIndex, Color color, NamedValueColor property)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
            {
                Material[] materials = renderer.materials;
                if (matIndex >= 0 && matIndex < materials.Length)
                {
                    materials[matIndex].SetColor(property.ToString(), color);
                }
            }
        }
    }
}

namespace NDVLab
{
    public static class U3DUtil
    {
        /// <summary>Logs an error of the application.</summary>
        public static void LogAppError(string message)
        {
            Debug.LogError(message);
        }
    }
}
