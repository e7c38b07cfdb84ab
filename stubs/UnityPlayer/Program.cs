// Stands in for the engine's player: plays the engine's part for the first scene. See README.md.
using System;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Type boot = Type.GetType("Zenmetor.ContractKiller3.Boot, Assembly-CSharp");
            if (boot == null)
            {
                Console.Error.WriteLine("Boot is not in the build yet (see the left-out list in README.md).");
                return 1;
            }
            Console.Error.WriteLine("the engine's player loop is not in the stand-in yet.");
            return 1;
        }
    }
}
