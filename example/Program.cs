/*
 * Runs one public method of the InstallerUtil library from the command line, chosen by reflection.
 * The class name is looked up in the InstallerUtil namespace and then in InstallerUtil.Countries,
 * and the named method is taken from it. The remaining arguments are converted to the method's
 * parameter types, an instance is created, and the method is invoked on it. The result is printed.
 * The exit code is 2 for bad usage or a failed lookup, 1 when the method throws, and 0 otherwise.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Example
{
    /// <summary>
    /// Does the installer's part: Example.exe Class Method [args...] creates the named class of the
    /// library, calls the named public method with the arguments and prints what it returns.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example.exe <Class> <Method> [args...]");
                return 2;
            }

            Assembly library = typeof(InstallerUtil.FileIO).Assembly;
            // InstallerUtil is tried first, so a name present in both namespaces resolves there;
            // CountrySOSs is found only through the second lookup.
            Type type = library.GetType("InstallerUtil." + args[0]) ?? library.GetType("InstallerUtil.Countries." + args[0]);
            MethodInfo method = (type == null) ? null : type.GetMethod(args[1]);
            if (method == null)
            {
                Console.Error.WriteLine("no public method " + args[0] + "." + args[1]);
                return 2;
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                // Parameters take their values from args[2] onward; a parameter with no argument
                // left gets its declared default, or null.
                string arg = (i + 2 < args.Length) ? args[i + 2] : null;
                if (arg == null)
                {
                    values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
                }
                else if (parameterType == typeof(string[]))
                {
                    // A string-array parameter takes one comma-separated argument, so "USA,Spain"
                    // becomes { "USA", "Spain" }.
                    values[i] = arg.Split(',');
                }
                else
                {
                    // ChangeType parses by the parameter's type, so "5" for an int parameter
                    // becomes 5; text that doesn't parse throws, and nothing here catches it.
                    values[i] = Convert.ChangeType(arg, parameterType);
                }
            }

            object result;
            try
            {
                result = method.Invoke(Activator.CreateInstance(type), values);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the method threw, so only the inner exception is printed.
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }

            if (method.ReturnType != typeof(void))
            {
                IEnumerable list = result as IEnumerable;
                // Collections print joined with commas, so a list of "USA" and "Canada" prints
                // USA,Canada; strings are excluded from this because they are enumerable too and
                // would be split into characters.
                Console.WriteLine(result == null ? "null" : (list != null && !(result is string)) ? string.Join(",", list.Cast<object>()) : result.ToString());
            }
            return 0;
        }
    }
}
