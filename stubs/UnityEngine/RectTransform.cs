// Stand-in for UnityEngine.RectTransform: a Transform that also keeps its anchors, pivot and size, and gives its
// rect. Adding one to an object puts it in the place of the object's plain Transform, as in Unity.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }

        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        /// <summary>Its rectangle in its own space, around the pivot: sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect
        {
            get
            {
                Rect outer = parent is RectTransform p ? p.rect : default;
                float width = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * outer.width;
                float height = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * outer.height;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        /// <summary>The pivot's place from the anchors: with centred anchors and pivots, the local x and y.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    /// <summary>Components of these types are added first when one of this type is added.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public System.Type m_Type0;
        public System.Type m_Type1;
        public System.Type m_Type2;

        public RequireComponent(System.Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2, System.Type requiredComponent3)
            : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}
