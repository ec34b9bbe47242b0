/*
 * Holds process-wide media-center service addresses: ServiceBase comes from configuration, while
 * the FileTransfer address is set only through SetAdress.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Net.Http;
using System.ServiceModel;


using System.Security.Cryptography;
using System.Windows.Media.TextFormatting;

namespace JaldaVo
{
    public static class MCSync
    {
        private static Uri Adress;

        /// <summary>
        /// Base address of the media-center services: the "MediaCenterService" setting of the
        /// application's configuration, or this machine.
        /// </summary>
        public static Uri ServiceBase
        {
            // The setting is read and parsed on each access, so a malformed configured value
            // throws UriFormatException here.
            get { return new Uri(System.Configuration.ConfigurationManager.AppSettings["MediaCenterService"] ?? "http://127.0.0.1:22688/"); }
        }
        public static void SetAdress(string uri)
        {
            // Only the value "local" is recognized, and any other string leaves the previous
            // address, or none, in place.
            if (uri == "local")
            {
                MCSync.Adress = new Uri("http://localhost:22688/FileTransfer.svc");
            }
        }
        public static Uri GetAdress()
        {
            // Returns null until SetAdress has stored an address with a host.
            if (Adress != null && !string.IsNullOrEmpty(Adress.Host))
            {
                return Adress;
            }
            return null;
        }
    }
}
