/*
 * Attaches a method of this instance to a named event of another object, found by reflection among
 * its public and non-public instance events.
 */
using System;
using System.Reflection;

namespace ValleLia.Tools
{
    public partial class DynamicBindingBase
    {
        /// <summary>
        /// target のイベント eventName に、このインスタンスのメソッド method をハンドラとして登録する。
        /// イベントが無いときは false。
        /// </summary>
        private bool AddEventHandler(Object target, String eventName, MethodInfo method)
        {
            if (target == null) return false;
            EventInfo eventInfo = target.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (eventInfo == null) return false;
            // The delegate is bound to this instance, so the method must be an instance method
            // compatible with the event's handler type; otherwise CreateDelegate throws
            // ArgumentException.
            Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            eventInfo.AddEventHandler(target, handler);
            return true;
        }
    }
}
