using UnityEngine;

namespace VLabGeneralAbility.LitComp
{
    /// <summary>
    /// Single-colour light, or white light: it traces its beam as LaserLit does, SingleColorDrawer draws
    /// each ray, and a light spot stands where each ray ends, which shows on "Screen" objects. The spots
    /// sit beside the light, in a holder under its parent, since the drawer wants only rays among its
    /// children.
    /// </summary>
    public class SingleColorLit : BaseLit
    {
        /// <summary>The rays' texture; the drawer uses "Textures/Arrow&amp;Line/LitTex" when empty.</summary>
        public string litTexPath;

        private Color litColor;
        private readonly ProjectorManager spots = new ProjectorManager();
        private int spotCount;
        private Transform spotHolder;

        public Color LitColor { get { return litColor; } }

        /// <summary>White (LitColorType.WHITE) makes white light; any other colour type single-colour light.</summary>
        public bool Init(Color _color, LitUtils.LitColorType _colorType = LitUtils.LitColorType.RED, string _detectLayer = "", bool _internalUpdate = true)
        {
            litColor = _color;
            BaseDrawerManager.LitType type = _colorType == LitUtils.LitColorType.WHITE ? BaseDrawerManager.LitType.WHITE_LIT : BaseDrawerManager.LitType.SINGLE_LIT;
            if (!base.Init(type, _colorType, _detectLayer, _internalUpdate))
                return false;
            litEngine.AddPointAction(OnAddPoint);
            return true;
        }

        public override void SetOnOff(bool _b)
        {
            base.SetOnOff(_b);
            if (!_b)
                HideSpots();
        }

        /// <summary>Spots of the last trace go; the new trace puts up its own.</summary>
        public override void LitDetectMethod()
        {
            if (b_OnOff && !b_Pause)
                HideSpots();
            base.LitDetectMethod();
        }

        protected override void OnAddPoint(int _lineId, LitEngine.LineInfo _info)
        {
            base.OnAddPoint(_lineId, _info);
            if (_info.m_LinePoints.Count < 2)
                return;
            if (spotHolder == null)
            {
                spotHolder = new GameObject(name + "Spots") { layer = gameObject.layer }.transform;
                spotHolder.SetParent(transform.parent, false);
            }
            for (; spotCount <= _lineId; spotCount++)
                spots.CreateProjector(spotHolder, litColor);
            spots.SetProjectorPosition(_lineId, _info);
            spots.SetProjectorState(_lineId, true);
        }

        private void HideSpots()
        {
            for (int i = 0; i < spotCount; i++)
                spots.SetProjectorState(i, false);
        }
    }
}
