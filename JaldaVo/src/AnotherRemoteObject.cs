/*
 * COM-visible object exposing a single read/write string property with a fixed default value.
 */
using System.Runtime.InteropServices;

namespace JaldaVo
{
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class AnotherRemoteObject
    {
        public string Prop { get; set; } = "AnotherRemoteObject.Prop";
    }
}
