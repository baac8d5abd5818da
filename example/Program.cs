using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Does the web page's part: creates the control once, then takes each line of standard input as one
/// call (a public method's name, then its arguments separated by spaces) and prints what it returns.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        object control = new BririRo.BririRo();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            MethodInfo method = control.GetType().GetMethod(words[0]);
            object[] arguments = method.GetParameters().Select((parameter, i) => Convert.ChangeType(words[i + 1], parameter.ParameterType)).ToArray();
            Console.WriteLine(method.Invoke(control, arguments));
        }
    }
}
