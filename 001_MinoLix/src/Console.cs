/*
 * Finds static methods marked with ConsoleAttribute in loaded assemblies whose full name starts
 * with "Assembly-CSharp" and keeps them as commands. ExecuteCommand takes a command line already
 * split into tokens. It looks up the first token by name, ignoring case, converts the remaining
 * tokens to the method's parameter types with TypeDescriptor converters, and invokes the method
 * with no instance. Init must run first; until then the list is empty and every command is
 * reported as not found.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.ComponentModel;
namespace MinoLix.Game {

internal class ConsoleAttribute : Attribute{
	public ConsoleAttribute ()
	{
		
	}
}

internal class Console : Sington<Console> {
	
	List<MethodInfo> m_Commands = new List<MethodInfo>();
	
	public void Init(){

		m_Commands.Clear();
		foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) 
        {
			if(assembly.FullName.StartsWith("Assembly-CSharp")){
				foreach (var type in assembly.GetTypes()) 
	            {
	                foreach (var method in type.GetMethods(BindingFlags.NonPublic|BindingFlags.Static|BindingFlags.Public))
	                {
	                    if (method.IsDefined(typeof(ConsoleAttribute)))
	                    {
	                        // Because names are matched ignoring case, "test" and "Test" collide.
	                        // The first method found, in assembly and type enumeration order, is
	                        // kept, and later ones only log a warning.
	                        if(GetExistCommand(method.Name)!=null)
	                        {
	                            UnityEngine.Debug.LogWarning(string.Format("Command named '{0}' is repeated, use the first one.",method.Name));
	                        }
	                        else
	                        {
	                            m_Commands.Add(method);
	                        }
	                     }
	                  }
	                }
			}
			
        }
	}
	
	[Console]
	private static void Test(string test)
	{
		UnityEngine.Debug.Log("Test Command: " + test);
	}

	public void ExecuteCommand(string[] args){
		
		if(args==null || args.Length < 1){
			UnityEngine.Debug.LogError("[Console.ExecuteCommand] invalid arguments.");
			return;
		}

		var command = GetExistCommand(args[0]);
		if(command == null){
			UnityEngine.Debug.LogWarning("[Console.ExecuteCommand] command " + args[0] + " is not found.");
			return;
		}

		var param = command.GetParameters();
		// A parameterless method runs only when no extra tokens are given. With extra tokens the
		// count check below fails and an error is logged.
		if(param == null || (param.Length == 0 && args.Length == 1)){
			command.Invoke(null, new object[]{});
			return;
		}
		else if(param.Length == args.Length - 1){
			try{
				object[] paramVar = new object[param.Length];
				for(var i = 0; i < param.Length; i++){
					var typeConv = TypeDescriptor.GetConverter(param[i].ParameterType);
					paramVar[i] = typeConv.ConvertFrom(args[i+1]);
				}
				command.Invoke(null, paramVar);
			}catch(Exception e){
				UnityEngine.Debug.LogError("[Console.ExecuteCommand] " + e.Message);
			}
		}else{
			UnityEngine.Debug.LogError("[Console.ExecuteCommand] arguments does not match.");
		}
	}


	MethodInfo GetExistCommand(string strCommand){
		return m_Commands.Find(delegate(MethodInfo info){
			return info.Name.Equals(strCommand,StringComparison.OrdinalIgnoreCase);
		});
	}
}
}
