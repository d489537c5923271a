/*
 * Loads a guide-point prefab, places a copy under a given parent, and attaches this component so
 * callers can show, hide or destroy that copy.
 */
using UnityEngine;
using VLabFramework;
using VLabFramework.Vml;

namespace VLabGeneralAbility
{
    public class GuideComponent : MonoBehaviour
    {
        public static GuideComponent Create(Transform parent)
        {
            string prefabPath = "ElementResource/GenernalResource/Prefabs/JointPointEffect";
            GameObject interactionPointObj = ResourceHelper.Load<GameObject>(prefabPath);
            // Returns null when the prefab fails to load, so callers must check the result.
            if (!interactionPointObj)
                return null;

            GameObject obj = Instantiate(interactionPointObj);
            obj.transform.parent = parent;
            // Assigning the parent keeps the world scale, so the prefab's own scale is set again
            // here as the local scale.
            obj.transform.localScale = interactionPointObj.transform.localScale;
            return obj.AddComponent<GuideComponent>();
        }

        public static void Destroy(GuideComponent point)
        {
            Destroy(point.gameObject);
        }

        public void Enable(bool flag)
        {
            gameObject.SetActive(flag);
        }
    }
}
