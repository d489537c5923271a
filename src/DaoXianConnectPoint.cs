/*
 * Records which DaoXianTou IDs are adsorbed at this point and reflects that on its JieXianZhu
 * through feedback states, binding effects, the nut animation and sounds. DetectDaoXianTou and
 * AtAdsorbRegion set CanLink or GuideLink and reset one of two UnDetector instances. When a
 * detector raises onUnDetector, the matching Dis method sets the state back to None. Both
 * detectors are advanced from this component's Update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 导线的端点
    /// </summary>
    public class DaoXianConnectPoint : JieXianZhuMaterial
    {
        protected override void Awake()
        {
            base.Awake();
            // The listeners are added after base.Awake, on detectors already created by the field
            // initializers.
            _unDetector.onUnDetector.AddListener(node =>
            {
                DisDetectDaoXianTou();
            });
            _unAbsobedDetector.onUnDetector.AddListener(node =>
            {
                DisAtAdsorbRegion();
            });
        }

        /// <summary>
        /// The detectors advance only through this Update, so they stop while the component is
        /// disabled.
        /// </summary>
        private void Update()
        {
            if (_unDetector != null)
            {
                _unDetector.Update();
            }
            if (_unAbsobedDetector != null)
            {
                _unAbsobedDetector.Update();
            }
        }

        public bool CheckLeapCanLink()
        {
            // False when no JieXianZhu is assigned.
            if (mJieXianZhu != null)
                return mJieXianZhu.IsConnectEnable;
            else
                return false;
        }

        public void AdsorbDaoXianTou (int obj)
        {
            // IDs are added without a duplicate check, so the same ID can appear twice.
            mDaoXianTouList.Add(obj);

            if (mJieXianZhu != null)
            {
                mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.JustLink);
                mJieXianZhu.DoHaveLinkLeap();
                mJieXianZhu.ShowLeapBingdingEffect(CheckLinkLineHead());
                if(effectEnable){
					// The nut animation plays only for the first attached ID. effectEnable
					// controls the animation and sound, not the feedback state or binding effect.
					if (mDaoXianTouList.Count == 1)
					{
						mJieXianZhu.DoNutAnimation(false);
					}

					//播放导线连上声音
					AudioManager.Instance.PlayAudioNoLoop("dao_xian_lian_jie", 1f);
				}
            }

        }

        public bool CheckLinkLineHead()
        {
            if (mDaoXianTouList == null || mDaoXianTouList.Count == 0)
                return false;
            else
                return true;
        }

        public void DisAbsorbDaoXianTou (int obj)
        {
            if (mDaoXianTouList.Count > 0)
            {
                int listInedx = -1;
                // The search only confirms the ID is present; Remove then drops the first matching
                // entry.
                for (int i = 0; i < mDaoXianTouList.Count; i++ )
                {
                    if(mDaoXianTouList[i] == obj)
                    {
                        listInedx = i;
                        break;
                    }
                }

                if (listInedx != -1)
                    mDaoXianTouList.Remove(obj); 
            }

            if (mJieXianZhu != null)
            {
                // RemoveLink is reported even when the ID was not in the list.
                mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.RemoveLink);
                mJieXianZhu.ShowLeapBingdingEffect(CheckLinkLineHead());
                if(effectEnable){
					// The animation runs with true once the last ID is gone.
					if (mDaoXianTouList.Count == 0)
					{
						mJieXianZhu.DoNutAnimation(true);
					}

					//播放导线断开声音
					AudioManager.Instance.PlayAudioNoLoop("LineBreakLink", 1f);
				}
            }
        }

        public void DetectDaoXianTou()
        {
            if (mJieXianZhu != null)
            {
                // A GuideLink state is not lowered to CanLink.
                if(mJieXianZhu.GetCurrentLeapState() != LeapFeedbackState.GuideLink)
                   mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.CanLink);
            }

            // Resets the detector that Awake wired to DisDetectDaoXianTou.
            _unDetector.Reset(this);
        }

        public void DisDetectDaoXianTou()
        {
            if (mJieXianZhu != null)
                mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.None);
        }

        public void AtAdsorbRegion()
        {
            if (mJieXianZhu != null)
            {
                mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.GuideLink);
            }

            // Resets the second detector, which Awake wired to DisAtAdsorbRegion.
            _unAbsobedDetector.Reset(this);
        }

        public void DisAtAdsorbRegion()
        {
            if (mJieXianZhu != null)
                mJieXianZhu.CircuitLeapFeedBackState(LeapFeedbackState.None);
        }

        public void BreakAllLinkHead()
        {
            // Empties the list without telling mJieXianZhu, so its feedback state and effects stay
            // as they were.
            mDaoXianTouList.Clear();
        }

        public List<int> mDaoXianTouList = new List<int>();                        //吸附到此导线头的导线主体列表

        public JieXianZhu mJieXianZhu = null;                                     //端点所属的结线柱

        private UnDetector<DaoXianConnectPoint> _unDetector = new UnDetector<DaoXianConnectPoint>();
        private UnDetector<DaoXianConnectPoint> _unAbsobedDetector = new UnDetector<DaoXianConnectPoint>();

        /// <summary>
        /// Turns off only the nut animation and sounds in the adsorb and release paths.
        /// </summary>
        public bool effectEnable = true;
    }
}
