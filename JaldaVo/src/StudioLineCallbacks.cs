using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JaldaVo
{
    /// <summary>
    /// One registered native callback. The callers below use only Func; Class and Param are just
    /// stored.
    /// </summary>
    public class funcs
    {
        public string Name { get; set; }
        public IntPtr Func { get; set; }
        public IntPtr Class { get; set; }
        public IntPtr Param { get; set; }
    }

    internal static class StudioLineCallbacks
    {
        /// <summary>
        /// Lookups use the default string comparer, so names are case-sensitive. Access is not
        /// synchronized.
        /// </summary>
        private static Dictionary<string, funcs> funcDict = new Dictionary<string, funcs>();

        /// <summary>
        /// Delegates for various function types.
        /// </summary>
        private delegate void voidCFuncDelegate(IntPtr Arg);

        private delegate void voidIntArrayFuncDelegate(IntPtr Arg, int l);

        private delegate int intCFuncDelegate(IntPtr Arg);

        private delegate IntPtr strCFuncDelegate(IntPtr Arg);

        private delegate IntPtr strCFuncDelegate4P(long ID, IntPtr Param1, IntPtr Param2, IntPtr Param3);

        private delegate IntPtr strCFuncDelegateInt(long ID);

        private delegate IntPtr strCFuncDelegateNoParam();

        private delegate byte[] baCFuncDelegate(IntPtr Arg);

        /// <summary>
        /// Adds a function to the dictionary.
        /// </summary>
        /// <param name="name">The name of the function.</param>
        /// <param name="func">The pointer to the function.</param>
        /// <param name="holderClass">The class holding the function.</param>
        /// <param name="args">The arguments for the function.</param>
        public static void AddCallBack(string name, IntPtr func, IntPtr holderClass, IntPtr args)
        {
            // Dictionary.Add throws on a duplicate name, so each name can be registered only once.
            // A null name also throws.
            funcDict.Add(name, new funcs { Name = name, Func = func, Class = holderClass, Param = args });
        }

        /// <summary>
        /// Retrieves a function from the dictionary by name.
        /// </summary>
        /// <param name="Name">The name of the function to retrieve.</param>
        /// <returns>The function if found; otherwise, null.</returns>
        public static funcs Get(string Name)
        {
            // A null Name throws. An unknown name returns null, and then every caller here does
            // nothing or returns IntPtr.Zero.
            return funcDict.ContainsKey(Name) ? funcDict[Name] : null;
        }

        /// <summary>
        /// Calls a function that takes a string parameter.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="Param">The string parameter.</param>
        public static void CallFunc(string Name, string Param)
        {
            var func = Get(Name);
            if (func != null)
            {
                // The native function must match this signature, one pointer in and one pointer
                // out. Without an UnmanagedFunctionPointer attribute, the delegate uses the
                // platform default calling convention. A mismatch is not detected.
                var funcDel = (strCFuncDelegate)Marshal.GetDelegateForFunctionPointer(func.Func, typeof(strCFuncDelegate));
                // The BSTR is allocated here and freed right after the call, so the callee must
                // not keep or free it. A null string is passed as a null pointer. The returned
                // pointer is ignored.
                IntPtr param = Param != null ? Marshal.StringToBSTR(Param) : IntPtr.Zero;
                funcDel(param);
                Marshal.FreeBSTR(param);
            }
        }

        /// <summary>
        /// Calls a function that takes an IntPtr parameter.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="Param">The IntPtr parameter.</param>
        public static void CallFunc(string Name, IntPtr Param)
        {
            var func = Get(Name);
            if (func != null)
            {
                var funcDel = (strCFuncDelegate)Marshal.GetDelegateForFunctionPointer(func.Func, typeof(strCFuncDelegate));
                // The pointer is passed through unchanged and stays owned by the caller.
                funcDel(Param);
            }
        }

        /// <summary>
        /// Calls a function that takes an IntPtr parameter and returns an IntPtr.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="Param">The IntPtr parameter.</param>
        /// <returns>The IntPtr result from the function call.</returns>
        public static IntPtr CallFuncP(string Name, IntPtr Param)
        {
            var func = Get(Name);
            if (func != null)
            {
                var funcDel = (strCFuncDelegate)Marshal.GetDelegateForFunctionPointer(func.Func, typeof(strCFuncDelegate));
                return funcDel(Param);
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// Calls a function that takes an int array and length as parameters.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="array">The integer array parameter.</param>
        /// <param name="length">The length of the array.</param>
        public static void CallFuncIntArray(string Name, int[] array, int length)
        {
            var func = Get(Name);
            if (func != null)
            {
                var funcDel = (voidIntArrayFuncDelegate)Marshal.GetDelegateForFunctionPointer(func.Func, typeof(voidIntArrayFuncDelegate));
                // Copies array.Length ints of 4 bytes each, so 3 ints go into a 16-byte block. The
                // length argument is passed separately and is not compared with array.Length. The
                // block is freed after the call, so the callee must not keep it.
                IntPtr ptr = Marshal.AllocHGlobal((array.Length * 4) + 4);
                Marshal.Copy(array, 0, ptr, array.Length);
                funcDel(ptr, length);
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Calls a function that takes a long integer and returns an IntPtr.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="id">The long integer parameter.</param>
        /// <returns>The IntPtr result from the function call.</returns>
        public static IntPtr CallFuncInt(string Name, long id)
        {
            var func = Get(Name);
            if (func != null)
            {
                // long is always 64 bits, so the native side must take a 64-bit integer on every
                // platform.
                var funcDel = Marshal.GetDelegateForFunctionPointer<strCFuncDelegateInt>(func.Func);
                return funcDel(id);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Calls a function that takes a long integer and returns an IntPtr, as CallFuncInt does.
        /// </summary>
        public static IntPtr CallFuncLong(string Name, long id)
        {
            return CallFuncInt(Name, id);
        }


        /// <summary>
        /// Calls a function that takes a long integer and three strings as parameters and returns an IntPtr.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <param name="id">The long integer parameter.</param>
        /// <param name="Param1">The first string parameter.</param>
        /// <param name="Param2">The second string parameter.</param>
        /// <param name="Param3">The third string parameter.</param>
        /// <returns>The IntPtr result from the function call.</returns>
        public static IntPtr CallFuncintParam(string Name, long id, string Param1, string Param2 = null, string Param3 = null)
        {
            var func = Get(Name);
            if (func != null)
            {
                // All three BSTRs are freed after the call. The result is returned untouched, and
                // its ownership follows the native function's rules.
                var funcDel = Marshal.GetDelegateForFunctionPointer<strCFuncDelegate4P>(func.Func);

                // Allocate BSTR strings for the parameters
                IntPtr param1 = Param1 != null ? Marshal.StringToBSTR(Param1) : IntPtr.Zero;
                IntPtr param2 = Param2 != null ? Marshal.StringToBSTR(Param2) : IntPtr.Zero;
                IntPtr param3 = Param3 != null ? Marshal.StringToBSTR(Param3) : IntPtr.Zero;

                // Invoke the function with the marshaled parameters
                IntPtr result = funcDel(id, param1, param2, param3);

                // Free the allocated BSTR strings
                Marshal.FreeBSTR(param1);
                Marshal.FreeBSTR(param2);
                Marshal.FreeBSTR(param3);

                return result;
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// Calls a function that takes no parameters and returns an IntPtr.
        /// </summary>
        /// <param name="Name">The name of the function to call.</param>
        /// <returns>The IntPtr result from the function call.</returns>
        public static IntPtr CallFunc(string Name)
        {
            var func = Get(Name);
            if (func != null)
            {
                // The returned pointer is passed back as is, and IntPtr.Zero also means the name
                // was not registered.
                var funcDel = (strCFuncDelegateNoParam)Marshal.GetDelegateForFunctionPointer(func.Func, typeof(strCFuncDelegateNoParam));
                return funcDel();
            }
            return IntPtr.Zero;
        }
    }
}
