/*
 * Registers a one-shot resolve handler that reloads a failed assembly with the given short name
 * under the given version, public key token and invariant culture.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace JaldaVo
{

	public class StartUp
	{

		public static void RedirectAssembly(string shortName, Version targetVersion, string publicKeyToken)
		{
			ResolveEventHandler handler = null;
			handler = delegate (object sender, ResolveEventArgs args)
			{
				AssemblyName requestedAssembly = new AssemblyName(args.Name);
                if (requestedAssembly.Name != shortName)
                {
					return null;
                }

				requestedAssembly.Version = targetVersion;
				// Parsing a placeholder name turns the token's hex string into the byte array
				// SetPublicKeyToken needs.
				requestedAssembly.SetPublicKeyToken(new AssemblyName("x, PublicKeyToken=" + publicKeyToken).GetPublicKeyToken());
				requestedAssembly.CultureInfo = CultureInfo.InvariantCulture;
				// Unsubscribing before loading keeps a failed Assembly.Load from re-entering this
				// handler.
				AppDomain.CurrentDomain.AssemblyResolve -= handler;
				return Assembly.Load(requestedAssembly);
			};
			AppDomain.CurrentDomain.AssemblyResolve += handler;
		}

	}
}
