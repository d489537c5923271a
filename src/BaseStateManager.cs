/*
 * Holds a current and a previous state of any type, and runs callbacks registered for one state or
 * for every state. The registration methods return the manager, so calls can be chained. Change
 * records the old state, stores the new one and fires the change callbacks. Update is meant to be
 * called repeatedly and runs the update callbacks for whatever state is current. The Enable flag
 * gates both Change and Update.
 */
using System;
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    public class BaseStateManager<EState>
    {
        /// <summary>
        /// Single catch-all change handler; a later OnChange(func) call replaces it rather than
        /// adding to it.
        /// </summary>
        private Action<EState> _stateFunction;
        protected Dictionary<EState, Action> _stateFunctions = new Dictionary<EState, Action>();
        private Action _stateUpdateFunction;
        protected Dictionary<EState, Action> _stateUpdateFunctions = new Dictionary<EState, Action>();

        protected EState _state;
        public EState State
        {
            get { return _state; }
        }

        protected EState _lastState;
        public EState LastState
        {
            get { return _lastState; }
        }


        bool _isFirst = true;
        public virtual BaseStateManager<EState> OnChange(Action<EState> func)
        {
            _stateFunction = func;
            return this;
        }

        public virtual BaseStateManager<EState> OnChange(EState state, Action func)
        {
            // Dictionary.Add throws ArgumentException if a handler for this state is already
            // registered, and the same holds for OnUpdate below.
            _stateFunctions.Add(state, func);
            return this;
        }

        public virtual BaseStateManager<EState> OnUpdate(Action func)
        {
            _stateUpdateFunction = func;
            return this;
        }
        public virtual BaseStateManager<EState> OnUpdate(EState state, Action func)
        {
            _stateUpdateFunctions.Add(state, func);
            return this;
        }
        public bool Enable { get; set; } = true;

        public virtual void Change(EState state)
        {
            // When disabled, the request is dropped entirely: State and LastState stay unchanged
            // and no handler runs.
            if (!Enable)
            {
                return;
            }
            _lastState = _state;

            _state = state;
            // On the very first Change, LastState is set equal to the new state instead of the
            // type's default, so a first Change(Idle) leaves State and LastState both Idle.
            if (_isFirst)
            {
                _lastState = _state;
                _isFirst = false;
            }

            // The catch-all handler runs before the state-specific one, and calling Change with
            // the current state runs both again.
            if (_stateFunction != null)
            {
                _stateFunction(_state);
            }

            Action func;
            if (_stateFunctions.TryGetValue(_state, out func))
            {
                func();
            }
        }

        public virtual void Update()
        {
            if (!Enable)
            {
                return;
            }
            if (_stateUpdateFunction != null)
            {
                _stateUpdateFunction();
            }
            Action func;
            // _state is read after the catch-all update has run, so if that handler called Change,
            // the new state's update handler runs in this same call.
            if (_stateUpdateFunctions.TryGetValue(_state, out func))
            {
                func();
            }
        }
    }
}
