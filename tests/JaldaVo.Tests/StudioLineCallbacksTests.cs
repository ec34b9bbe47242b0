/*
 * Registers managed delegates as native function pointers in the static StudioLineCallbacks
 * registry, then calls them by name through its CallFunc variants to check which arguments arrive
 * and what comes back. Register rebinds each test lambda to one of the library's non-public nested
 * delegate types, so the pointer has the signature the library expects. Unknown names must call
 * nothing and yield zero.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class StudioLineCallbacksTests
    {
        private delegate IntPtr PtrFunc(IntPtr arg);
        private delegate void IntArrayFunc(IntPtr arg, int length);
        /// <summary>
        /// These are the test-side shapes of the library's delegates; CreateDelegate below needs
        /// the same parameter and return types.
        /// </summary>
        private delegate IntPtr FourParamFunc(long id, IntPtr p1, IntPtr p2, IntPtr p3);

        // The delegates stay referenced for the whole test so that their thunks stay alive.
        private static readonly List<Delegate> keepAlive = new List<Delegate>();

        // The callee is built as the library's own private delegate type, as a native function
        // of that signature would be seen from managed code (Mono hands the same delegate back).
        private static string Register(Delegate callee, string delegateType)
        {
            Type t = typeof(StudioLineCallbacks).GetNestedType(delegateType, BindingFlags.NonPublic);
            Delegate d = Delegate.CreateDelegate(t, callee.Target, callee.Method);
            // A fresh Guid for each registration keeps names unique in the shared static registry
            // across tests.
            string name = "cb" + Guid.NewGuid().ToString("N");
            keepAlive.Add(d);
            StudioLineCallbacks.AddCallBack(name, Marshal.GetFunctionPointerForDelegate(d), IntPtr.Zero, IntPtr.Zero);
            return name;
        }

        [Fact]
        public void CallFunc_passes_the_text_as_a_bstr()
        {
            string received = null;
            // The non-ASCII text checks that the characters come through the BSTR passing
            // unchanged.
            string name = Register(new PtrFunc(p => { received = Marshal.PtrToStringBSTR(p); return IntPtr.Zero; }), "strCFuncDelegate");
            StudioLineCallbacks.CallFunc(name, "Grüße aus dem Bild");
            Assert.Equal("Grüße aus dem Bild", received);
        }

        [Fact]
        public void CallFuncP_returns_what_the_callee_returns()
        {
            // The callee adds 5 to the pointer it gets, so 42 must come back as 47.
            string name = Register(new PtrFunc(p => p + 5), "strCFuncDelegate");
            Assert.Equal(new IntPtr(47), StudioLineCallbacks.CallFuncP(name, new IntPtr(42)));
        }

        [Fact]
        public void CallFuncIntArray_hands_over_the_ints_and_the_length()
        {
            int[] seen = null;
            int seenLength = -1;
            string name = Register(new IntArrayFunc((p, len) =>
            {
                seenLength = len;
                seen = new int[len];
                Marshal.Copy(p, seen, 0, len);
            }), "voidIntArrayFuncDelegate");
            // The length is passed separately, and the callee copies exactly that many ints from
            // the pointer.
            StudioLineCallbacks.CallFuncIntArray(name, new[] { 7, -3, 1000 }, 3);
            Assert.Equal(3, seenLength);
            Assert.Equal(new[] { 7, -3, 1000 }, seen);
        }

        [Fact]
        public void CallFuncintParam_passes_id_and_strings_and_null_as_null_pointer()
        {
            long seenId = 0;
            string s1 = null, s2 = null;
            // It starts non-zero, so the final check proves the callee received IntPtr.Zero for
            // null.
            IntPtr p3Seen = new IntPtr(1);
            string name = Register(new FourParamFunc((id, p1, p2, p3) =>
            {
                seenId = id;
                s1 = Marshal.PtrToStringBSTR(p1);
                s2 = Marshal.PtrToStringBSTR(p2);
                p3Seen = p3;
                return new IntPtr(99);
            }), "strCFuncDelegate4P");
            // 123456789012 exceeds the 32-bit range, so an id cut down to 32 bits would show up as
            // a mismatch.
            IntPtr result = StudioLineCallbacks.CallFuncintParam(name, 123456789012L, "first", "second", null);
            Assert.Equal(new IntPtr(99), result);
            Assert.Equal(123456789012L, seenId);
            Assert.Equal("first", s1);
            Assert.Equal("second", s2);
            Assert.Equal(IntPtr.Zero, p3Seen);
        }

        [Fact]
        public void Unknown_name_calls_nothing_and_returns_zero()
        {
            Assert.Null(StudioLineCallbacks.Get("not registered"));
            Assert.Equal(IntPtr.Zero, StudioLineCallbacks.CallFuncP("not registered", new IntPtr(3)));
            Assert.Equal(IntPtr.Zero, StudioLineCallbacks.CallFunc("not registered"));
            // The void overload has nothing to return; it only has to complete without throwing.
            StudioLineCallbacks.CallFunc("not registered", "text");
        }
    }
}
