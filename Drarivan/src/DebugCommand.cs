/*
 * Builds a registry of debug commands once, in the static constructor, from the public static
 * methods of NyankoDebugCommands that carry DebugCommandAttribute, keyed by command name and
 * separately by alias. RunCommand resolves a typed name against names first and aliases second,
 * converts the string arguments to the parameter types and invokes the method, returning its
 * result. The GUI uses GetCommands, GetCommandString and GetAliases to list and filter commands.
 * Registration errors surface as exceptions from the type initializer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

public static class DebugCommand {
	private static readonly BindingFlags methodBindingFlags = 	BindingFlags.Public |
																BindingFlags.Static;

	// Use Dictionary instead of HashSet: http://bugzilla.xamarin.com/show_bug.cgi?id=8173
	private static Dictionary<string, MethodInfo> cachedMethods = new Dictionary<string, MethodInfo>();
	private static Dictionary<string, MethodInfo> aliasMethods = new Dictionary<string, MethodInfo>();
    

    static DebugCommand() {
		MethodInfo[] methods = FindMethodsFromAssemblies();
		foreach (var method in methods) {
			DebugCommandAttribute attr = GetDebugCommandAttribute(method);
			// Dictionary.Add throws on a repeated command name or alias, and any exception here
			// leaves the whole type unusable through a TypeInitializationException; names and
			// aliases live in separate dictionaries, so a name equal to another command's alias
			// does not clash.
			cachedMethods.Add(attr.command, method);

			if (attr.aliases != null) {
				foreach (string alias in attr.aliases) {
					aliasMethods.Add(alias, method);
				}
			}
		}
    }

	public static object RunCommand(string command, string[] args) {
		MethodInfo commandMethod;
		// Exact command names win over aliases; an unknown name returns null, the same as a
		// command that itself returns null.
		if (cachedMethods.TryGetValue(command, out commandMethod)) {
			return InvokeMethod(commandMethod, args);
		} else if (aliasMethods.TryGetValue(command, out commandMethod)) {
			return InvokeMethod(commandMethod, args);
		}
		return null;
	}

	public static IEnumerable<string> GetCommands() {
		return cachedMethods.Keys.OrderBy(command => command);
	}

	public static string GetCommandString(string command) {
		MethodInfo commandMethod;
		if (cachedMethods.TryGetValue(command, out commandMethod)) {
			var attr = GetDebugCommandAttribute(commandMethod);
			var sb = new StringBuilder();
			sb.Append(command);

			var argi = 0;
			foreach (var param in commandMethod.GetParameters()) {
				sb.Append(" ");
				sb.AppendFormat("<{0}>", param.Name);
				argi += 1;
			}

			// E.g. a command "foo" with parameter n and one alias "f" renders as "foo <n>", then a
			// tab-indented description line and "Alias: f".
			sb.AppendFormat("\n\t{0}", attr.description ?? "No description.");

			if (attr.aliases != null) {
				if (attr.aliases.Length >= 2) {
					sb.AppendFormat("\n\tAliases: {0}", string.Join(", ", attr.aliases));
				} else if (attr.aliases.Length >= 1) {
					sb.AppendFormat("\n\tAlias: " + attr.aliases.First());
				}
			}

			return sb.ToString();
		}
		return null;
	}

	public static IEnumerable<string> GetAliases(string command) {
		MethodInfo commandMethod;
		if (cachedMethods.TryGetValue(command, out commandMethod)) {
			var attr = GetDebugCommandAttribute(commandMethod);
			if (attr.aliases != null)
                return attr.aliases;
        }
		return Enumerable.Empty<string>();
	}

	private static MethodInfo[] FindMethodsFromAssemblies() {
        List<MethodInfo> commandMethodInfos = new List<MethodInfo>();
        
		System.Type type = typeof(NyankoDebugCommands);
		foreach (MethodInfo m in type.GetMethods(methodBindingFlags)) {
			DebugCommandAttribute attr = GetDebugCommandAttribute(m);
			if (attr == null)
				continue;

			if (!m.IsStatic) {
				throw new System.InvalidOperationException("Debug command method must be static: " + GetMethodName(m));
			}

			// Generic methods are rejected because Invoke cannot call them without type arguments.
			if (m.IsGenericMethod) {
				throw new System.InvalidOperationException("Debug command method must be non-generic: " + GetMethodName(m));
			}

			commandMethodInfos.Add(m);
		}
        
        return commandMethodInfos.ToArray(); 
	}

	private static object InvokeMethod(MethodInfo method, string[] args) {
		List<object> converted = new List<object>();

		var argi = 0;
		// Arguments match parameters by position and go through Convert.ChangeType, so "5" becomes
		// 5 for an int parameter; surplus arguments are dropped, too few leave a short array that
		// Invoke rejects, and conversion errors propagate to the caller.
		foreach (var param in method.GetParameters()) {
			if (argi >= args.Length) {
				break;
			}

			object argValue = System.Convert.ChangeType(args[argi], param.ParameterType);
			converted.Add(argValue);
			argi += 1;
		}
		return method.Invoke(null, converted.ToArray());
	}

	private static string GetMethodName(MethodInfo method) {
		return string.Format("{0}.{1}", method.DeclaringType, method.Name);
	}

	private static IEnumerable<System.Type> GetAllClassesAndValueTypes() {
		foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies()) {
			foreach (var type in asm.GetTypes()) {
			    if (!type.IsClass && !type.IsValueType) {
			        continue;
			    }
			yield return type;
			}
		}
	}

	private static DebugCommandAttribute GetDebugCommandAttribute(MethodInfo method) {
		// Only the first DebugCommandAttribute is used, and inherited ones are not looked up.
		object[] attrs = method.GetCustomAttributes(typeof(DebugCommandAttribute), false);
		if (attrs.Length > 0) {
			return attrs[0] as DebugCommandAttribute;
		}
		return null;
	}
}
