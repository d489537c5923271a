/*
 * Singleton that holds the global on/off switch for motion trails and the list of PathTrackCtrl
 * instances. Awake reads the "YunDongGuiJi" setting and listens for its changes and for the
 * "ShowMotionTrail" UI message. That message fires onTrackDataChange, which each tracker handles
 * by re-reading its color and display mode. Turning the switch off stops and clears every tracker,
 * and SetListSequence keeps only the first three listed trackers active.
 */
using Autofac;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using System.Collections.Generic;
using UnityEngine.Events;

namespace VLabGeneralAbility
{
    class PathTrackManager : MonoSingleton<PathTrackManager>, IMsgReceiver
    {
        bool _isOpen = false;
        /// <summary>
        /// Order matters: SetCurrentActive moves a tracker to the front, and list position decides
        /// which trackers stay active. Trackers add themselves in InitPath.
        /// </summary>
        public List<PathTrackCtrl> _trackList;
        public class TrackChangeEvent : UnityEvent
        {
        }
        TrackChangeEvent _onTrackDataChange = new TrackChangeEvent();

        /// <summary>
        /// 数据发生变更
        /// </summary>
        public TrackChangeEvent onTrackDataChange
        {
            get { return _onTrackDataChange; }
        }

        /// <summary>
        /// 通知刷新数据
        /// </summary>
        public void RefreshTrackData()
        {
            onTrackDataChange.Invoke();
        }
        public bool isOpen { get { return _isOpen; } set { _isOpen = value; } }
        private void Awake()
        {
            this.RegisterMsgUI("ShowMotionTrail", ProcessUIMsg);
            IGlobalSetting GS = DependencyInjection.Container.Resolve<IGlobalSetting>();
            isOpen = GS.GetValue<bool>("YunDongGuiJi");
            GS.AddListener("YunDongGuiJi", YDGJSystemSettingListener);
            RefreshTrackData();
            // A list that is already assigned is kept rather than replaced.
            if (_trackList == null)
            {
                _trackList = new List<PathTrackCtrl>();
            }
        }
        void ProcessUIMsg(string msgName, object obj)
        {
            RefreshTrackData();
        }
        void YDGJSystemSettingListener(object obj)
        {
            // The setting value is cast directly to bool.
            bool value = (bool)obj;
            isOpen = value;
            if (isOpen == false)                   //如果关闭，清空所有
                ClearAllTrack();
            else
            {
                // Switching trails on restarts every live tracker at slot 0; the truth test skips
                // destroyed components.
                foreach (PathTrackCtrl pct in _trackList)
                {
                    if (pct)
                        pct.CurrentRL = 0;
                }

            }
           
            
        }

        /// <summary>
        /// Stops each tracker first, which advances its slot, then clears all of its samples and
        /// ghosts.
        /// </summary>
        public void ClearAllTrack()
        {
            foreach (PathTrackCtrl pct in _trackList)
            {
                if (pct)
                {
                    pct.StopDrawTrack();
                    pct.CleanTrack();
                }
            }
        }

        /// <summary>
        /// Indexes 0–2 become active; every later tracker is stopped, deactivated and cleared, so
        /// with four trackers the fourth loses its trail.
        /// </summary>
        public void SetListSequence()
        {
            for (int i = 0; i < _trackList.Count; i++)
            {
                if (i < 3)
                {
                    _trackList[i]._activeStatus = true;
                }
                else
                {
                    _trackList[i].StopDrawTrack();
                    _trackList[i]._activeStatus = false;
                    _trackList[i].CleanTrack();
                }
            }
        }
    }
}
