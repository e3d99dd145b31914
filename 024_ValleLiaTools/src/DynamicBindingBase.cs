/*
 * Gives derived wrappers late-bound access to objects by member name through Type.InvokeMember, so
 * Excel can be driven without compile-time Excel types. On COM objects InvokeMember dispatches by
 * name through IDispatch. Exceptions from property and method helpers propagate, which is why
 * callers wrap them in try/catch. The typed helpers return default(T) instead of throwing when the
 * result is not a T. BindMethodToAppEvent finds a non-public instance method of the runtime type
 * by name and passes it, with the target and event name, to AddEventHandler.
 */
using System;
using System.Reflection;

/// <summary>
/// DynamicBindingBase 
/// </summary>
namespace ValleLia.Tools
{
    #region 共通基底クラス
    //------------------
    // クラス
    //------------------
    public partial class DynamicBindingBase
    {
        #region 継承先から使用可能の処理
        //---------------
        // DynamicBinding処理
        //---------------
        protected bool BindMethodToAppEvent(Object target, String eventName, String funcName)
        {
            try
            {
                // GetType() returns the runtime derived type, so the handler must be a non-public
                // instance method declared there. Public methods are not found. Overloads with the
                // same name make GetMethod throw, which ends in false.
                MethodInfo memberInfo = GetType().GetMethod(funcName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (memberInfo != null)
                {
                    return AddEventHandler(target, eventName, memberInfo);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
        #endregion

        #region プロパティ                    
        //-----------------
        // プロパティのget
        //-----------------
        protected T GetPropertyGetter<T>(Object target, String name)
        {
            // A null target throws NullReferenceException, and an unknown member name throws. Both
            // reach the caller.
            Object prop = target.GetType().InvokeMember(name,
                                                        BindingFlags.GetProperty,
                                                        null,
                                                        target,
                                                        null);
            // Example: Saved returns a boxed bool, which is unboxed. A null or differently typed
            // result gives false for bool and null for string.
            if (typeof(T).IsInstanceOfType(prop))
            {
                return (T)prop;
            }
            return default(T);
        }
        //----------------
        // プロパティのset
        //----------------
        protected void SetPropertySetter<T>(Object target, String name, T value)
        {
            // The value is boxed into a one-element argument array, the form InvokeMember expects
            // for a property set.
            Object[] propArgs = { value };
            target.GetType().InvokeMember(name,
                                                        BindingFlags.SetProperty,
                                                        null,
                                                        target,
                                                        propArgs);
        }
        #endregion

        #region メソッド
        //-----------------
        // void CallMethod(...)
        // 対象オブジェクトのメソッド(void)の呼び出し
        //-----------------
        protected void CallMethod(Object target, String functionName)
        {
            // Null arguments mean a parameterless call; any return value is discarded.
            target.GetType().InvokeMember(functionName,
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        target,
                                                        null);
        }

        protected void CallMethod(Object target, String functionName, params Object[] args)
        {
            // With params, a caller that passes an object array supplies its elements as the
            // individual arguments.
            target.GetType().InvokeMember(functionName,
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        target,
                                                        args);
        }

        //-----------------
        // T CallMethod<T>(...)
        // 対象オブジェクトのメソッド(T)の呼び出し
        //-----------------
        protected T CallMethod<T>(Object target, String functionName)
        {
            Object ret = target.GetType().InvokeMember(functionName,
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        target,
                                                        null);
            // A null result, as from a void member, gives default(T).
            if (typeof(T).IsInstanceOfType(ret))
            {
                return (T)ret;
            }
            return default(T);
        }

        protected T CallMethod<T>(Object target, String functionName, params Object[] args)
        {
            Object ret = target.GetType().InvokeMember(functionName,
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        target,
                                                        args);
            if (typeof(T).IsInstanceOfType(ret))
            {
                return (T)ret;
            }
            return default(T);
        }
        #endregion
    }
    #endregion
}
