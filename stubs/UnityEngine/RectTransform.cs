// Stand-in for UnityEngine.RectTransform: a Transform that also keeps its anchors and size. Adding one to an
// object puts it in the place of the object's plain Transform, as in Unity. Its rectangle is its size about a
// centred pivot, and its anchored position is its local position (anchors at the parent's origin).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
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
