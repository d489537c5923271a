/*
 * A concrete timer task: it keeps the callback it is given in a backing field, and DoAction calls
 * that callback with the task's own TimeID.
 */
using System;
namespace VLabGeneralAbility
{
    public class TimeCtrl : BaseTimeCtrl
    {
        private Action<int> m_callback;
        public override Action<int> callback
        {
            get
            {
                return m_callback;
            }
            set
            {
                m_callback = value;
            }
        }

        public override void DoAction()
        {
            m_callback(TimeID);
        }
    }
}
