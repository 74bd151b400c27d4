// Stand-in for AutoCAD: the host program that loads a plug-in and runs its commands typed on standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Usage: AutoCAD.exe plugin.dll. Each line of standard input is a command name; commands
    /// read their own prompts from the same input.
    /// </summary>
    internal static class Host
    {
        public static int Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(args[0]);

            ExtensionApplicationAttribute start = plugin.GetCustomAttribute<ExtensionApplicationAttribute>();
            Type startType = start != null
                ? start.Type
                : plugin.GetExportedTypes().FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t)
                    && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            IExtensionApplication application = null;
            if (startType != null)
            {
                application = (IExtensionApplication)Activator.CreateInstance(startType);
                try
                {
                    application.Initialize();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.GetBaseException().Message);
                }
            }

            var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            // The commands are those of the start class, or of every type when there is none.
            foreach (Type type in startType != null ? new[] { startType } : plugin.GetExportedTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null)
                    {
                        commands[command.GlobalName] = method;
                    }
                }
            }

            // One instance per class of instance command methods, made at its first command.
            var instances = new Dictionary<Type, object>();
            while (true)
            {
                Console.Write("Command: ");
                string line = Console.In.ReadLine();
                if (line == null)
                {
                    break;
                }
                string name = line.Trim();
                if (name.Length == 0)
                {
                    continue;
                }

                MethodInfo method;
                if (!commands.TryGetValue(name, out method))
                {
                    Console.WriteLine("Unknown command: " + name);
                    continue;
                }
                try
                {
                    object target = null;
                    if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out target))
                    {
                        target = Activator.CreateInstance(method.DeclaringType);
                        instances.Add(method.DeclaringType, target);
                    }
                    method.Invoke(target, null);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.GetBaseException().Message);
                }
            }
            Console.WriteLine();

            if (application != null)
            {
                application.Terminate();
            }
            return 0;
        }
    }
}
