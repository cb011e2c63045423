// Test helper: runs a test's body in a fresh load of the game and the engine stand-in, so each test starts
// with fresh statics as a Unity play session does after its domain reload.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

static class World
{
    /// <summary>
    /// Runs the static method given in a new load context holding its own Game, Stubs and Host. Arguments
    /// and the result cross the boundary, so they are of the framework's own types.
    /// </summary>
    public static void Run(Action body)
    {
        Call(body);
    }

    public static TResult Run<T, TResult>(Func<T, TResult> body, T argument)
    {
        return (TResult)Call(body, argument);
    }

    private static object Call(Delegate body, params object[] arguments)
    {
        MethodInfo method = body.Method;
        var context = new IsolatedContext();
        try
        {
            Assembly tests = context.LoadFromAssemblyPath(method.DeclaringType.Assembly.Location);
            return tests.GetType(method.DeclaringType.FullName, true)
                .GetMethod(method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, arguments);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
        finally
        {
            context.Unload();
        }
    }

    /// <summary>
    /// A folder of its own for the persistent data of one test.
    /// </summary>
    public static string TempFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    private class IsolatedContext : AssemblyLoadContext
    {
        public IsolatedContext() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            bool own = name.Name == "Game" || name.Name == "Stubs" || name.Name == "Host" || name.Name == "Game.Tests";
            return own && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }
}
