// Stand-in for the .NET Framework's InstallUtil. Mono's installutil gives an installer neither its Context
// nor the /name=value parameters of the command line, so a setup action that reads Context.Parameters
// cannot run under it. This one does what InstallUtil does for an install: installutil [/name=value ...] ASSEMBLY
// runs Install, then Commit, of each installer class marked [RunInstaller(true)], with those parameters.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

static class InstallUtil
{
    static int Main(string[] args)
    {
        string path = args.LastOrDefault(a => !a.StartsWith("/") && !a.StartsWith("-"));
        if (path == null)
        {
            Console.Error.WriteLine("Usage: installutil [/name=value ...] ASSEMBLY");
            return 1;
        }
        Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(path));
        foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Installer)) && !t.IsAbstract))
        {
            var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (run == null || !run.RunInstaller) continue;
            var installer = (Installer)Activator.CreateInstance(type);
            // Mono's InstallContext leaves its Parameters empty, so they are filled here as InstallUtil fills them.
            installer.Context = new InstallContext();
            foreach (string argument in args.Where(a => a != path && a.Contains("=")))
            {
                installer.Context.Parameters[argument.TrimStart('/', '-').Split('=')[0]] = argument.Substring(argument.IndexOf('=') + 1);
            }
            var state = new Hashtable();
            Console.WriteLine("Installing " + type.FullName);
            installer.Install(state);
            installer.Commit(state);
        }
        Console.WriteLine("The install has completed.");
        return 0;
    }
}
