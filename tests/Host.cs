using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    /// <summary>What the stand-ins printed during the last Start.</summary>
    public static string Printed;

    /// <summary>
    /// Boots the engine with PlayerPrefs in the file given, else in a new temporary one; returns the file.
    /// A device runs one boot a process: the handlers that the game's statics still hold from an earlier
    /// boot in this test process are dropped first.
    /// </summary>
    public static string Boot(string prefsPath = null)
    {
        DropStaticHandlers();
        prefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        EngineHost.Boot(prefsPath, 720, 1280);
        return prefsPath;
    }

    /// <summary>
    /// Runs the start on the PlayerPrefs file with the commands as its standard input; returns the screen
    /// it printed. The game stays live afterwards unless the commands quit it.
    /// </summary>
    public static string Start(string prefsPath, params string[] commands)
    {
        TextReader input = Console.In;
        TextWriter output = Console.Out, errors = Console.Error;
        var screen = new StringWriter();
        var printed = new StringWriter();
        DropStaticHandlers();
        Console.SetIn(new StringReader(string.Join("\n", commands)));
        Console.SetOut(screen);
        Console.SetError(printed);
        try
        {
            Program.Main(new[] { "--prefs", prefsPath });
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
            Console.SetError(errors);
        }
        Printed = printed.ToString();
        return screen.ToString();
    }

    static void DropStaticHandlers()
    {
        ClearStaticHandlers(typeof(BlockJam).Assembly, null);
        ClearStaticHandlers(typeof(PriveLio.Context.AdManager).Assembly, "PriveLio");
    }

    static void ClearStaticHandlers(Assembly assembly, string nameSpace)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.ContainsGenericParameters || (nameSpace != null && (type.Namespace == null || !type.Namespace.StartsWith(nameSpace))))
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, null);
                }
            }
        }
    }
}
