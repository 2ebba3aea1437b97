/*
 * Keeps one static table for each type argument T, mapping a string key to a multicast
 * ListenerDel<T>, and calls that delegate with the key and the payload when the key is dispatched.
 * A listener can be appended once per key, or it can replace everything under the key. A key is
 * dropped once its delegate becomes empty. CommonFlowEventMonitor exposes the same table for
 * CEventObj through instance methods, so all of its instances share one set of listeners.
 */
using System;
using System.Collections.Generic;

namespace CommonWorkFlow
{
    public class CEventMonitor<T>
    {
        /// <summary>
        /// The table is static per closed generic type, so CEventMonitor&lt;CEventObj&gt; and
        /// CEventMonitor&lt;int&gt; never see each other's listeners.
        /// </summary>
        private static readonly Dictionary<string, ListenerDel<T>> _listeners = new Dictionary<string, ListenerDel<T>>();

        public static void DisPatchEvent(string keyName, T cEventObj)
        {
            if (!_listeners.ContainsKey(keyName))
            {
                return;
            }

            // An unknown key is ignored. Listeners run in the order they were added, and an
            // exception in one stops the rest and reaches the caller.
            _listeners[keyName](keyName, cEventObj);
        }

        public static void InvokeEvent(string keyName, T cEventObj)
        {
            if (!_listeners.ContainsKey(keyName))
            {
                return;
            }
            // Behaves the same as DisPatchEvent.
            _listeners[keyName](keyName, cEventObj);
        }

        public static bool HasEventListener(string type)
        {
            return _listeners.ContainsKey(type);
        }

        public static void AddEventListener(string type, ListenerDel<T> listener)
        {
            if (_listeners.ContainsKey(type))
            {
                // The invocation list is scanned so the same delegate is never added twice under
                // one key; for example, adding handler A twice leaves a list holding A once.
                Delegate[] delegates = _listeners[type].GetInvocationList();
                int didx = 0;
                for (int iLength = delegates.Length; didx < iLength; didx++)
                {
                    if (listener == delegates[didx] as ListenerDel<T>)
                    {
                        return;
                    }
                }

                _listeners[type] = (ListenerDel<T>)Delegate.Combine(_listeners[type], listener);
            }
            else
            {
                _listeners.Add(type, listener);
            }
        }

        public static void AddKeyEventListener(string type, ListenerDel<T> listener)
        {
            // Unlike AddEventListener, this overwrites whatever was registered, so afterwards only
            // this listener answers the key.
            if (_listeners.ContainsKey(type)) _listeners[type] = listener;
            else _listeners.Add(type, listener);
        }

        public static void RemoveEventListener(string type, ListenerDel<T> listener)
        {
            if (!_listeners.ContainsKey(type))
            {
                return;
            }

            Delegate[] delegates = _listeners[type].GetInvocationList();
            int didx = 0;
            for (int iLength = delegates.Length; didx < iLength; didx++)
            {
                if (listener == delegates[didx] as ListenerDel<T>)
                {
                    // Delegate.Remove returns null when the last listener is taken out, and that
                    // null is what the check below looks for.
                    _listeners[type] = (ListenerDel<T>)Delegate.Remove(_listeners[type], listener);
                    break;
                }
            }

            // Without dropping the emptied key, ContainsKey would still pass on dispatch and
            // invoking the null delegate would throw.
            if (_listeners[type] == null)
            {
                _listeners.Remove(type);
            }
        }

        /// <summary>
        /// Removes every listener under the key, whoever added it.
        /// </summary>
        public static void RemoveKeyEventListener(string type)
        {
            if (!_listeners.ContainsKey(type))
            {
                return;
            }
            if (_listeners.ContainsKey(type))
            {
                _listeners.Remove(type);
            }
        }
    }

    public class CommonFlowEventMonitor : CEventMonitor<CEventObj>, IEventMonitor<CEventObj>
    {
        private CommonFlowEventMonitor _ins;
        private CEventObj _mCEventObj;

        public CommonFlowEventMonitor()
        {
            _ins = this;

            _mCEventObj = new CEventObj();
        }

        public  void AddDBEventListener(string keyName, ListenerDel<CEventObj> listener)
        {
            AddEventListener(keyName, listener);
        }

        public  void AddDBKeyEventListener(string keyName, ListenerDel<CEventObj> listener)
        {
            AddKeyEventListener(keyName, listener);
        }

        public  void DispatchDBEvent(string keyName, CEventObj cEventObj)
        {
            // A null key is a no-op here, because Dictionary.ContainsKey throws
            // ArgumentNullException on null.
            if(keyName == null) return;

            DisPatchEvent(keyName, cEventObj);
        }

        public  void InvokeDBEvent(string keyName, CEventObj cEventObj)
        {
            InvokeEvent(keyName,cEventObj);
        }

        public bool HasDBEventListent(string keyName)
        {
            return CEventMonitor<CEventObj>.HasEventListener(keyName);
        }

        public  void RemoveDBEventListener(string keyName, ListenerDel<CEventObj> listener)
        {
            RemoveEventListener(keyName, listener);
        }


        public  void RemoveDBKeyEventListener(string keyName)
        {
            RemoveKeyEventListener(keyName);
        }
    }
    public class CEventObj
    {
        public int PlayerID;
        public string KeyName;
        public Callback EventType0;
    }
}
