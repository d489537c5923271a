/*
 * Wraps a state manager with three states so an effect can be played, paused and reset, and
 * forwards each state change and each per-frame update to abstract hooks that a subclass
 * implements. Every hook runs only when CheckOptions returns true, and entering Idle also raises
 * onComplete. The owner must call Update every frame for OnRunning and OnPausing to fire.
 * ActionEffect is a concrete form whose hooks do nothing and whose check always passes.
 */
using System;

namespace VLabGeneralAbility
{
    // 动画效果基类
    public abstract class ActionBase<T> where T : ActionBase<T>
    {
        public enum EState
        {
            Idle,
            Runing,
            Pause,
        }

        public EState State { get { return _stateMgr.State; } }
        public bool Enable { get { return _stateMgr.Enable; } set { _stateMgr.Enable = value; } }


        private BaseStateManager<EState> _stateMgr = new BaseStateManager<EState>();
        public CommonEvent onComplete = new CommonEvent();

        /// <summary>
        /// The handlers are registered before the Reset() call at the end, so the move to Idle
        /// there can already reach OnReset and onComplete. That call happens inside the base
        /// constructor, so a subclass override of CheckOptions or OnReset runs before the
        /// subclass's own constructor body.
        /// </summary>
        public ActionBase()
        {
            _stateMgr
                .OnChange(EState.Idle, () =>
                {
                    if (CheckOptions())
                    {
                        OnReset();
                        onComplete.Invoke();
                    }
                })
                .OnChange(EState.Runing, () =>
                {
                    if (CheckOptions())
                    {
                        OnPlay();
                    }
                })
                .OnChange(EState.Pause, () =>
                {
                    if (CheckOptions())
                    {
                        OnPause();
                    }
                });
            _stateMgr
                .OnUpdate(EState.Runing, () =>
                {
                    if (CheckOptions())
                    {
                        OnRunning();
                    }
                })
               .OnUpdate(EState.Pause, () =>
               {
                   if (CheckOptions())
                   {
                       OnPausing();
                   }
               });


            Reset();
        }

        /// <summary>
        /// T is the concrete subclass, so this cast lets Play, Pause and Reset return it for
        /// chaining. A subclass that names some other type as T would fail the cast at run time.
        /// </summary>
        public T Play()
        {
            _stateMgr.Change(EState.Runing);
            return (T)this;
        }

        public T Pause()
        {
            _stateMgr.Change(EState.Pause);
            return (T)this;
        }

        public T Reset()
        {
            _stateMgr.Change(EState.Idle);
            return (T)this;
        }

        /// <summary>
        /// Nothing in this class advances per frame on its own; the owner's call here hands the
        /// tick to the OnUpdate handlers registered for Runing and Pause.
        /// </summary>
        public void Update()
        {
            _stateMgr.Update();
        }

        protected abstract void OnPlay();
        protected abstract void OnPause();
        protected abstract void OnReset();

        protected abstract void OnRunning();
        protected abstract void OnPausing();

        protected abstract bool CheckOptions();
    }

    public class ActionEffect : ActionBase<ActionEffect>
    {
        Func<float> _timeFn;
        /// <summary>
        /// Calls the supplied time function on each access and gives 0 while none has been set
        /// through SetOption.
        /// </summary>
        public float DeltaTime
        {
            get
            {
                if (_timeFn != null)
                    return _timeFn();
                else
                    return 0;
            }
        }
        /// <summary>
        /// Always true, so every state hook below is invoked.
        /// </summary>
        protected override bool CheckOptions()
        {
            return true;
        }

        public ActionEffect SetOption(Func<float> timeFn)
        {
            _timeFn = timeFn;
            return this;
        }

        protected override void OnPlay()
        {
        }

        protected override void OnPause()
        {
        }

        protected override void OnReset()
        {
        }

        protected override void OnRunning()
        {
        }

        protected override void OnPausing()
        {
        }
    }

    public class ActionEffect<Data> : ActionEffect
    {
        protected Data _data;

        /// <summary>
        /// Returns the non-generic ActionEffect, so a chain that continues after this call reaches
        /// only base members.
        /// </summary>
        public ActionEffect SetOption(Data data)
        {
            this._data = data;
            return this;
        }
    }
}
