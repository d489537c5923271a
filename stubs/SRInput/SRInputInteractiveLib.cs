// Stand-in for the lab maker's SR input library, its interactive part (SRInputInteractiveLib): the kinds of
// input a lab part takes (turning, clicking, pointing at, sliding, moving), their settings and the data
// that reaches a part's callbacks. The performances that do the work are in SRInputPerformanceLib.
using System;
using UnityEngine;
using SRInputEventSystemLib;

namespace SRInputInteractiveLib
{
    /// <summary>The axis a part turns about: its own forward (z), up (y) or right (x), or none of its own.</summary>
    public enum RotateType : int
    {
        SelfForward = 0,
        SelfUp = 1,
        SelfRight = 2,
        WroldAxis = 3,
    }

    /// <summary>How a turn follows a VR pointer; the rotate performance keeps it, and turns by the drag in either.</summary>
    public enum RotateMode
    {
        World,
        Limit,
    }

    /// <summary>The local axis a part slides along.</summary>
    public enum SliderType
    {
        x,
        y,
        z,
    }

    /// <summary>One input event as a part's callback receives it.</summary>
    public class SRInteractiveData
    {
        /// <summary>"BeginRotate", "Rotate", "EndRotate", "SliderBegin", "SliderUpdate", "SliderEnd", "Click" or "PointEnter".</summary>
        public string m_strType;
        public string m_strPath;
        public Vector3 m_v3EulerAngles;
        /// <summary>What this event moved the part by: local Euler degrees for a turn, a local shift for a slide.</summary>
        public Vector3 m_v3Offset;
        /// <summary>Where the part stands in its range, 0..1.</summary>
        public float m_fProcess;
        /// <summary>Whether the user holds the part.</summary>
        public bool m_bFocus;
        /// <summary>Whether the pointer came onto the part (true) or left it (false).</summary>
        public bool m_bEnter;
        public GameObject m_goInteractiveObj;
    }

    public interface ISRRotateComponent
    {
        void SetRotateAxies(RotateType type);
        void SetAngleRange(RotateType type, float min, float max);
        void SetCallBack(string key, Action<SRInteractiveData> callback);
        void SetRotateMode(RotateMode mode);
        void SetEnableCtrl(bool enable);
        void SetRotateOffset(float angle);
    }

    public interface ISRClickComponent
    {
        void SetCallBack(string key, Action<SRInteractiveData> callback);
        void SetEnableCtrl(bool enable);
    }

    public interface ISRPointEnterComponent
    {
        void SetEventTriggerType(int type);
        void SetCallBack(string key, Action<SRInteractiveData> callback);
    }

    public interface ISRPartSliderComponent
    {
        void SetPartSliderRange(SliderType type, float min, float max);
        void SetCallBack(string key, Action<SRInteractiveData> callback);
    }

    public interface ISRMoveComponent
    {
        void AddClimbIgnoreObject(ISREventObject obj);
        void RemoveClimbIgnoreObject(ISREventObject obj);
    }
}
