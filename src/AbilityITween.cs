/*
 * Drives iTween animations on children of this object, addressed by transform path, and keeps them
 * in step with a shared run state. Each call turns two parallel key and value lists into an iTween
 * argument table, swapping Action or Action<float> callbacks for method names on small helper
 * components attached to the animated object. Path-based calls then start a coroutine that, one
 * frame later, records the newest iTween component with its original time, pause flag, object and
 * callback ids in five parallel lists that share one index. Every frame, Update pauses all
 * recorded tweens in Edit state; in Simulation it resumes unpaused ones, drops destroyed ones and
 * rescales their time by the speed rate. Stopping or dropping an entry also deletes its callbacks
 * from the helpers by id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Autofac;
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Path arguments go to transform.Find, so they are relative to this object and may contain
    /// '/'; an unknown path makes Find return null, and reading .gameObject then throws
    /// NullReferenceException before any tween starts.
    /// </summary>
    public class AbilityITween : MonoBehaviour
    {
        IRunningStateControl runningStateControl;
        /// <summary>
        /// Resolved lazily on first use and cached in runningStateControl, so the container must
        /// hold a registration by the time Update first runs; Autofac's Resolve throws if it does
        /// not.
        /// </summary>
        public IRunningStateControl RunningState
        {
            get
            {
                if (runningStateControl == null)
                {
                    runningStateControl = DependencyInjection.Container.Resolve<IRunningStateControl>();
                }
                return runningStateControl;
            }
        }

       
        /// <summary>
        /// One table is shared by every call: GetHashtable clears and refills it, so the returned
        /// instance's contents hold only until the next call.
        /// </summary>
        Hashtable itwees = new Hashtable();
        /// <summary>
        /// itweenList, objList, itweentimeList, itweenpauseList and ActionList form one record per
        /// tracked tween at the same index; only GetLastITween appends and only RemoveData deletes,
        /// always on all five together, which keeps the indexes aligned.
        /// </summary>
        List<iTween> itweenList = new List<iTween>();
        List<GameObject> objList = new List<GameObject>();
        List<float> itweentimeList = new List<float>();
        List<bool> itweenpauseList = new List<bool>();
        /// <summary>
        /// Holds the callback ids handed out by GetHashtable, one ArrayList per tracked tween. RemoveData
        /// uses them to drop those callbacks from the helper components.
        /// </summary>
        List<ArrayList> ActionList = new List<ArrayList>();
        /// <summary>
        /// Replaced by a fresh list on every GetHashtable call, so GetLastITween can take the
        /// reference before its yield and still hold its own call's ids after a later call replaces
        /// this field.
        /// </summary>
        ArrayList lastActionId = new ArrayList();

        /// <summary>
        /// The pause flag is stored so HandleEditorRun will not resume this tween in Simulation
        /// state until Resume clears the flag.
        /// </summary>
        public void Pause(string path)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.Pause(obj);
            HandlePause(obj, true);
        }
        /// <summary>
        /// The flag is cleared even in Edit state, where the resume itself is skipped because
        /// HandleEditorPause pauses every tracked tween each frame anyway; once the state becomes
        /// Simulation, HandleEditorRun resumes it because its flag is now false.
        /// </summary>
        public void Resume(string path)
        {
            GameObject obj = transform.Find(path).gameObject;
            HandlePause(obj, false);
            if (RunningState.RunState == VlabMechanicEngine.RunningState.Edit)
            {

            }
            else
            {
                iTween.Resume(obj);
            }


        }
        /// <summary>
        /// Path-based calls follow this order: build the table, start the tween, then start the
        /// coroutine that records the tween so that run state, pause and speed rate apply to it.
        /// </summary>
        public void ValueTo(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ValueTo(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        /// <summary>
        /// iTween.Stop goes first and then HandleStop removes the tracking records and their
        /// callbacks, so a stopped tween is no longer paused, resumed or rescaled by Update.
        /// </summary>
        public void Stop(string path)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.Stop(obj);
            HandleStop(obj);
        }
        public int Count()
        {
            return iTween.Count();
        }
        public float PathLength(Vector3[] path)
        {
            return iTween.PathLength(path);
        }
        public float FloatUpdate(float currentValue, float targetValue, float speed)
        {
            return iTween.FloatUpdate(currentValue, targetValue, speed);
        }
        public void Init(GameObject obj)
        {
            iTween.Init(obj);
        }
        public void PutOnPath(GameObject target, Vector3[] path, float percent)
        {
            iTween.PutOnPath(target, path, percent);
        }
        public Vector3 PointOnPath(Vector3[] path, float percent)
        {
            return iTween.PointOnPath(path, percent);
        }
        public Rect RectUpdate(Rect currentValue, Rect targetValue, float speed)
        {
            return iTween.RectUpdate(currentValue, targetValue, speed);
        }
        /// <summary>
        /// Calls that take a GameObject instead of a path do not start GetLastITween, so their
        /// tweens are left out of the tracking lists: Update does not pause or rescale them and
        /// RemoveData never deletes their callback ids.
        /// </summary>
        public void Stab(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.Stab(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public Vector2 Vector2Update(Vector2 currentValue, Vector2 targetValue, float speed)
        {
            return iTween.Vector2Update(currentValue, targetValue, speed);
        }
        public Vector3 Vector3Update(Vector3 currentValue, Vector3 targetValue, float speed)
        {
            return iTween.Vector3Update(currentValue, targetValue, speed);
        }
        public void MoveTo(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.MoveTo(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void MoveAdd(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.MoveAdd(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void MoveBy(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.MoveBy(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void MoveFrom(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.MoveFrom(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void MoveUpdate(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.MoveUpdate(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void RotateAdd(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.RotateAdd(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void RotateBy(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.RotateBy(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void RotateFrom(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.RotateFrom(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void RotateTo(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.RotateTo(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void RotateUpdate(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.RotateUpdate(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ScaleAdd(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ScaleAdd(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ScaleBy(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ScaleBy(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ScaleFrom(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ScaleFrom(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ScaleTo(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ScaleTo(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ScaleUpdate(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ScaleUpdate(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void AudioFrom(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.AudioFrom(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void AudioTo(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.AudioTo(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void AudioUpdate(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.AudioUpdate(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public GameObject CameraFadeAdd(Texture2D tex, int depth)
        {
            return iTween.CameraFadeAdd(tex, depth);
        }
        public void CameraFadeDepth(int depth)
        {
            iTween.CameraFadeDepth(depth);
        }
        public void CameraFadeDestroy()
        {
            iTween.CameraFadeDestroy();
        }
        public void CameraFadeSwap(Texture2D tex)
        {
            iTween.CameraFadeSwap(tex);
        }
        /// <summary>
        /// With no target object, the callback helpers for this fade are attached to this
        /// component's own gameObject.
        /// </summary>
        public void CameraFadeFrom(ArrayList haskey, ArrayList hasvalue)
        {
            iTween.CameraFadeFrom(GetHashtable(gameObject, haskey, hasvalue));
        }
        public void CameraFadeTo(ArrayList haskey, ArrayList hasvalue)
        {
            iTween.CameraFadeTo(GetHashtable(gameObject, haskey, hasvalue));
        }
        public Texture2D CameraTexture(Color color)
        {
            return iTween.CameraTexture(color);
        }
        public void ColorFrom(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.ColorFrom(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void ColorTo(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.ColorTo(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void ColorUpdate(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.ColorUpdate(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void DrawLine(Vector3[] path)
        {
            iTween.DrawLine(path);
        }
        public void DrawLineGizmos(Vector3[] path)
        {
            iTween.DrawLineGizmos(path);
        }
        public void DrawLineHandles(Vector3[] path)
        {
            iTween.DrawLineHandles(path);
        }
        public void DrawPath(Vector3[] path)
        {
            iTween.DrawPath(path);
        }
        public void DrawPathGizmos(Vector3[] path)
        {
            iTween.DrawPathGizmos(path);
        }
        public void FadeFrom(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.FadeFrom(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void FadeTo(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.FadeTo(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void FadeUpdate(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.FadeUpdate(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void LookFrom(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.LookFrom(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void LookTo(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.LookTo(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void LookUpdate(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.LookUpdate(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void PunchPosition(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.PunchPosition(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void PunchRotation(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.PunchRotation(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void PunchScale(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            iTween.PunchScale(obj, GetHashtable(obj, haskey, hasvalue));
        }
        public void ShakePosition(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ShakePosition(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));


        }
        public void ShakeRotation(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ShakeRotation(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }
        public void ShakeScale(string path, ArrayList haskey, ArrayList hasvalue)
        {
            GameObject obj = transform.Find(path).gameObject;
            iTween.ShakeScale(obj, GetHashtable(obj, haskey, hasvalue));
            StartCoroutine(GetLastITween(obj));
        }

        /// <summary>
        /// Walks haskey and hasvalue by the same index, so hasvalue needs at least as many items as
        /// haskey. Each of the keys onstart, onupdate and oncomplete takes the usual iTween route
        /// for callbacks: the table gets a method name plus a matching target key that points at
        /// obj, and the delegate is stored in a helper component on obj under a fresh id. Every
        /// other key is copied through unchanged. The ids are collected in a new list that replaces
        /// lastActionId.
        /// </summary>
        public Hashtable GetHashtable(GameObject obj, ArrayList haskey, ArrayList hasvalue)
        {
            itwees.Clear();
            ArrayList actionId = new ArrayList();
            for (int i = 0; i < haskey.Count; i++)
            {
                // Keys are compared with ToString and exact, case-sensitive Equals, so "onStart"
                // is not treated as a callback and is copied through like any other key.
                if (haskey[i].ToString().Equals("onstart"))
                {
                    if (hasvalue[i] is Action)
                    {
                        // There is at most one helper of each type per object; it is created on
                        // first need and reused, so several tweens on one object share its
                        // dictionary and are told apart only by id.
                        ITweenStartNoParamter a = obj.GetComponent<ITweenStartNoParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenStartNoParamter>();
                        }
                        Action b = hasvalue[i] as Action;
                        // Ids come from a counter shared by all helper types, so no two callbacks
                        // get the same id even across objects.
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("onstart", "StartNoParamter");
                    }
                    else if (hasvalue[i] is Action<float>)
                    {
                        ITweenStartFloatParamter a = obj.GetComponent<ITweenStartFloatParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenStartFloatParamter>();
                        }
                        Action<float> b = hasvalue[i] as Action<float>;
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("onstart", "StartFloatParamter");
                    }
                    // The target key is added whenever the key is onstart, even if the value is
                    // neither Action nor Action<float>; Hashtable.Add throws ArgumentException on
                    // a repeated key, so onstart given twice, or given together with an explicit
                    // onstarttarget, makes the whole call fail.
                    itwees.Add("onstarttarget", obj);
                }
                else if (haskey[i].ToString().Equals("onupdate"))
                {

                    // Same scheme as onstart, but the update helpers run every stored action on
                    // each call instead of one per call.
                    if (hasvalue[i] is Action)
                    {
                        ITweenUpdateNoParamter a = obj.GetComponent<ITweenUpdateNoParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenUpdateNoParamter>();
                        }
                        Action b = hasvalue[i] as Action;
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("onupdate", "UpdateNoParamter");
                    }
                    else if (hasvalue[i] is Action<float>)
                    {

                        ITweenUpdateFloatParamter a = obj.GetComponent<ITweenUpdateFloatParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenUpdateFloatParamter>();
                        }
                        Action<float> b = hasvalue[i] as Action<float>;
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("onupdate", "UpdateFloatParamter");
                    }
                    itwees.Add("onupdatetarget", obj);
                }
                else if (haskey[i].ToString().Equals("oncomplete"))
                {

                    // Same scheme as onstart, with the end helpers that run one stored action per
                    // call.
                    if (hasvalue[i] is Action)
                    {

                        ITweenEndNoParamter a = obj.GetComponent<ITweenEndNoParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenEndNoParamter>();
                        }
                        Action b = hasvalue[i] as Action;
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("oncomplete", "EndNoParamter");
                    }
                    else if (hasvalue[i] is Action<float>)
                    {
                        ITweenEndFloatParamter a = obj.GetComponent<ITweenEndFloatParamter>();
                        if (a == null)
                        {
                            a = obj.AddComponent<ITweenEndFloatParamter>();
                        }
                        Action<float> b = hasvalue[i] as Action<float>;
                        int id = a.SetAction(b);
                        actionId.Add(id);
                        itwees.Add("oncomplete", "EndFloatParamter");
                    }
                    itwees.Add("oncompletetarget", obj);
                }
                else
                {
                    // Plain keys are stored under their string form; as above, a repeated key
                    // throws from Hashtable.Add.
                    itwees.Add(haskey[i].ToString(), hasvalue[i]);
                }
            }
            // The ids are kept for GetLastITween; the list is empty when no callback keys were given.
            lastActionId = actionId;
            return itwees;
        }

        /// <summary>
        /// States other than Edit and Simulation leave the tracked tweens as they are.
        /// </summary>
        void Update()
        {
            if (RunningState.RunState == VlabMechanicEngine.RunningState.Edit)
            {
                HandleEditorPause();
            }
            else if (RunningState.RunState == VlabMechanicEngine.RunningState.Simulation)
            {
                HandleEditorRun();
            }

        }
        /// <summary>
        /// Runs synchronously up to its yield when StartCoroutine is called, so the component array
        /// and the callback ids are read right after the iTween call that started it, and the
        /// records are appended one frame later.
        /// </summary>
        IEnumerator GetLastITween(GameObject obj)
        {
            iTween[] itlist = obj.GetComponents<iTween>();
            ArrayList actionId = lastActionId;
            // The one-frame wait happens after both reads; an entry whose component is destroyed
            // during that frame is still appended and then compares equal to null, which
            // HandleEditorRun later removes.
            yield return null;
            if (itlist.Length != 0)
            {
                // The last element of the array is taken as the tween to track; any earlier iTween
                // components on the same object are left alone.
                itweenList.Add(itlist[itlist.Length - 1]);
                // The original duration is kept apart so that speed scaling always starts from it
                // instead of compounding. For example, time 2 at rate 2 gives 1, and returning to
                // rate 1 restores 2, not 1.
                itweentimeList.Add(itlist[itlist.Length - 1].time);
                itweenpauseList.Add(itlist[itlist.Length - 1].isPaused);
                objList.Add(obj);
                ActionList.Add(actionId);
            }
            else
            {
                // Nothing is recorded in this case, so the callback ids in actionId are not
                // tracked and RemoveData will never delete them.
                Debug.LogError("No Add Itween");
            }


        }

        /// <summary>
        /// Flags only the entries whose component is still on the object and tracked; an object
        /// that is not in objList is ignored. The index check always passes while the parallel
        /// lists stay aligned.
        /// </summary>
        void HandlePause(GameObject obj, bool isPause)
        {
            if (objList.Contains(obj))
            {
                iTween[] itlist = obj.GetComponents<iTween>();
                for (int i = 0; i < itlist.Length; i++)
                {
                    if (itweenList.Contains(itlist[i]))
                    {
                        int index = itweenList.IndexOf(itlist[i]);
                        if (index < itweenpauseList.Count)
                        {
                            itweenpauseList[index] = isPause;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// IndexOf is recomputed for each component, so after RemoveData shifts the lists the next
        /// lookup still finds the right index.
        /// </summary>
        void HandleStop(GameObject obj)
        {
            if (objList.Contains(obj))
            {
                iTween[] itlist = obj.GetComponents<iTween>();
                for (int i = 0; i < itlist.Length; i++)
                {
                    if (itweenList.Contains(itlist[i]))
                    {
                        int index = itweenList.IndexOf(itlist[i]);
                        RemoveData(index);

                    }
                }
            }
        }

        /// <summary>
        /// iTween.Pause acts on the whole object, so untracked tweens on an object that has a
        /// tracked entry are paused as well, and an object with several entries is paused once per
        /// entry.
        /// </summary>
        void HandleEditorPause()
        {
            for (int i = 0; i < itweenList.Count; i++)
            {
                if (itweenList[i] != null)
                {
                    iTween.Pause(objList[i]);
                }

            }
        }
        /// <summary>
        /// Reused field, cleared at the start of each run so it holds only this frame's dead
        /// indexes.
        /// </summary>
        List<int> removeList = new List<int>();
        void HandleEditorRun()
        {
            removeList.Clear();
            for (int i = 0; i < itweenList.Count; i++)
            {
                if (itweenList[i] != null)
                {
                    // Paused entries are skipped so a tween paused through Pause stays paused in
                    // Simulation state.
                    if (!itweenpauseList[i])
                    {
                        iTween.Resume(objList[i]);
                    }
                }
                else
                {
                    // Unity's overloaded == makes a destroyed iTween component compare equal to
                    // null, which is how finished or removed tweens are found.
                    removeList.Add(i);
                }
            }

            // The indexes are removed from highest to lowest so that earlier ones stay valid. For
            // example, with dead indexes 1 and 3, removing 3 first leaves index 1 in place;
            // removing 1 first would shift the old index 3 down to 2.
            removeList.Sort();
            for (int i = removeList.Count - 1; i >= 0; i--)
            {
                RemoveData(removeList[i]);
            }
            // The rate is read once per frame and applied to every remaining entry, after the dead
            // ones have been removed.
            float speedrate = RunningState.SpeedRate;
            for (int i = 0; i < itweenList.Count; i++)
            {
                if (itweenList[i] != null)
                {
                    // A negative rate slows tweens down by its magnitude: with an original time of
                    // 2, a rate of -2 gives 4, while a rate of 2 gives 1.
                    if (speedrate < 0)
                    {
                        itweenList[i].time = itweentimeList[i] * System.Math.Abs(speedrate);
                    }
                    else
                    {
                        // A rate of 0 yields an infinite time under float division, or NaN when
                        // the original time is also 0.
                        itweenList[i].time = itweentimeList[i] / speedrate;
                    }
                }
            }
        }
        /// <summary>
        /// The callback ids are deleted before the records are removed, because the object and id
        /// list are read from the same index. Every ITweenAction on the object is asked to delete
        /// every id; ids are unique, so only the helper that holds an id removes it and the others
        /// ignore it. An index past the end logs an error and changes nothing.
        /// </summary>
        void RemoveData(int index)
        {
            if (index < itweenList.Count)
            {
                ArrayList actionId = ActionList[index];
                GameObject obj = objList[index];
                ITweenAction[] itas = obj.GetComponents<ITweenAction>();
                for (int i = 0; i < itas.Length; i++)
                {
                    for (int j = 0; j < actionId.Count; j++)
                    {
                        itas[i].DelectAction((int)actionId[j]);
                    }

                }

                itweenList.RemoveAt(index);
                itweentimeList.RemoveAt(index);
                itweenpauseList.RemoveAt(index);
                objList.RemoveAt(index);
                ActionList.RemoveAt(index);

            }
            else
            {
                Debug.LogError("remove data error");
            }
        }
    }











    /// <summary>
    /// Common base for the callback helpers. RemoveData calls DelectAction on this type without
    /// knowing which concrete helper it holds; the base version does nothing.
    /// </summary>
    class ITweenAction : MonoBehaviour
    {
        /// <summary>
        /// Static and shared by all subclasses, so every SetAction on any helper and any object
        /// draws from one increasing sequence.
        /// </summary>
        protected static int ActionId = 0;
        public virtual void DelectAction(int id)
        {

        }

    }

    /// <summary>
    /// Holds the float-argument completion callbacks for one object; iTween calls EndFloatParamter
    /// by name because GetHashtable put that name under oncomplete.
    /// </summary>
    class ITweenEndFloatParamter : ITweenAction
    {

        Dictionary<int, Action<float>> list = new Dictionary<int, Action<float>>();
        /// <summary>
        /// Ids whose action has already run; deleting an id from list does not remove it from here.
        /// </summary>
        List<int> checkId = new List<int>();
        /// <summary>
        /// Returns the new id, which GetHashtable stores so RemoveData can delete this exact action
        /// later.
        /// </summary>
        public int SetAction(Action<float> act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;

        }
        /// <summary>
        /// Each call runs at most one action, the first id in dictionary enumeration order that has
        /// not run yet, and marks it as run. With ids 3 and 7 registered, the first call runs one
        /// of them, the second runs the other, and a third runs nothing.
        /// </summary>
        public void EndFloatParamter(float value)
        {
            foreach (int id in list.Keys)
            {
                if (!checkId.Contains(id))
                {
                    checkId.Add(id);
                    if (list[id] != null)
                    {
                        list[id](value);
                    }
                    // Stopping after the first unrun id is what limits each call to one action, so
                    // it matches one tween's completion.
                    break;
                }
            }
        }

        /// <summary>
        /// Deleting an id that is not present does nothing, which lets RemoveData send every id to
        /// every helper.
        /// </summary>
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
    /// <summary>
    /// Same one-action-per-call scheme as the float version, for callbacks without an argument.
    /// </summary>
    class ITweenEndNoParamter : ITweenAction
    {
        Dictionary<int, Action> list = new Dictionary<int, Action>();
        List<int> checkId = new List<int>();
        public int SetAction(Action act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;
        }

        public void EndNoParamter()
        {
            foreach (int id in list.Keys)
            {
                if (!checkId.Contains(id))
                {
                    checkId.Add(id);
                    if (list[id] != null)
                    {
                        list[id]();
                    }
                    break;
                }
            }

        }
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
    /// <summary>
    /// Start callbacks with a float argument, one action per call, as in the end helpers.
    /// </summary>
    class ITweenStartFloatParamter : ITweenAction
    {
        Dictionary<int, Action<float>> list = new Dictionary<int, Action<float>>();
        List<int> checkId = new List<int>();
        public int SetAction(Action<float> act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;
        }

        public void StartFloatParamter(float value)
        {
            foreach (int id in list.Keys)
            {
                if (!checkId.Contains(id))
                {
                    checkId.Add(id);
                    if (list[id] != null)
                    {
                        list[id](value);
                    }
                    break;
                }
            }
        }
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
    /// <summary>
    /// Start callbacks without an argument, one action per call, as in the end helpers.
    /// </summary>
    class ITweenStartNoParamter : ITweenAction
    {
        Dictionary<int, Action> list = new Dictionary<int, Action>();
        List<int> checkId = new List<int>();
        public int SetAction(Action act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;
        }

        public void StartNoParamter()
        {
            foreach (int id in list.Keys)
            {
                if (!checkId.Contains(id))
                {
                    checkId.Add(id);
                    if (list[id] != null)
                    {
                        list[id]();
                    }
                    break;
                }
            }
        }
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
    /// <summary>
    /// Unlike the start and end helpers, this one keeps no record of what has run: every call runs
    /// every stored action, so with two tweens on one object each update step from either tween
    /// calls both actions.
    /// </summary>
    class ITweenUpdateFloatParamter : ITweenAction
    {
        Dictionary<int, Action<float>> list = new Dictionary<int, Action<float>>();
        public int SetAction(Action<float> act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;
        }
        public void UpdateFloatParamter(float value)
        {
            foreach(Action<float> act in list.Values)
            {
                if(act!=null)
                {
                    act(value);
                }
            }

        }
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
    /// <summary>
    /// Update callbacks without an argument; each call runs every stored action, as in the float
    /// version.
    /// </summary>
    class ITweenUpdateNoParamter : ITweenAction
    {
        Dictionary<int, Action> list = new Dictionary<int, Action>();
        public int SetAction(Action act)
        {
            int id = ActionId;
            ActionId++;
            list.Add(id, act);
            return id;
        }

        public void UpdateNoParamter()
        {
            foreach (Action act in list.Values)
            {
                if (act != null)
                {
                    act();
                }
            }
        }
        public override void DelectAction(int id)
        {
            if (list.ContainsKey(id))
            {
                list.Remove(id);
            }
        }
    }
}
