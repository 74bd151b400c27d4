// Stand-in for AutoCAD: the host program that loads a plug-in and runs its commands typed on standard input.
using System;
using System.Collections.Generic;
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

            Type startType = plugin.GetCustomAttribute<ExtensionApplicationAttribute>().Type;
            IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(startType);
            try
            {
                application.Initialize();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetBaseException().Message);
            }

            // The commands are the static command methods of the start class.
            var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (MethodInfo method in startType.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                if (command != null)
                {
                    commands[command.GlobalName] = method;
                }
            }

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
                    method.Invoke(null, null);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.GetBaseException().Message);
                }
            }
            Console.WriteLine();

            application.Terminate();
            return 0;
        }
    }
}
