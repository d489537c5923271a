// Stand-in for UnityEngine.UI.IMeshModifier and BaseMeshEffect: components that change the mesh of the
// Graphic on their object while it is rebuilt.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper vh);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        Graphic m_Graphic;

        protected Graphic graphic => m_Graphic ? m_Graphic : (m_Graphic = GetComponent<Graphic>());

        /// <summary>Asks the graphic to rebuild, so that the effect applies.</summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic)
            {
                graphic.SetAllDirty();
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
