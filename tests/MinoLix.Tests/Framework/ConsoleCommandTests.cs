/*
 * Reaches the game's Console type by reflection through the assembly that holds SystemManager. It
 * gets the singleton through a static Instance method on the base type, fills the command table
 * with Init, and then calls ExecuteCommand three times while LogCapture collects the log. The
 * three calls are a matching command, an unknown name, and a known command that is given no
 * argument.
 */
using System;
using System.Reflection;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// Console commands: Init finds the [Console] methods of Assembly-CSharp, ExecuteCommand runs
    /// them by name with converted arguments.
    /// </summary>
    public class ConsoleCommandTests
    {
        [Fact]
        public void CommandsRunByNameAndBadCallsAreLogged()
        {
            // Passing true makes GetType throw if the type is missing, so the test fails here
            // rather than later on a null.
            Type type = typeof(SystemManager).Assembly.GetType("MinoLix.Game.Console", true);
            // Instance is declared on the base type, not on Console, so it is looked up there.
            // Because it is static, it is invoked with a null target.
            object console = type.BaseType.GetMethod("Instance", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            MethodInfo execute = type.GetMethod("ExecuteCommand");
            type.GetMethod("Init").Invoke(console, null);

            using (LogCapture log = new LogCapture())
            {
                // The whole string array is one argument, so it is wrapped in object[]. Its first
                // element is the command name and the rest are the command's arguments.
                execute.Invoke(console, new object[] { new[] { "test", "hello" } });
                execute.Invoke(console, new object[] { new[] { "NoSuchCommand" } });
                // This name is found, so no not-found warning is logged for it. With the argument
                // missing, the call ends in the mismatch error checked below.
                execute.Invoke(console, new object[] { new[] { "Test" } });

                Assert.Contains("Test Command: hello", log.Text);
                Assert.Contains("Warning: [Console.ExecuteCommand] command NoSuchCommand is not found.", log.Text);
                Assert.Contains("Error: [Console.ExecuteCommand] arguments does not match.", log.Text);
            }
        }
    }
}
