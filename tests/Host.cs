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

    /// <summary>The start's Run, which plays one command.</summary>
    static readonly MethodInfo ProgramRun = typeof(Program).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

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
        TextWriter output = Console.Out;
        var screen = new StringWriter();
        DropStaticHandlers();
        Console.SetIn(new StringReader(string.Join("\n", commands)));
        Console.SetOut(screen);
        try
        {
            Printed = Errors(() => Program.Main(new[] { "--prefs", prefsPath }));
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        return screen.ToString();
    }

    /// <summary>Runs commands of the start on the live game; returns what the stand-ins printed.</summary>
    public static string Run(params string[] commands)
    {
        return Errors(() =>
        {
            foreach (string command in commands)
            {
                ProgramRun.Invoke(null, new object[] { command.Split(' ') });
            }
        });
    }

    /// <summary>Runs the action; returns what it printed to standard error.</summary>
    static string Errors(Action action)
    {
        TextWriter errors = Console.Error;
        var printed = new StringWriter();
        Console.SetError(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(errors);
        }
        return printed.ToString();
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
