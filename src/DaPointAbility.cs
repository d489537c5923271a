/*
 * Makes this object lay marks on surfaces while a looping animation moves it. Init builds a legacy
 * clip whose curve drives one local Transform value away from a start value and back again.
 * PlayDaPoint starts the clip and records a ray origin and direction in local space. While
 * running, FixedUpdate casts that ray about every 0.02 s. Where the ray hits a collider named
 * "ZhiDai" and none named "MoDian", a copy of the loaded prefab is placed there. StopDaPoint ends
 * the casting.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class DaPointAbility : MonoBehaviour
    {
        private System.Action BeginHandle = null;
        private System.Action EndHandle = null;

        private Animation anim;
        private UnityEngine.Object pointObj;
        private int targetValue;
        private Vector3 pointPos;
        private Vector3 pointDec;
        /// <summary>
        /// Local rotation recorded by PlayDaPoint. ClipEvent measures the ray from this pose, so
        /// the ray does not turn as the clip rotates the transform.
        /// </summary>
        private Quaternion target;
        private bool isRuning = false;
        private float curFrameTime = 0;
        /// <summary>
        /// Longest ray ClipEvent casts, in world units. SetCheckDistance replaces it.
        /// </summary>
        private float checkDistance = 10;
        /// <summary>
        /// Must run before PlayDaPoint or StopDaPoint, because it assigns anim. The curve starts
        /// and ends at pointBeginValue and peaks at pointEndValue halfway. For example, rat 2,
        /// begin 0 and end 30 give 0 at t=0, 30 at t=1 and 0 at t=2 seconds.
        /// </summary>
        public void Init(float rat,float pointBeginValue, float pointEndValue,int action)
        {
			pointObj = ResourceHelper.Load<GameObject>("Prefabs/DaPoint/MoDian");
            targetValue = -1;
            AnimationCurve endTime = new AnimationCurve();
            endTime.AddKey(0.0f, pointBeginValue);
            endTime.AddKey(rat* 0.5f, pointEndValue);
            endTime.AddKey(rat, pointBeginValue);

            AnimationEvent callBack = new AnimationEvent();
            callBack.functionName = "ClipEvent";
            callBack.time = rat*0.5f;

            AnimationClip clip = new AnimationClip();
            clip.legacy = true;
            // The empty path binds the curve to this object's own Transform. ActionToSting picks
            // which property the curve drives.
            clip.SetCurve("", typeof(Transform), ActionToSting(action), endTime);


            anim = gameObject.GetComponent<Animation>();
            if (anim == null)
            {
                anim = gameObject.AddComponent<Animation>();
            }
            // Registered as "DaPonit", the same name PlayDaPoint plays.
            anim.AddClip(clip, "DaPonit");
        }
        public void PlayDaPoint(Vector3 pos,Vector3 direction)
        {
            // Captures the rotation only when the position or direction changes. A repeated call
            // with the same values keeps the earlier pose.
            if (pointPos != pos || pointDec != direction)
            {
                target = transform.localRotation;
                pointPos = pos;
                pointDec = direction;
            }
            isRuning = true;
            anim.Play("DaPonit");
            anim.wrapMode = WrapMode.Loop;
            if (BeginHandle != null)
            {
                BeginHandle();
            }
        }
        public void StopDaPoint()
        {
            isRuning = false;
            // Clearing isRuning stops FixedUpdate from casting rays. The clip is not stopped here;
            // only its wrap mode becomes Once.
            anim.wrapMode = WrapMode.Once;
            if (EndHandle != null)
            {
                EndHandle();
            }
        }
        public void SetCheckDistance(float distance)
        {
            checkDistance = distance;
        }
        public void RecyclePoint()
        {

        }
        public void SetBegintCallBack(System.Action action)
        {
            BeginHandle = action;
        }
        public void SetEndCallBack(System.Action action)
        {
            EndHandle = action;
        }

		void FixedUpdate()
		{
            if (isRuning)
            {
                // Casts once the summed fixed steps reach 0.02 s. With a 0.01 s timestep, the
                // steps reach the limit on every second FixedUpdate.
                curFrameTime += Time.fixedDeltaTime;
                if(curFrameTime>= 0.02f)
                {
                    curFrameTime = 0;
                    ClipEvent();
                }
            }
		}

        void ClipEvent()
        {
            if (pointObj == null)
                return;
            // The inverse of the current local rotation times the recorded one cancels the current
            // rotation inside TransformPoint. With uniform scale, the ray keeps the orientation it
            // had when PlayDaPoint recorded it.
            Vector3 newPos =Quaternion.Inverse(transform.localRotation)*target* pointPos;
            Vector3 newDec = Quaternion.Inverse(transform.localRotation) * target * pointDec;
            var tempPos = transform.TransformPoint(newPos);
            var tempDec = transform.TransformDirection(newDec);
            var hits= Physics.RaycastAll(tempPos, tempDec, checkDistance);
            // Returns without placing anything if any hit already carries the name "MoDian", so
            // marks do not stack on one spot.
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.name == "MoDian")
                {
                    return;
                }
            }
            for (int i = 0; i < hits.Length; i++)
            {
                // Uses the first "ZhiDai" hit in array order. RaycastAll does not sort its hits by
                // distance.
                if (hits[i].collider.name == "ZhiDai")
                {
                    var tempobj = (GameObject)Instantiate(pointObj, hits[i].point, hits[i].collider.transform.rotation, hits[i].collider.transform);
                    // Drops the "(Clone)" suffix so the instance has the prefab's own name, the
                    // name later name checks compare against.
                    tempobj.name = pointObj.name;
                    break;
                }
            }
        }



        private string ActionToSting(int i)
        {
            // Values 1–3 select localEulerAngles x/y/z and 4–6 select localPosition x/y/z. Any
            // other value falls back to localEulerAngles.x.
            switch (i)
            {
                case 1:
                    return "localEulerAngles.x";
                case 2:
                    return "localEulerAngles.y";
                case 3:
                    return "localEulerAngles.z";
                case 4:
                    return "localPosition.x";
                case 5:
                    return "localPosition.y";
                case 6:
                    return "localPosition.z";
                default:
                    return "localEulerAngles.x";
            }
        }
    }
}
