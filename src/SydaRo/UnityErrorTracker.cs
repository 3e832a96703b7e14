/*
 * Listens to Unity's log stream and reports errors and exceptions through OnLogError, each
 * distinct stack trace only once per instance. The component subscribes while it is enabled and
 * unsubscribes when it is disabled. Asserts, warnings and plain messages go to handlers with empty
 * bodies, so only the Error and Exception cases can reach subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SydaRo
{
    public class UnityErrorTracker : CrossSceneSingelton<UnityErrorTracker>
    {
        private bool _inited = false;

        /// <summary>
        /// This list grows with every new stack trace and nothing here clears it, so a trace
        /// reported once stays suppressed for the life of the instance.
        /// </summary>
        private List<string> errors = new List<string>();

        /// <summary>
        /// Starting with an empty handler means the event is never a null delegate when it is
        /// invoked.
        /// </summary>
        public event Action<string, string, string> OnLogError = (type, error, stackTrace) => { };

        public void Init()
        {
            if (_inited) return;
            _inited = true;
        }

        void OnEnable()
        {
            Application.logMessageReceived += OnLog;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Assert:
                    LogAssertion(condition, stackTrace);
                    break;
                case LogType.Error:
                    LogError(condition, stackTrace);
                    break;
                case LogType.Exception:
                    LogException(condition, stackTrace);
                    break;
                case LogType.Warning:
                    LogWarning(condition, stackTrace);
                    break;
                case LogType.Log:
                    LogMessage(condition, stackTrace);
                    break;
            }
        }

        private void LogAssertion(string condition, string stackTrace)
        {
        }

        void LogException(string condition, string stackTrace)
        {
            if (isDublicateError(stackTrace)) return;
            OnLogError?.Invoke(ERROR_TYPE.EXCEPTION.ToString(), condition, stackTrace);
        }

        void LogError(string condition, string stackTrace)
        {
            if (isDublicateError(stackTrace)) return;
            OnLogError?.Invoke(ERROR_TYPE.ERROR.ToString(), condition, stackTrace);
        }

        void LogWarning(string condition, string stackTrace)
        {
        }

        void LogMessage(string condition, string stackTrace)
        {
        }

        /// <summary>
        /// The lookup and the insert happen together: the first call for a trace records it and
        /// returns false, and later calls return true. Two different messages with the same stack
        /// trace therefore count as duplicates.
        /// </summary>
        private bool isDublicateError(string stackTrace)
        {
            if (errors.Contains(stackTrace))
                return true;

            errors.Add(stackTrace);

            return false;
        }
    }
}
