// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and Image. A graphic rebuilds its mesh at once when
// made dirty (Unity waits for the canvas update): OnPopulateMesh, then the enabled IMeshModifier components
// of its object, then the mesh goes to the CanvasRenderer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        RectTransform m_RectTransform;
        CanvasRenderer m_CanvasRenderer;
        Mesh m_Mesh;
        VertexHelper m_VertexHelper;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => m_RectTransform ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>());

        public CanvasRenderer canvasRenderer => m_CanvasRenderer ? m_CanvasRenderer : (m_CanvasRenderer = GetComponent<CanvasRenderer>());

        /// <summary>Rebuilds the mesh now, if the graphic has woken and is active and enabled; otherwise OnEnable will.</summary>
        public virtual void SetAllDirty()
        {
            if (!CanRebuild())
            {
                return;
            }
            m_VertexHelper ??= new VertexHelper();
            m_Mesh ??= new Mesh();
            OnPopulateMesh(m_VertexHelper);
            foreach (IMeshModifier modifier in GetComponents<IMeshModifier>())
            {
                if (!(modifier is MonoBehaviour mb) || mb.m_Awoken && mb.isActiveAndEnabled)
                {
                    modifier.ModifyMesh(m_VertexHelper);
                }
            }
            m_VertexHelper.FillMesh(m_Mesh);
            canvasRenderer.SetMesh(m_Mesh);
        }

        /// <summary>One quad, 1 x 1 local units, centred on the object's origin (the stand-in's RectTransform has no rect).</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            vh.AddVert(new UIVertex { position = new Vector3(-0.5f, -0.5f, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(-0.5f, 0.5f, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(0.5f, 0.5f, 0f) });
            vh.AddVert(new UIVertex { position = new Vector3(0.5f, -0.5f, 0f) });
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        /// <summary>Rebuilds wait for Awake (a text set on a prefab object is built when it wakes).</summary>
        internal bool CanRebuild() => this && m_Awoken && isActiveAndEnabled;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>An image of a sprite; a filled one shows the part fillAmount of it, clockwise or not.</summary>
    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [SerializeField] float m_FillAmount = 1f;

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
    }
}
