/*
 * Exposes a COM-visible bridge that parses a JSON string with Newtonsoft.Json and forwards the
 * parsed object, typed as dynamic, to the assigned MCBrowse's DoCaller. mcBrowse must be set
 * before either method is called.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace JaldaVo
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class BridgeAddRemoteObject
    {
        public MCBrowse mcBrowse
        {
            get;
            set;
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public async void Call(string jsonObj)
        {
            // Because this method is async void, any failure, including bad JSON, is only written
            // to debug output and never reaches the caller.
            try
            {
                var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(jsonObj);
                await mcBrowse.DoCaller((dynamic)obj);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public async Task<string> CallR(string jsonObj)
        {
            var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(jsonObj);
            // Unlike Call, errors propagate through the returned task, and the dynamic result is
            // converted to string on return.
            dynamic b = await mcBrowse.DoCaller((dynamic)obj);
            return b;
        }
    }
}
